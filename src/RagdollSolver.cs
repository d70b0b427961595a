using System;
using System.Collections.Generic;

/// <summary>
/// Switches body-part rigidbodies between physics and Animator control. After a ragdoll it realigns
/// the root and blends the last physics pose back into the animation.
/// </summary>
[Serializable]
public class RagdollSolver
{
    [Serializable]
    public class BodyPart
    {
        public UnityEngine.Transform transform;
        public UnityEngine.Rigidbody rigidBody;
        public UnityEngine.Vector3 storedPosition;
        public UnityEngine.Quaternion storedRotation;
    }

    /// <summary>
    /// Every entry needs both transform and rigidBody set; SetKinematic and the blend use them.
    /// </summary>
    public List<BodyPart> bodyParts = new List<BodyPart>();

    [UnityEngine.SerializeField]
    private UnityEngine.Animator animator;

    /// <summary>
    /// For storing ragdoll states.
    /// </summary>
    [Serializable]
    private enum RagdollState
    {
        animated,   //Mechanim is fully in control.
        ragdolled,  //Mechanim turned off, physics controls the ragdoll.
        blendToAnim //Mechanim in control, but LateUpdate() is used to partially blend in the last ragdolled pose.
    }

    [UnityEngine.SerializeField]
    private RagdollState state = RagdollState.animated;

    /// <summary>
    /// Raycast mask for every layer except 8 and 14.
    /// </summary>
    private const int nonPlayerMask = ~(1 << 8 | 1 << 14);

    /// <summary>
    /// The root is realigned for 0.05 s after the ragdoll ends, then bones blend back over the next
    /// 0.5 s.
    /// </summary>
    private const float ragdollToMecanimBlendTime = 0.5f;
    private const float getUpTransitionTime = 0.05f;

    public bool ragdolled
    {
        get
        {
            return state != RagdollState.animated;
        }
        set
        {
            // Setting true acts only from animated, and setting false acts only from ragdolled. In
            // any other state the assignment does nothing.
            if (value)
            {
                //Ragdoll
                if (state == RagdollState.animated)
                {
                    SetKinematic(false);

                    animator.enabled = false;
                    state = RagdollState.ragdolled;
                }
            }
            else
            {
                //Mechanim
                if (state == RagdollState.ragdolled)
                {
                    SetKinematic(true);

                    //Change state.
                    ragdollEndTime = UnityEngine.Time.time;

                    //Enable the Animator.
                    animator.enabled = true;

                    //Blend from ragdoll.
                    state = RagdollState.blendToAnim;
                    // Captures the pose at the moment physics hands over; SolveRagdoll blends from
                    // it.
                    for (int i = 0; i < bodyParts.Count; i++)
                    {
                        var b = bodyParts[i];
                        //Store the recorded rotations for the animated bones.
                        b.storedRotation = b.transform.rotation;
                        b.storedPosition = b.transform.position;
                    }

                    //Store the bone position at ragdoll end.
                    ragdollFeetPosition = 0.5f * (animator.GetBoneTransform(UnityEngine.HumanBodyBones.LeftToes).position + animator.GetBoneTransform(UnityEngine.HumanBodyBones.RightToes).position);
                    ragdollHeadPosition = animator.GetBoneTransform(UnityEngine.HumanBodyBones.Head).position;
                    ragdollHipPosition = animator.GetBoneTransform(UnityEngine.HumanBodyBones.Hips).position;

                    //Initiate the get up animation.
                    if (animator.GetBoneTransform(UnityEngine.HumanBodyBones.Hips).forward.y > 0)
                    {//Hips forward was up.
                        animator.SetBool(AnimatorHashDatabase.GetUpFromBack, true);
                    }
                    else
                    {
                        animator.SetBool(AnimatorHashDatabase.GetUpFromBelly, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts far in the past, so no blend window is open before the first ragdoll.
    /// </summary>
    private float ragdollEndTime = -100f;

    /// <summary>
    /// Assign the Animator, and set the Rigidbodies to kinematic so they can be controlled with the Animator.
    /// </summary>
    public void OnStart(UnityEngine.Animator animator)
    {
        this.animator = animator;

        // A state serialized as ragdolled keeps its physics active.
        if (state != RagdollState.ragdolled)
        {
            SetKinematic(true);
        }
    }

    private UnityEngine.Vector3 ragdollHipPosition, ragdollHeadPosition, ragdollFeetPosition;
    private UnityEngine.Ray groundRay = new UnityEngine.Ray();

    /// <summary>
    /// Call after the Animator has posed the bones. The transform passed in is the root that gets
    /// moved and turned.
    /// </summary>
    public void SolveRagdoll(UnityEngine.Transform transform)
    {
        if (state == RagdollState.blendToAnim)
        {
            if (UnityEngine.Time.time <= ragdollEndTime + getUpTransitionTime)
            {
                //Use the delta between the hip position after the get up animation has been applied and the hip position at ragdoll end as an offset to position the GameObject.
                UnityEngine.Vector3 deltaPosition = ragdollHipPosition - animator.GetBoneTransform(UnityEngine.HumanBodyBones.Hips).position;
                UnityEngine.Vector3 newPosition = transform.localPosition + deltaPosition;

                // ENVIRONMENT COLLISION DETECTION
                // Cast a ray from just above the ragdoll towards the ground to find the position of the ground which would support it.
                groundRay.origin = newPosition;
                groundRay.direction = UnityEngine.Vector3.down;
                // Stays at -100 if the 200-unit ray hits nothing on the masked layers.
                newPosition.y = -100f;

                int hitCount = UnityEngine.Physics.RaycastNonAlloc(groundRay, PhysicsExtension.RaycastBuffer, 200, nonPlayerMask);
                for (int i = 0; i < hitCount; i++)
                {
                    // The highest hit wins, so the root lands on the top surface under the hips.
                    newPosition.y = UnityEngine.Mathf.Max(newPosition.y, PhysicsExtension.RaycastBuffer[i].point.y);
                }

                transform.localPosition = newPosition;

                //ROTATION
                //Find the direction from the hips to the head after the get-up animation, and compare it with the facing direction at ragdoll end.
                // Rotate the GameObject so that these directions match.
                UnityEngine.Vector3 ragdolledDirection = ragdollHeadPosition - ragdollFeetPosition;
                // Both directions are flattened, so FromToRotation only turns the root around Y.
                ragdolledDirection.y = 0;

                UnityEngine.Vector3 meanFeetPosition = 0.5f * (animator.GetBoneTransform(UnityEngine.HumanBodyBones.LeftFoot).position + animator.GetBoneTransform(UnityEngine.HumanBodyBones.RightFoot).position);
                UnityEngine.Vector3 animatedDirection = animator.GetBoneTransform(UnityEngine.HumanBodyBones.Head).position - meanFeetPosition;
                animatedDirection.y = 0;

                //Try to match the rotations. Note that we can only rotate around Y axis, as the animated character must stay upright,
                transform.rotation *= UnityEngine.Quaternion.FromToRotation(animatedDirection.normalized, ragdolledDirection.normalized);
            }

            //Blending - lerp the world space positions and rotations.
            float blendAmount = 1.0f - ((UnityEngine.Time.time - ragdollEndTime - getUpTransitionTime) / ragdollToMecanimBlendTime);
            blendAmount = UnityEngine.Mathf.Clamp01(blendAmount);

            for (int i = 0; i < bodyParts.Count; i++)
            {
                //lerp position
                if (animator.GetBoneTransform(UnityEngine.HumanBodyBones.Hips) != null)
                {
                    bodyParts[i].transform.position = UnityEngine.Vector3.Lerp(bodyParts[i].transform.position, bodyParts[i].storedPosition, blendAmount);
                }
                //lerp rotation
                bodyParts[i].transform.rotation = UnityEngine.Quaternion.Slerp(bodyParts[i].transform.rotation, bodyParts[i].storedRotation, blendAmount);
            }

            //If the blend is complete, change state.
            if (blendAmount == 0)
            {
                UnityEngine.Rigidbody r = transform.GetComponent<UnityEngine.Rigidbody>();
                if (r != null)
                {
                    r.isKinematic = false;
                }
                state = RagdollState.animated;
            }
        }
    }

    private void SetKinematic(bool value)
    {
        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].rigidBody.isKinematic = value;
        }
    }
}
