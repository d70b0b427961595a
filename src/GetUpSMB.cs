/*
 * Clears both get-up flags as soon as a get-up state is entered, so they read false once that
 * state has been reached.
 */
using UnityEngine;

public class GetUpSMB : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(AnimatorHashDatabase.GetUpFromBack, false);
        animator.SetBool(AnimatorHashDatabase.GetUpFromBelly, false);
    }
}
