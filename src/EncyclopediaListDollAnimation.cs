/*
 * Forwards SetAnimationEnd to the referenced list icon, ending its intro animation.
 */
using UnityEngine;

public class EncyclopediaListDollAnimation : MonoBehaviour
{
    [SerializeField] private EncyclopediaListDoll EncyclopediaListDoll;

    public void SetAnimationEnd()
    {
        EncyclopediaListDoll.SetAnimationEnd();
    }
}
