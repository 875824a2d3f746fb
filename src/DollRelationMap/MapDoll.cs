/*
 * Shows one doll on the relation map, taking its face sprite and its map position from a
 * DollDefine and keeping that definition for later lookups.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DollRelationMap
{
    public class MapDoll : MonoBehaviour
    {
        [SerializeField] private Image _FaceImage;

        public Image FaceImage { get { return _FaceImage; } }

        public DollDefine Define { get; private set; }

        public void SetDollDefine(DollDefine _define)
        {
            FaceImage.sprite = _define.FaceSprite;
            Define = _define;

            UpdateDollPosition(_define.MapPosition);
        }

        public void UpdateDollPosition(Vector2 _position)
        {
            // This is a local position, so the coordinates are relative to whatever parent the map
            // sets.
            transform.localPosition = _position;
        }
    }
}
