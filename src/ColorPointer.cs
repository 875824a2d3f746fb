/*
 * Samples the sprite pixel under a pointer press on a UI Image, stores it in ColorResult and
 * passes the color's hash code to the action set through RegOnPointerMethod. When an event camera
 * is present, the press is mapped through the rect's screen-space corners. Without one, it is
 * mapped from the rect's screen position, size, scale and pivot. In both cases the point becomes a
 * 0–1 fraction of the rect, which is then scaled to texel coordinates.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorPointer : MonoBehaviour,IPointerDownHandler
{
    public Color ColorResult;
    private Image _ImageTex;
    private bool _isExclusive;
    private UnityEngine.Events.UnityAction<int> _onPointerMethod;
    void Awake()
    {
        _ImageTex = GetComponent<Image>();
    }
    public bool isExclusive
    {
        set {
            _isExclusive = value; ;
        }
        get
        {
            return _isExclusive;
        }
    }
    private Vector3[] worldCorners = new Vector3[4];

    public void OnPointerDown(PointerEventData eventData)
    {
        if (eventData.enterEventCamera != null) {

            var trans = transform as RectTransform;
            
            var invTranRot = Quaternion.Inverse(trans.rotation);

            trans.GetWorldCorners(worldCorners);
            
            // Corners 0 and 2 are bottom-left and top-right. Rotating them and the pointer by the
            // inverse rotation lines the rect up with the axes before dividing by its width and
            // height.
            var bl = invTranRot * eventData.enterEventCamera.WorldToScreenPoint(worldCorners[0]);
            var tr = invTranRot * eventData.enterEventCamera.WorldToScreenPoint(worldCorners[2]);

            var waPos = invTranRot * (Vector3)Input.mousePosition - bl;
            waPos.x = waPos.x / (tr.x - bl.x);
            waPos.y = waPos.y / (tr.y - bl.y);
            
            ColorResult = _ImageTex.sprite.texture.GetPixel((int)(waPos.x * _ImageTex.sprite.texture.width), (int)(waPos.y * _ImageTex.sprite.texture.height));
            Debug.Log("Pos:" + waPos);
        }
        else
        {
            // Example: a 200x100 rect at scale 1, pivot 0.5 and position (400,300), pressed at
            // (450,300), gives (150,50) here and then (0.75,0.5).
            Vector2 localPos = (Vector2)Input.mousePosition - (Vector2)transform.position + new Vector2(_ImageTex.rectTransform.sizeDelta.x * transform.lossyScale.x * _ImageTex.rectTransform.pivot.x, _ImageTex.rectTransform.sizeDelta.y * transform.lossyScale.y * _ImageTex.rectTransform.pivot.y);
            localPos.x /= _ImageTex.rectTransform.sizeDelta.x * transform.lossyScale.x;
            localPos.y /= _ImageTex.rectTransform.sizeDelta.y * transform.lossyScale.y;
            ColorResult = _ImageTex.sprite.texture.GetPixel((int)(localPos.x * _ImageTex.sprite.texture.width), (int)(localPos.y * _ImageTex.sprite.texture.height));
            Debug.Log("Pos:" + localPos);
        }
        Debug.Log("R:" + ColorResult.r * 255 + "  " + "G:" + ColorResult.g * 255 + "  " + "B:" + ColorResult.b * 255 + "  " + "ColorResult=" + ColorResult.GetHashCode());
        _onPointerMethod(ColorResult.GetHashCode());
    }

    public void RegOnPointerMethod(UnityEngine.Events.UnityAction<int> action)
    {
        _onPointerMethod = action;
    }
}
