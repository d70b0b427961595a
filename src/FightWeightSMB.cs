/*
 * When a state exits, sets Animator layer 1 to zero weight unless the layer is now in the Defend
 * or Fist Idle state.
 */
using UnityEngine;

public class FightWeightSMB : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        int currentState = animator.GetCurrentAnimatorStateInfo(layerIndex).shortNameHash;
        if (currentState != AnimatorHashDatabase.Defend && currentState != AnimatorHashDatabase.FistIdle)
        {
            // Layer 1 is fixed here, whatever layerIndex this behaviour runs on.
            animator.SetLayerWeight(1, 0.0f);
        }
    }
}
