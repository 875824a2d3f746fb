/*
 * Drives one doll icon in the encyclopedia list: it holds the doll's master data and ownership,
 * shows its face images, and plays a press animation by hand in Update. Pointer down and up set
 * isPush. Update turns the frame (Move4) forward while pressed and back after release, then turns
 * the dot pieces (Move2, Move3). A click waits until that return ends or a new press begins, then
 * invokes the Button's onClick. While the ButtonAnimator object is active an intro is playing and
 * the pointer handlers ignore input; the event flag picks the transform set and animator
 * controller.
 */
using System.Collections;
using static MasterDataModel;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EncyclopediaListDoll : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [SerializeField] private GameObject OnClickSound;
    [Header("キャラクター顔アイコン")] [SerializeField] private Image FaceImage;
    [Header("アニメーション用キャラクター顔アイコン")] [SerializeField]
    private Image AnimationFaceImage;
    [Header("イベント選択時アニメーション用キャラクター顔アイコン")] [SerializeField]
    private Image SelectAnimationFaceImage;
    [Header("Newアイコン")] [SerializeField] private GameObject NewIcon;

    [Header("使用中アイコン")] [SerializeField]
    private GameObject UsedIcon;

    [Header("非イベント選択時")] [SerializeField]
    private GameObject NoneIcon;

    [Header("イベント選択時")] [SerializeField]
    private GameObject EventIcon;
    [Header("イベント選択時アニメーター")] [SerializeField]
    private Animator EventIconAnimator;
    [Header("ボタンアニメーター")] [SerializeField]
    private Animator ButtonAnimator;
    [Header("非イベント時アニメーション")] [SerializeField]
    private RuntimeAnimatorController NoneController;
    [Header("イベント時アニメーション")] [SerializeField]
    private RuntimeAnimatorController SelectController;

    [Header("アニメーション用")] [SerializeField]
    private Transform Move2;
    [SerializeField] private Transform Move3;
    [SerializeField] private Transform Move4;
    [SerializeField] private Transform Move5;
    [SerializeField] private Transform CharaIcon;
    /// <summary>
    /// NoneMove and SelectMove each need at least four entries, in the order Move2, Move3, Move4,
    /// Move5; SetButtonAnimation copies one set into those fields.
    /// </summary>
    [Header("差し替え用")] [SerializeField]
    private Transform[] NoneMove;
    [SerializeField] private Transform NoneCharaIcon;
    [SerializeField] private Transform[] SelectMove;
    [SerializeField] private Transform SelectCharaIcon;

    [SerializeField] private float FrameAnimationSpeed;
    [SerializeField] private float DotAnimationSpeed;
    /// <summary>
    /// Angle limits in degrees: the dots turn up to 90 and the frame up to 120; MoveRotateZ is the
    /// base per-frame step that the speed factors multiply.
    /// </summary>
    private readonly float MoveDotRotateMax = 90f;

    private readonly float MoveFrameRotateMax = 120f;

    private readonly float MoveRotateZ = 5f;
    private float backrotateZ;
    private float nextrotateZ;
    private MstDoll _DollData;
    private bool _IsHave;
    private bool isEvent;
    private bool isInit;
    private bool isMove;

    private bool isPush;
    private float moveDotRotateZ;
    private float moveFrameRotateZ;

    public MstDoll DollData
    {
        get { return _DollData; }
    }

    public bool IsHave
    {
        get { return _IsHave; }
    }


    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Returns the icon to rest with the transform set for the current isEvent. The Button and its
    /// sound are disabled so only MoveNextScene enables and invokes them.
    /// </summary>
    private void Init()
    {
        SetButtonAnimation();
        //モーションの数値初期化
        Move2.rotation = Quaternion.Euler(0f, 0f, 0f);
        Move3.rotation = Quaternion.Euler(0f, 0f, 270f);
        Move4.rotation = Quaternion.Euler(0f, 0f, 0f);
        CharaIcon.localScale = Vector3.one;

        nextrotateZ = 0;
        backrotateZ = 0;
        isPush = false;
        isMove = false;
        moveFrameRotateZ = 0;
        moveDotRotateZ = 0;
        gameObject.GetComponent<Button>().enabled = false;
        gameObject.GetComponent<OnClickSound>().enabled = false;
    }

    private void SetButtonAnimation()
    {
        Move2 = !isEvent ? NoneMove[0] : SelectMove[0];
        Move3 = !isEvent ? NoneMove[1] : SelectMove[1];
        Move4 = !isEvent ? NoneMove[2] : SelectMove[2];
        Move5 = !isEvent ? NoneMove[3] : SelectMove[3];
        CharaIcon = !isEvent ? NoneCharaIcon : SelectCharaIcon;
    }

    private void OnDisable()
    {
        Init();
    }

    private void Update()
    {
        // While pressed the frame advances until it holds at 120 degrees; once released, MoveBack
        // runs every frame until it clears isMove.
        if (isMove || isPush)
        {
            if (isPush && nextrotateZ < MoveFrameRotateMax) MoveNext();
            if (!isPush) MoveBack();
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // An active ButtonAnimator object means the intro is still playing, so the press is
        // ignored.
        if (ButtonAnimator.gameObject.activeSelf) return;

        isPush = true;
        isMove = true;
        // Move5 stays shown through the press and return and is hidden by MoveBack or
        // MoveNextScene.
        Move5.gameObject.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (ButtonAnimator.gameObject.activeSelf) return;

        isPush = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (ButtonAnimator.gameObject.activeSelf) return;

        StartCoroutine(MoveNextScene());
    }

    /// <summary>
    /// Waits while the return animation runs, and a new press also ends the wait. It then invokes
    /// onClick, which runs the listener EncyclopediaMain attaches.
    /// </summary>
    private IEnumerator MoveNextScene()
    {
        while (isMove && !isPush)
        {
            yield return null;
        }

        gameObject.GetComponent<Button>().enabled = true;
        gameObject.GetComponent<OnClickSound>().enabled = true;
        gameObject.GetComponent<Button>().onClick.Invoke();
        Move5.gameObject.SetActive(false);
    }

    public void MoveNext()
    {
        // Adds 5 × FrameAnimationSpeed per frame, capped at 120; with a speed of 2 the full turn
        // takes 12 frames. Resetting the dot angle makes the dots replay from 0 after release.
        nextrotateZ += MoveRotateZ * FrameAnimationSpeed;
        if (nextrotateZ > MoveFrameRotateMax) nextrotateZ = MoveFrameRotateMax;

        moveFrameRotateZ = nextrotateZ;
        Move4.rotation = Quaternion.Euler(0f, 0f, -moveFrameRotateZ);
        CharaIcon.localScale = new Vector3(1.05f, 1.05f, 1.05f);

        moveDotRotateZ = 0;
    }

    public void MoveBack()
    {
        // The frame turns back by 5 × FrameAnimationSpeed per frame and snaps to 0, setting isEnd,
        // once the step would reach or pass 0; the dots move only after that.
        var isEnd = false;
        backrotateZ = MoveRotateZ * FrameAnimationSpeed;
        if (moveFrameRotateZ - backrotateZ <= 0)
        {
            moveFrameRotateZ = 0;
            nextrotateZ = 0;
            isEnd = true;
        }
        else
        {
            moveFrameRotateZ -= backrotateZ;
        }

        Move4.rotation = Quaternion.Euler(0f, 0f, -moveFrameRotateZ);
        CharaIcon.localScale = Vector3.one;

        if (moveFrameRotateZ > 0) return;

        // With DotAnimationSpeed 3 the dots pass 15, 30 … 90; on the next frame 105 would exceed
        // 90, so the angle holds at 90 and the animation ends. Move3 keeps its 270-degree offset
        // from Move2.
        if (moveDotRotateZ + MoveRotateZ * DotAnimationSpeed > MoveDotRotateMax)
        {
            moveDotRotateZ = MoveDotRotateMax;
            if (isEnd)
            {
                isMove = false;
                Move5.gameObject.SetActive(false);
            }
        }
        else
        {
            moveDotRotateZ += MoveRotateZ * DotAnimationSpeed;
        }

        Move2.rotation = Quaternion.Euler(0f, 0f, 0f + moveDotRotateZ);
        Move3.rotation = Quaternion.Euler(0f, 0f, 270f + moveDotRotateZ);     
    }

    /// <summary>
    /// Clearing isInit makes the next SetEventView play the intro again.
    /// </summary>
    public void SetDollData(MstDoll _masterData, bool _isHave)
    {
        _DollData = _masterData;
        _IsHave = _isHave;
        isEvent = false;
        isInit = false;
    }

    public void SetDollIcon(Sprite _dollIcon = null)
    {
        // A null sprite (the default) hides all three face images.
        if (_dollIcon != null)
        {
            FaceImage.gameObject.SetActive(true);
            FaceImage.sprite = _dollIcon;
            AnimationFaceImage.gameObject.SetActive(true);
            AnimationFaceImage.sprite = _dollIcon;
            SelectAnimationFaceImage.gameObject.SetActive(true);
            SelectAnimationFaceImage.sprite = _dollIcon;
        }
        else
        {
            FaceImage.gameObject.SetActive(false);
            AnimationFaceImage.gameObject.SetActive(false);
            SelectAnimationFaceImage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// For owned dolls: clears the material and sets full alpha on all three face images, keeping
    /// their RGB.
    /// </summary>
    public void SetHaveDoll()
    {
        FaceImage.material = null;
        FaceImage.color = new Color(FaceImage.color.r, FaceImage.color.g, FaceImage.color.b, 1);

        AnimationFaceImage.material = null;
        AnimationFaceImage.color = new Color(AnimationFaceImage.color.r, AnimationFaceImage.color.g,
            AnimationFaceImage.color.b, 1);

        SelectAnimationFaceImage.material = null;
        SelectAnimationFaceImage.color = new Color(SelectAnimationFaceImage.color.r, SelectAnimationFaceImage.color.g,
            SelectAnimationFaceImage.color.b, 1);
    }

    public void SetIconVisible(bool _isVisible)
    {
        // An initialized icon is snapped to its end state before its visibility changes.
        if (isInit) SetEventView(isEvent);
        gameObject.SetActive(_isVisible);
    }

    public void SetEventView(bool _isEvent)
    {
        isEvent = _isEvent;
        // After isInit is cleared, hides both end icons and starts the intro with the controller
        // for the flag, blocking input until SetAnimationEnd. Later calls jump to the end state
        // and restart a showing event icon from its first frame.
        if (!isInit)
        {
            NoneIcon.SetActive(false);
            EventIcon.SetActive(false);
            ButtonAnimator.runtimeAnimatorController = !isEvent ? NoneController : SelectController;
            ButtonAnimator.gameObject.SetActive(true);
            isInit = true;
        }
        else
        {
            SetAnimationEnd();
            if (gameObject.activeSelf && EventIcon.activeSelf && isEvent)
            {
                EventIconAnimator.Play(0, 0, 0);
            }
        }
    }

    /// <summary>
    /// Shows exactly one of the non-event or event icons and hides the animator object, which lets
    /// pointer input through again.
    /// </summary>
    public void SetAnimationEnd()
    {
        Init();
        NoneIcon.SetActive(!isEvent);
        EventIcon.SetActive(isEvent);
        ButtonAnimator.gameObject.SetActive(false);
    }

    /// <summary>
    /// Used by EncyclopediaMain's staggered reveal to replay the intro.
    /// </summary>
    public void SetAnimtionStart()
    {
        isInit = false;
        SetEventView(isEvent);
    }
}
