/*
 * Dismisses the PresentableCanvas on or above this Animator when the animator state is entered.
 */
using UnityEngine;

public class VFXCompleteDismissDialog : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponentInParent<PresentableCanvas>().Dismiss();
    }
}
