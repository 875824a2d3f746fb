/*
 * Lists the styles a relation line can take, with an extension that tells whether a style carries
 * two labels; only GreenArrow3 does.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DollRelationMap
{
    public enum RelationLineType
    {
        Green,
        GreenArrow1,
        GreenArrow2,
        GreenArrow3
    }

    public static class RelationLineTypeExt
    {
        public static bool IsDoubleLabel(this RelationLineType _type)
        {
            switch (_type)
            {
                case RelationLineType.GreenArrow3:
                    return true;
                default:
                    return false;
            }
        }
    }
}
