/*
 * Keeps the Attacking bool true while the Animator is inside any state this behaviour is attached
 * to, setting it on entry and clearing it on exit.
 */
using UnityEngine;

public class AttackSMB : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(AnimatorHashDatabase.Attacking, true);
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetBool(AnimatorHashDatabase.Attacking, false);
    }
}
