/*
 * Drives procedural posing on top of the Animator. Each LateUpdate runs, in order, an adjustment
 * of layer 1 weight from its current transition, a spine twist scaled by that weight, a move of
 * the pivot to the midpoint between the eyes, finger pinning while fighting, and the ragdoll
 * solver. OnAnimatorIK points the head one unit ahead of the camera and, when a target is
 * assigned, pulls the right hand to it. TorsoLookAt reads the layer weight that SetLayerWeight has
 * just written.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerIK : MonoBehaviour
{
    [Header("References")]
    [SerializeField] private Animator animator;
    [SerializeField] private Transform camTransform;

    [Header("Head IK")]
    [SerializeField] private Transform leftEye;
    [SerializeField] private Transform rightEye;
    [SerializeField] private Transform pivot;

    [Header("Body IK")]
    [SerializeField] private Transform rHand;
    [SerializeField] private float rHandWeight;

    [Header("Fight IK")]
    [SerializeField] private Transform LFinger;
    [SerializeField] private Transform RFinger;
    [SerializeField] private Transform spine;
    [SerializeField] private Transform neck;

    private enum TransitionType
    {
        None,
        Increase,
        Decrease
    }
    /// <summary>
    /// Records which kind of transition is running, so layerWeight is captured only once, when that
    /// kind begins, and serves as the base that normalized time is added to or subtracted from.
    /// </summary>
    private TransitionType currentTransition;
    private float layerWeight;

    [Header("Ragdoll")]
    [SerializeField] private RagdollSolver ragdoll = new RagdollSolver();

    Vector3 pivotPosition = new Vector3();
    Vector3 spineRotation = new Vector3();
    static Vector3 LFingerTarget = new Vector3(-0.0476f, -0.0666f, -0.0236f);
    static Vector3 RFingerTarget = new Vector3(-0.045f, 0.058f, -0.021f);
    /// <summary>
    /// Only the y component is used, as an offset subtracted from the character's yaw.
    /// </summary>
    static Vector3 TorsoTarget = new Vector3(-347.4194f, -4.9459f, -266.7422f);

    public float weight = 1;

    public Transform RightHand
    {
        set
        {
            rHand = value;
        }
    }

    public float RightHandWeight
    {
        set
        {
            rHandWeight = value;
        }
    }

    /// <summary>
    /// These hashes must match layer 1 transition names exactly, or no transition is recognised and
    /// only the fallback branch can change the weight.
    /// </summary>
    static HashSet<int> IncreaseTransitions = new HashSet<int>()
    {
        Animator.StringToHash("Locomotion -> Fight Idle"),
        Animator.StringToHash("Airborne -> Fight Idle"),
        Animator.StringToHash("Land crounch -> Fight Idle"),
        Animator.StringToHash("RightCross -> Fight Idle"),
        Animator.StringToHash("LeftJab -> Fight Idle")
    };

    static HashSet<int> DecreaseTransitions = new HashSet<int>()
    {
        Animator.StringToHash("Fist Idle -> Locomotion"),
        Animator.StringToHash("Defend -> Locomotion"),
        Animator.StringToHash("Fist Idle -> Attack")
    };

    void Start()
    {
        ragdoll.OnStart(animator);
    }

    void OnAnimatorIK(int layerIndex)
    {
        animator.SetLookAtPosition(camTransform.position + camTransform.forward);
        animator.SetLookAtWeight(weight);
        // With no hand target, right-hand IK weights are not set in this pass.
        if (rHand != null)
        {
            animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rHandWeight);
            animator.SetIKPosition(AvatarIKGoal.RightHand, rHand.position);
            animator.SetIKRotationWeight(AvatarIKGoal.RightHand, rHandWeight);
            animator.SetIKRotation(AvatarIKGoal.RightHand, rHand.rotation);
        }
    }

    void LateUpdate()
    {
        // Must run before TorsoLookAt, which uses the layer weight as its blend factor.
        SetLayerWeight();
        TorsoLookAt();
        SetPivotPosition();
        FixFingers();
        RagdollSolver();
    }

    void SetLayerWeight()
    {
        int currentTransitionHash = animator.GetAnimatorTransitionInfo(1).nameHash;
        if (IncreaseTransitions.Contains(currentTransitionHash))
        {
            if (currentTransition != TransitionType.Increase)
            {
                currentTransition = TransitionType.Increase;
                layerWeight = animator.GetLayerWeight(1);
            }
            // Example: weight 0.4 when the transition began and normalizedTime 0.3 give 0.7; late
            // in the transition the sum exceeds 1 and is clamped.
            animator.SetLayerWeight(1, Mathf.Clamp01(layerWeight + animator.GetAnimatorTransitionInfo(1).normalizedTime));
        }
        else if (DecreaseTransitions.Contains(currentTransitionHash))
        {
            if (currentTransition != TransitionType.Decrease)
            {
                currentTransition = TransitionType.Decrease;
                layerWeight = animator.GetLayerWeight(1);
            }
            animator.SetLayerWeight(1, Mathf.Clamp01(layerWeight - animator.GetAnimatorTransitionInfo(1).normalizedTime));
        }
        else if (animator.GetLayerWeight(1) < 1.0f)
        {
            int currentStateHash = animator.GetCurrentAnimatorStateInfo(1).shortNameHash;
            if (currentStateHash == AnimatorHashDatabase.FistIdle || currentStateHash == AnimatorHashDatabase.Defend)
                animator.SetLayerWeight(1, Mathf.Clamp01(animator.GetLayerWeight(1) + 3 * Time.deltaTime));
        }
    }

    void SetPivotPosition()
    {
        EyePivot(leftEye.position, rightEye.position);
        pivot.transform.position = pivotPosition;
    }

    void EyePivot(Vector3 left, Vector3 right)
    {
        pivotPosition.x = (left.x + right.x) / 2;
        pivotPosition.y = (left.y + right.y) / 2;
        pivotPosition.z = (left.z + right.z) / 2;
    }

    void TorsoLookAt()
    {
        // The neck's world angles are saved here and reassigned after the spine changes, so the
        // twist leaves the neck's world orientation as animated.
        Vector3 spineOrigin = spine.eulerAngles;
        Vector3 neckOrigin = neck.eulerAngles;

        float yaw = transform.eulerAngles.y - TorsoTarget.y;

        spineRotation.x = spineOrigin.x;
        // At layer weight 0 the animated spine yaw is kept, and at 1 it is fully replaced;
        // LerpAngle blends across the shorter way around 360 degrees.
        spineRotation.y = Mathf.LerpAngle(spineOrigin.y, yaw, animator.GetLayerWeight(1));
        spineRotation.z = spineOrigin.z;

        spine.eulerAngles = spineRotation;
        neck.eulerAngles = neckOrigin;
    }

    void FixFingers()
    {
        // Fingers are pinned whenever fight mode is set or layer 1 is in any state other than
        // Locomotion.
        if (animator.GetBool(AnimatorHashDatabase.FightMode) || animator.GetCurrentAnimatorStateInfo(1).shortNameHash != AnimatorHashDatabase.Locomotion)
        {
            LFinger.localPosition = LFingerTarget;
            RFinger.localPosition = RFingerTarget;
        }
    }

    void RagdollSolver()
    {
        ragdoll.SolveRagdoll(transform);
    }

    /// <summary>
    /// Only sets the flag; SolveRagdoll is still called every LateUpdate either way.
    /// </summary>
    public void RagdollActive(bool value)
    {
        ragdoll.ragdolled = value;
    }

    public bool IsRagdollActive()
    {
        return ragdoll.ragdolled;
    }
}
