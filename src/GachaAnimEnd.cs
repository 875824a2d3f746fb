/*
 * Animator state behaviour that, on entering its state, tells the scene's GachaAnim that the
 * machine animation has ended.
 */
using UnityEngine;

public class GachaAnimEnd : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GachaAnim gachaAnim = FindObjectOfType<GachaAnim>();
        if (gachaAnim)
        {
            gachaAnim.OnGachaAnimEnd();
        }
    }
}
