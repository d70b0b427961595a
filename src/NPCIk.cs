/*
 * Applies right-hand IK on every animation pass, pulling the hand to rightIKTarget's position and
 * rotation and the elbow toward rightIKHint, with weight ikWeight.
 */
using UnityEngine;

public class NPCIk : MonoBehaviour
{
    Animator anim;
    NPCBehaviourLegacy behaviour;
    public GameObject rightIKTarget, rightIKHint;
    Vector3 target;
    public float ikWeight = 1;

    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void getUmbrella()
    {

    }

    /// <summary>
    /// There is no guard here, so anim, rightIKTarget and rightIKHint must all be set before the
    /// first IK pass.
    /// </summary>
    void OnAnimatorIK()
    {
        anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
        anim.SetIKPosition(AvatarIKGoal.RightHand, rightIKTarget.transform.position);

        anim.SetIKHintPositionWeight(AvatarIKHint.RightElbow, ikWeight);
        anim.SetIKHintPosition(AvatarIKHint.RightElbow, rightIKHint.transform.position);

        anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
        anim.SetIKRotation(AvatarIKGoal.RightHand, rightIKTarget.transform.rotation);
    }
}
