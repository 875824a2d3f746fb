/*
 * Drives the machine scene that sits between the purchase and the per-item results. Awake reads
 * the order and the server response from the PlayGachaResultData object and letterboxes the
 * animation camera to the canvas reference aspect. Start uses them to pick the crane and stage
 * sprites. Taps follow a two-step state: the first tap plays the machine animation, and the next
 * tap, or the animation's end reported through GachaAnimEnd, loads GachaAnimResult, while skip
 * loads GachaResult directly. _exclusiveFlag stays set once a scene change starts, so only one of
 * these can fire.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GachaAnim : MonoBehaviour
{  
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private CanvasScaler _animeCanvasScaler;
    [SerializeField]
    private Camera _animeCamera;
    [SerializeField]
    private Image ImageCraneLeft;
    [SerializeField]
    private Image ImageCraneRight;
    [SerializeField]
    private Image ImageCraneBody;
    [SerializeField]
    private Image _imageGachaStageFront;
    [SerializeField]
    private Image _imageGachaStageBg1;
    [SerializeField]
    private Image _imageGachaStageBg2; 
    [SerializeField]
    private GameObject[] _dollItems;
    [SerializeField]
    private GameObject[] _partsItems;
    [SerializeField]
    private Sprite[] _craneImages;
    [SerializeField]
    private Sprite[] _craneArmImages;
    [SerializeField]
    private Sprite[] _gachaStageBgs; 

    /// <summary>
    /// Holds TapToPlayStatus until the first tap, then AnimationStatus.
    /// </summary>
    private int _status;
    private MasterDataModel.OrderData _orderData;
    private UserDataModel.PlayGachaResponse _playGachaReponse;

    private const string GachaAnimation = "gacha_anim";
    private const int TapToPlayStatus = 1;
    private const int AnimationStatus = 2;

    /// <summary>
    /// Starts true, so touches are ignored until Start has set the sprites.
    /// </summary>
    private bool _exclusiveFlag = true;

    private void Awake()
    {
        PlayGachaResultData playGachaResultData = FindObjectOfType<PlayGachaResultData>();
        if (playGachaResultData)
        {
            _orderData = playGachaResultData.orderData;
            _playGachaReponse = playGachaResultData.playGachaReponse;
        }
        if (_animeCamera)
        {
            float screenWidth = Screen.width;
            float screenHeight = Screen.height;
            // Fallback reference aspect used when no canvas scaler is assigned.
            Vector2 reference = new Vector2(1280f, 720f);
            if (_animeCanvasScaler)
            {
                reference = _animeCanvasScaler.referenceResolution;
            }
            float x = 0f;
            float y = 0f;
            float w = 1f;
            float h = 1f;
            // Fits the reference aspect inside the screen. With a 1280×720 reference on a 1024×768
            // screen, h = 1.333 / 1.778 = 0.75 and y = 0.125, which leaves bars at the top and
            // bottom. On a 2400×1080 screen, w = 1.778 / 2.222 = 0.8 and x = 0.1, which leaves
            // bars at the sides.
            if (screenWidth / screenHeight <= reference.x / reference.y)
            {
                h = (screenWidth / screenHeight) / (reference.x / reference.y);
                y = 0.5f * (1f - h);
            }
            else
            {
                w = (reference.x / reference.y) / (screenWidth / screenHeight);
                x = 0.5f * (1f - w);
            }
            _animeCamera.rect = new Rect(x, y, w, h);
        }
    }

    private IEnumerator Start()
    {
        _exclusiveFlag = true;

        bool is_stone = (_orderData.price_type == (int)Defs.PayType.STONE);
        setCrane(is_stone);
		setBackGround(_playGachaReponse.junk);

        _status = TapToPlayStatus;

        _exclusiveFlag = false;
        yield break;
    }

    /// <summary>
    /// Each discharge type owns three consecutive sprites in _gachaStageBgs, and level picks one of
    /// them. Discharge type 2 with level 1 gives (2 - 1) * 3 + 1 = 4. All three stage images get
    /// the same sprite.
    /// </summary>
    private void setBackGround(int level)
    {
 		int type = _orderData.discharge_type;
 		int index = ((int)type - 1)  * 3 + level;

        if (_imageGachaStageFront)
        {
            _imageGachaStageFront.sprite = _gachaStageBgs[index];
        }
        if (_imageGachaStageBg1)
        {
            _imageGachaStageBg1.sprite = _gachaStageBgs[index];
        }
        if (_imageGachaStageBg2)
        {
            _imageGachaStageBg2.sprite = _gachaStageBgs[index];
        }
        
        // Only GACHA_DOLL shows the doll props. Every other type shows the parts props.
        if(type==(int)Defs.ExchangeType.GACHA_DOLL)
        {
	        if (_dollItems != null)
	        {
	            foreach (GameObject item in _dollItems)
	            {
	                item.SetActive(true);
	            }
	        }
	        if (_partsItems != null)
	        {
	            foreach (GameObject item in _partsItems)
	            {
	                item.SetActive(false);
	            }
	        }
        }
		else
		{
	        if (_dollItems != null)
	        {
	            foreach (GameObject item in _dollItems)
	            {
	                item.SetActive(false);
	            }
	        }
	        if (_partsItems != null)
	        {
	            foreach (GameObject item in _partsItems)
	            {
	                item.SetActive(true);
	            }
	        }		
		}
    }
    
    /// <summary>
    /// Index 1 of both sprite arrays is the variant for stone-priced orders, and index 0 covers
    /// every other pay type. Both arms share one sprite.
    /// </summary>
    private void setCrane(bool is_stone)
    {
        int index = is_stone ? 1 : 0;
        if (ImageCraneBody)
        {
            ImageCraneBody.sprite = _craneImages[index];
        }
        if (ImageCraneLeft)
        {
            ImageCraneLeft.sprite = _craneArmImages[index];
        }
        if (ImageCraneRight)
        {
            ImageCraneRight.sprite = _craneArmImages[index];
        }
    }

    /// <summary>
    /// The first tap plays the sound and the machine animation and only changes state. The second
    /// tap leaves the flag set and loads GachaAnimResult, so later taps, skips and the
    /// animation-end callback are ignored.
    /// </summary>
    public void OnScreenTouch()
    {
        if (_exclusiveFlag)
        {
            return;
        }

        switch(_status)
        {
            case TapToPlayStatus:
            {
                _exclusiveFlag = true;

                SoundManager.PlaySE(SeNo.SKD_Gacha_SE01, 0.0f, 1.0f, false, false, 1);
                _animator.Play(GachaAnimation);

                _status = AnimationStatus;

                _exclusiveFlag = false;
                break;
            }
            case AnimationStatus:
            {
                _exclusiveFlag = true;

                SoundManager.SEStopAll();
                SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("GachaAnimResult", SceneChangeManager.LoadingType.White, isSameChangeScene: false, isCanSkipDispSceneLoadView: true);
                break;
            }
        }
    }

    /// <summary>
    /// Goes straight to GachaResult and bypasses the per-item result scene.
    /// </summary>
    public void OnSkipTouch()
    {
        if (_exclusiveFlag)
        {
            return;
        }

        _exclusiveFlag = true;

        SoundManager.SEStopAll();
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("GachaResult", SceneChangeManager.LoadingType.Default, isSameChangeScene: false, isCanSkipDispSceneLoadView: true);
    }

    public void OnGachaAnimEnd()
    {
        // The flag is checked first, so the animation end does nothing if a tap or skip already
        // started a scene change.
        if (_exclusiveFlag)
        {
            return;
        }

        _exclusiveFlag = true;

        SoundManager.SEStopAll();
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("GachaAnimResult", SceneChangeManager.LoadingType.White, isSameChangeScene: false, isCanSkipDispSceneLoadView: true);
    }
}
