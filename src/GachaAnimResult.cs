/*
 * Shows the drawn items one at a time after the machine animation. Start takes the results from
 * PlayGachaResultData and shows the first one. Each tap calls setResult for the next index and
 * restarts the reveal animation, and the tap after the last result, or skip, loads GachaResult.
 * setResult sets the name, image, box, stars and effects, passes the rarity to GachaAnimSE for its
 * sound choice and schedules the item's voice. _exclusiveFlag blocks input during setup and once
 * the scene change starts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GachaAnimResult : MonoBehaviour
{
    private const int AudioChannel = 0;

    /// <summary>
    /// Indices into _boxes: blue, gold and rainbow, first for dolls and then for parts.
    /// </summary>
    private const int BlueDollBox = 0;
    private const int GoldDollBox = 1;
    private const int RainbowDollBox = 2;
    private const int BluePartsBox = 3;
    private const int GoldPartsBox = 4;
    private const int RainbowPartsBox = 5;

    /// <summary>
    /// Indices into _rainbowEffects for the doll and parts variants.
    /// </summary>
    private const int DollRainbow = 0;
    private const int PartsRainbow = 1;
    
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private GachaAnimSE _se;
    [SerializeField]
    private GameObject _mask;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Image _box;
    [SerializeField]
    private GameObject[] _normalEffects;
    [SerializeField]
    private GameObject[] _rareEffects;
    [SerializeField]
    private GameObject[] _rainbowEffects;
    [SerializeField]
    private Image[] _images;
    [SerializeField]
    private Material _separateMaterial;
    [SerializeField]
    private GameObject[] _stars;
    [SerializeField]
    private Sprite[] _boxes;

    /// <summary>
    /// Number of results, fixed in Start. A tap past the last one leaves the scene.
    /// </summary>
    private int _sceneCount;
    private GachaResultData[] _gachaResultData;
    private int _currentIndex;
    private UserDataModel.PlayGachaResponse _playGachaReponse;

    private bool _exclusiveFlag = true;

    /// <summary>
    /// Star visibility by rarity, with the row at rarity - 1 and the column at the star index.
    /// Rarity 3 uses row 2, which turns on stars 4, 5 and 6 and hides the rest. Stars past the
    /// seventh column, and rarities outside 1 to 4, leave the stars untouched.
    /// </summary>
    private readonly bool[,] _rareStars = {
        {false, false, false, false, false, true,  false}, 
        {false,  true,  true, false, false, false, false}, 
        {false, false, false, false, true,  true,  true }, 
        {true,   true,  true,  true, false, false, false}
    };

    private void Awake()
    {
        // The mask covers the screen until Start has shown the first result.
        if (_mask)
        {
            _mask.SetActive(true);
        }

        PlayGachaResultData playGachaResultData = FindObjectOfType<PlayGachaResultData>();
        if(playGachaResultData)
        {
            _playGachaReponse = playGachaResultData.playGachaReponse;
        }
    }

    private IEnumerator Start()
    {
        _exclusiveFlag = true;
        PlayGachaResultData playGachaResultData = FindObjectOfType<PlayGachaResultData>();
        // With no result object or no results, an empty array is used. setResult(0) below then
        // shows a placeholder, and the first tap leaves the scene.
        _gachaResultData = (playGachaResultData && playGachaResultData.results != null) ? playGachaResultData.results : new GachaResultData[0];
        _sceneCount = _gachaResultData.Length;

        // 演出開始
        _animator.SetBool("initialized", true);

        // 初回ドロップ演出
        setResult(0);

        if (_mask)
        {
            _mask.SetActive(false);
        }

        _animator.Play("gacha_result_anim2");

        _exclusiveFlag = false;
        yield break;
    }

    /// <summary>
    /// Falls back to a blank parts result of the lowest rarity when the index is out of range or
    /// the entry is null. Parts use a ready-made sprite; other types use a texture plus a separate
    /// alpha texture.
    /// </summary>
    private void setResult(int i)
    {
        GachaResultData result = ((_gachaResultData != null)
                                     && (i >= 0)
                                     && (i < _gachaResultData.Length)
                                     && (_gachaResultData[i] != null))
                               ? _gachaResultData[i]
                               : new GachaResultData{ Name = string.Empty, Texture = null, AlphaTexture = null, Sprite = null, Voice = null, Type = (int)Defs.GachaOrderType.PARTS, Rarity = (int)Defs.ExchangeRarity.TYPE_ONE };

        // 名前
        setName(result.Name ?? string.Empty);
        
        // 画像
        if (result.Type == (int)Defs.GachaOrderType.PARTS)
        {
            setImage(result.Sprite);
        }
        else
        {
            setImage(result.Texture, result.AlphaTexture);
        }
        
        // レア度演出
        setRarity(result.Type, result.Rarity);

        // 音声
        SoundManager.SEStopAll();
        // GachaAnimSE.PlaySE06 picks its sound from this value.
        _se.Rarity = result.Rarity;
        playVoice(i, result.Voice);

        // The voice coroutine compares against this only after its delay, so setting it after
        // playVoice still lets the new voice play.
        _currentIndex = i;
    }

    private void setName(string name)
    {
        if (_name)
        {
            _name.text = name;
        }
    }

    /// <summary>
    /// Shows a plain sprite in the first two image slots and clears any material left from a doll
    /// result, which would otherwise apply the alpha shader to it.
    /// </summary>
    private void setImage(Sprite sprite)
    {
        if (_images == null)
        {
            return;
        }

        for (int i=0; i<2; i++)
        {
            _images[i].gameObject.SetActive(false);
            
            if (!_images[i])
            {
                continue;
            }

            _images[i].material = null;
            _images[i].sprite = sprite;

            _images[i].gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// Builds a new material per image from the shader of _separateMaterial, with the colour
    /// texture as the main texture and the alpha texture in _SubTex. It also makes a full-texture
    /// sprite from the colour texture. A new material and sprite are created on each call.
    /// </summary>
    private void setImage(Texture2D texture, Texture2D textureAlpha)
    {
        if (_images == null)
        {
            return;
        }
        
        for (int i=0; i<2; i++)
        {
            if (!_images[i])
            {
                continue;
            }

            Material mat = new Material(_separateMaterial.shader);
            mat.mainTexture = texture;
            mat.SetTexture("_SubTex", textureAlpha);

            _images[i].material = mat;
            _images[i].sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
    }

    /// <summary>
    /// Picks the box colour from rarity and item type. Rarity one, rarity two and unknown values
    /// use blue, three uses gold and four uses rainbow, with doll boxes for DOLL and parts boxes
    /// otherwise.
    /// </summary>
    private void setRarity(int type, int rarity)
    {
        if (_stars == null)
        {
            return;
        }

        if (_box)
        {
            switch(rarity)
            {
                case (int)Defs.ExchangeRarity.TYPE_ONE:
                case (int)Defs.ExchangeRarity.TYPE_TWO:
                default:
                    _box.sprite = (type== (int)Defs.GachaOrderType.DOLL ) ? _boxes[BlueDollBox] : _boxes[BluePartsBox];
                    break;
                case (int)Defs.ExchangeRarity.TYPE_THREE:
                    _box.sprite = (type== (int)Defs.GachaOrderType.DOLL ) ? _boxes[GoldDollBox] : _boxes[GoldPartsBox];
                    break;
                case (int)Defs.ExchangeRarity.TYPE_FOUR:
                    _box.sprite = (type== (int)Defs.GachaOrderType.DOLL ) ? _boxes[RainbowDollBox] : _boxes[RainbowPartsBox];
                    break;
            }
            // Resizes the box image to the new sprite's pixel size.
            _box.SetNativeSize();
        }

        for (int i=0; i<_stars.Length; i++)
        {
            GameObject star = _stars[i];
            if (star && rarity >= 1 && _rareStars.GetLength(0) >= rarity && i < _rareStars.GetLength(1))
            {
                star.gameObject.SetActive(_rareStars[rarity-1, i]);
            }
        }

        // Only TYPE_FOUR swaps the normal effects for the rare ones and can show a rainbow effect.
        bool hasRareEffect = (rarity == (int)Defs.ExchangeRarity.TYPE_FOUR);

        // 通常演出
        if (_normalEffects != null)
        {
            foreach(GameObject effect in _normalEffects)
            {
                if (effect)
                {
                    effect.SetActive(!hasRareEffect);
                }
            }
        }

        // 激レア演出
        if (_rareEffects != null)
        {
            foreach(GameObject effect in _rareEffects)
            {
                if (effect)
                {
                    effect.SetActive(hasRareEffect);
                }
            }
        }

        // めったに出ない演出
        if (_rainbowEffects != null && _rainbowEffects.Length >= 2)
        {
            // Requires at least two entries so that both indices exist. For TYPE_FOUR only the
            // rainbow matching the item type is shown; otherwise both are hidden.
            if (hasRareEffect)
            {
                if (type == (int)Defs.GachaOrderType.DOLL )
                {
                    // ドール演出
                    _rainbowEffects[DollRainbow].SetActive(true);
                    _rainbowEffects[PartsRainbow].SetActive(false);
                }
                else
                {
                    // パーツ演出
                    _rainbowEffects[DollRainbow].SetActive(false);
                    _rainbowEffects[PartsRainbow].SetActive(true);
                }
            }
            else
            {
                _rainbowEffects[DollRainbow].SetActive(false);
                _rainbowEffects[PartsRainbow].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Stops the current voice at once and schedules the new clip. A null clip just leaves silence.
    /// </summary>
    private void playVoice(int index, AudioClip clip)
    {
        stopVoice();

        if (clip != null)
        { 
            ModelManager.Instance.StartCoroutine(voice(index, clip));
        }
    }

    /// <summary>
    /// Runs on ModelManager and waits 1.5 s. It then plays only if this component still exists and
    /// the same result is still shown, so a tap within the delay drops the old voice.
    /// </summary>
    private IEnumerator voice(int index, AudioClip clip)
    {
        yield return new WaitForSeconds(1.5f);

        if (this && index == _currentIndex)
        {
            SoundManager.PlayVoice(AudioChannel, clip);
        }
    }

    private void stopVoice()
    {
        SoundManager.VoiceStop(AudioChannel);
    }

    public void OnScreenTouch()
    {
        if (_exclusiveFlag)
        {
            return;
        }
        _exclusiveFlag = true;

        // Example: with three results, taps at index 0 and 1 show results 1 and 2. The tap at
        // index 2 gives 3, which is not below 3, so it loads GachaResult.
        int index = _currentIndex + 1;
        if (index < _sceneCount)
        {
            setResult(index);
            // Restarts the reveal from time 0 even though the same state is already playing. Layer
            // -1 lets Unity find the layer that holds the state.
            _animator.Play("gacha_result_anim2", -1, 0f);

            _exclusiveFlag = false;
        }
        else
        {
            SoundManager.SEStopAll();
            stopVoice();
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("GachaResult", SceneChangeManager.LoadingType.None, isSameChangeScene: false, isCanSkipDispSceneLoadView: true);
        }
    }

    /// <summary>
    /// Ends the result sequence from any index, stopping the sounds and the voice before loading
    /// GachaResult.
    /// </summary>
    public void OnSkipTouch()
    {
        if (_exclusiveFlag)
        {
            return;
        }
        _exclusiveFlag = true;

        SoundManager.SEStopAll();
        stopVoice();
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("GachaResult", SceneChangeManager.LoadingType.None, isSameChangeScene: false, isCanSkipDispSceneLoadView: true);
    }
}
