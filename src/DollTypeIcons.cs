/*
 * Hands out horizontal offsets that step by the object's own width plus a 15-unit gap.
 */
using UnityEngine;

public class DollTypeIcons : MonoBehaviour {

    private int displayIcons = 0;

    private float nextHorizonPosition()
    {
        return displayIcons++ * (gameObject.GetComponent<RectTransform>().rect.width + 15f);
    }
}
