using UnityEngine;

/// <summary>
/// Lets an animation clip end the effect by entering a state, instead of using a timer.
/// </summary>
public class VfxCompleteOnEnterAnimationBehavior : StateMachineBehaviour
{
    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Needs a VisualEffect on this object or a parent.
        animator.GetComponentInParent<VisualEffect>().Finished();
    }
}
