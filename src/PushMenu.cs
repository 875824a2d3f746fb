/*
 * Shows two push toggles, notice and AP. Start copies both values from CommonManager and draws
 * them. Each change method then flips its value, writes it back, saves and redraws.
 */
using UnityEngine;

/// <summary>
/// Push toggles hold 1 for on and 0 for off, mirrored into CommonManager and saved on every change.
/// </summary>
public class PushMenu : MonoBehaviour {

    public RectTransform RectTransNotice;
    public RectTransform RectTransAp;

    int NoticeVal;
    int APVal;

	// Use this for initialization
	void Start () {
        // Taken from CommonManager so the buttons match the saved state when the menu opens.
        NoticeVal = CommonManager.PushNoticeVal;
        APVal = CommonManager.PushApVal;
        ChangeOnOff(RectTransNotice, NoticeVal == 1 ? true : false);
        ChangeOnOff(RectTransAp, APVal == 1 ? true : false);
	}

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows ButtonOn and hides ButtonOff for true, and the reverse for false.
    /// </summary>
    void ChangeOnOff(RectTransform rec, bool OnOff)
    {
        if (OnOff == true)
        {
            rec.FindChild("ButtonOn").gameObject.SetActive(true);
            rec.FindChild("ButtonOff").gameObject.SetActive(false);
        }
        else
        {
            rec.FindChild("ButtonOn").gameObject.SetActive(false);
            rec.FindChild("ButtonOff").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// NoticeプッシュのON/OFF
    /// </summary>
    public void ChangedNoticeVal()
    {
        // Flips 0 to 1 and any other value to 0.
        NoticeVal = (NoticeVal == 0) ? NoticeVal = 1 : NoticeVal = 0;

        CommonManager.PushNoticeVal = this.NoticeVal;
        // The value is saved before the redraw, so the stored setting and the button change
        // together.
        CommonManager.savePushData();

        ChangeOnOff(RectTransNotice, NoticeVal == 1 ? true : false);
    }

    /// <summary>
    /// AP回復プッシュのON/OFF
    /// </summary>
    public void ChangedAp()
    {
        APVal = (APVal == 0) ? APVal = 1 : APVal = 0;

        CommonManager.PushApVal = this.APVal;
        CommonManager.savePushData();

        ChangeOnOff(RectTransAp, APVal == 1 ? true : false);
    }
}
