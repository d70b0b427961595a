/*
 * Points the animator's look-at IK at a shared target, and removes itself once that target is
 * cleared.
 */
using UnityEngine;

public class NPCHeadLook : MonoBehaviour
{
    public Animator animator;

    public BehaviorDesigner.Runtime.SharedTransform target;

    //NPC looking at players rotation
	public float body = 0;
	public float weight = 1.0f;
	public float head = 0.7f;
	public float eye = 0.7f;

    public void OnAnimatorIK(int layerIndex)
	{
        if(target.Value != null)
        {   
            animator.SetLookAtWeight(weight, body, head, eye);
            Vector3 dir = target.Value.position;
            // Aims 1.8 units above the target's origin rather than at its feet.
            dir.y += 1.8f;
            animator.SetLookAtPosition(dir);
        }
        else{
            animator.SetLookAtWeight(0);
            Destroy(this);
        }
    }
}
