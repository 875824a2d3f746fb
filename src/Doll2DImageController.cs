/*
 * Relays pointer events on the 2D doll portrait to a pressed flag and to
 * DollDetail.ClickDollTapEvent, and on Start sets the portrait's vertical position from its
 * current scale through changeDollImage.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Doll2DImageController : MonoBehaviour
{
    public DollDetail _DollDetail;

    [Header("2D画像")]
    public Image _Image2D;

    private const float pos_param = 0.06f;
    private const float slide_param = 0.5f;

    private bool OnPointer;

    private float defYpos = 25;

    private float m_previous_pinch_distance;
    private bool IsTouch;
    private Vector3 BeginTouchAngle;
    private Vector3 vp;
    private float diff;

    public void OnPointerDown()
    {
        OnPointer = true;
    }

    public void OnPointerUp()
    {
        OnPointer = false;
    }

    public void OnPointerClick()
    {
        _DollDetail.ClickDollTapEvent();
    }

    void Start()
    {
        changeDollImage(slide_param);
    }

    void Update()
    {

        // The press position is captured once per hold: IsTouch keeps it from being overwritten
        // until Fire1 is released.
        if (Input.GetButton("Fire1") && !IsTouch)
        {
            BeginTouchAngle = Input.mousePosition;
            IsTouch = true;
        }

        if (OnPointer) {
        }

        if (Input.GetButtonUp("Fire1"))
        {
            IsTouch = false;
        }

    }

    public void changeDollImage(float image_value)
    {
        diff = 0.8f - _Image2D.transform.localScale.x * 0.8f;

        vp = _Image2D.transform.localPosition;
        // diff shrinks as the scale grows. With scale 1 and image_value 0.5 (the Start call): diff
        // = 0.8 - 0.8 = 0, y = 1 + 0 - 0.5 = 0.5, then 0.5 * 155 * 1 = 77.5.
        vp.y = _Image2D.transform.localScale.x + diff + image_value * -_Image2D.transform.localScale.x;

        // Only y is scaled by 155 * scale; x and z keep their current values.
        vp.y = vp.y * 155 * _Image2D.transform.localScale.x;
        _Image2D.transform.localPosition = vp;
    }

}
