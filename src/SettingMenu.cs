/*
 * Settings panel that keeps the volume sliders and push toggle in step with PlayerPrefs and
 * SoundManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Volume sliders and the push toggle are stored in PlayerPrefs under the keys below, and written
/// on every change; a volume also becomes SoundManager's master volume and is saved with it.
/// </summary>
public class SettingMenu : MonoBehaviour {
    public Slider SliderBGM;
    public Slider SliderEffect;
    public Slider SliderVoice;
    public RectTransform Toggle;

    private string BGM_VOL_KEY = "BGM_VOL";
    private string EFFECT_VOL_KEY = "EFFECT_VOL";
    private string VOICE_VOL_KEY = "VOICE_VOL";
    private string PUSH_KEY = "PUSH";

    private float BGM_VOL_DEFAULT = 0.8f;
    private float EFFECT_VOL_DEFAULT = 0.8f;
    private float VOICE_VOL_DEFAULT = 0.8f;
    private int PUSH_DEFAULT = 1;

    private Color32 ButtonColorOn = new Color32(255, 125, 0, 255);
    private Color32 ButtonColorOff = new Color32(255, 255, 255, 255);

    void Start()
    {
        // Writes back the stored value, or the 0.8 / 1 default, so every key exists after the
        // panel first opens.
        PlayerPrefs.SetFloat(BGM_VOL_KEY, PlayerPrefs.GetFloat(BGM_VOL_KEY, BGM_VOL_DEFAULT));
        PlayerPrefs.SetFloat(EFFECT_VOL_KEY, PlayerPrefs.GetFloat(EFFECT_VOL_KEY, EFFECT_VOL_DEFAULT));
        PlayerPrefs.SetFloat(VOICE_VOL_KEY, PlayerPrefs.GetFloat(VOICE_VOL_KEY, VOICE_VOL_DEFAULT));
        PlayerPrefs.SetInt(PUSH_KEY, PlayerPrefs.GetInt(PUSH_KEY, PUSH_DEFAULT));

        // Sliders start from SoundManager's master volumes, not from the PlayerPrefs values
        // written above.
        SliderBGM.value = SoundManager.MasterBGMVolume;
        SliderEffect.value = SoundManager.MasterSEVolume;
        SliderVoice.value = SoundManager.MasterVoiceVolume;

        // Redraws the push toggle from the stored flag; with no saved value this shows ON.
        ChangedPushButton(PlayerPrefs.GetInt(PUSH_KEY, PUSH_DEFAULT));
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void ChangedBGM()
    {
        PlayerPrefs.SetFloat(BGM_VOL_KEY, SliderBGM.value);
        SoundManager.MasterBGMVolume = SliderBGM.value;
        SoundManager.saveVolumeData();
    }

    public void ChangedEffect()
    {
        PlayerPrefs.SetFloat(EFFECT_VOL_KEY, SliderEffect.value);
        SoundManager.MasterSEVolume = SliderEffect.value;
        SoundManager.saveVolumeData();
    }

    public void ChangedVoice()
    {
        PlayerPrefs.SetFloat(VOICE_VOL_KEY, SliderVoice.value);
        SoundManager.MasterVoiceVolume = SliderVoice.value;
        SoundManager.saveVolumeData();
    }

    public void ChangedPush(GameObject go)
    {
        // The choice depends only on the clicked object's name: "On" enables push, and any other
        // name disables it.
        if (go.name == "On")
        {
            PlayerPrefs.SetInt(PUSH_KEY, 1);
            ChangedPushButton();
        }
        else
        {
            PlayerPrefs.SetInt(PUSH_KEY, 0);
            ChangedPushButton(0);
        }
    }

    /// <summary>
    /// A value of 1, which is also the default, colours On orange with white text. Any other value
    /// gives the same styling to Off.
    /// </summary>
    private void ChangedPushButton(int val = 1)
    {
        if (val == 1)
        {
           Toggle.Find("On").gameObject.GetComponent<Image>().color = ButtonColorOn;
           Toggle.Find("Off").gameObject.GetComponent<Image>().color = ButtonColorOff;
           Toggle.Find("On").Find("OnText").gameObject.GetComponent<Text>().text = "<color=white>ON</color>";
           Toggle.Find("Off").Find("OffText").gameObject.GetComponent<Text>().text = "<color=black>OFF</color>";
        }
        else
        {
            Toggle.Find("On").gameObject.GetComponent<Image>().color = ButtonColorOff;
            Toggle.Find("Off").gameObject.GetComponent<Image>().color = ButtonColorOn;
            Toggle.Find("On").Find("OnText").gameObject.GetComponent<Text>().text = "<color=black>ON</color>";
            Toggle.Find("Off").Find("OffText").gameObject.GetComponent<Text>().text = "<color=white>OFF</color>";
        }
    }
}
