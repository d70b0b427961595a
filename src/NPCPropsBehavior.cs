/*
 * Spawns a copy of a prop prefab under the right lower arm bone. In every LateUpdate it forces the
 * right shoulder, arm and hand bones into a fixed pose and re-places the prop, overriding the
 * animator's pose for that frame; NPCModel toggles the prop's renderer and passes it the body's
 * property block.
 */
using UnityEngine;

public class NPCPropsBehavior : MonoBehaviour
{
    private static Vector3 shoulderRot = new Vector3(-5.135f, 1.267f, -113.05f);
    private static Vector3 upperArmRot = new Vector3(-5.888f, 21.277f, -56.304f);
    private static Vector3 lowerArmRot = new Vector3(-4.105f, 89.122f, -4.829f);
    private static Vector3 handRot = new Vector3(101.642f, -76.256f, -82.536f);

    private static Vector3 umbrellaPos = new Vector3(-0.235f, -0.1f, 0.667f);
    private static Vector3 umbrellaRot = new Vector3(8.868f, 12.14f, -167.834f);
    private static Vector3 umbrellaScale = new Vector3(1.0f, 1.0f, 1.0f);
    
    Transform shoulder;
    Transform upperArm;
    Transform lowerArm;
    Transform hand;

    Transform umbrella;
    MeshRenderer mRender;

    /// <summary>
    /// Must run before the first LateUpdate, which dereferences every bone and the prop.
    /// </summary>
    public void Init(GameObject go, Animator anim)
    {
        shoulder = anim.GetBoneTransform(HumanBodyBones.RightShoulder);
        upperArm = anim.GetBoneTransform(HumanBodyBones.RightUpperArm);
        lowerArm = anim.GetBoneTransform(HumanBodyBones.RightLowerArm);
        hand = anim.GetBoneTransform(HumanBodyBones.RightHand);

        umbrella = Instantiate(go).transform;
        umbrella.parent = lowerArm;
        umbrella.localScale = umbrellaScale;
        mRender = umbrella.GetComponent<MeshRenderer>();
    }

    void LateUpdate()
    {
        shoulder.localEulerAngles = shoulderRot;
        upperArm.localEulerAngles = upperArmRot;
        lowerArm.localEulerAngles = lowerArmRot;
        hand.localEulerAngles = handRot;

        umbrella.localPosition = umbrellaPos;
        umbrella.localEulerAngles = umbrellaRot;
    }

    public void SetRender(bool enabled)
    {
        mRender.enabled = enabled;
    }

    public void SetVisibility(MaterialPropertyBlock block)
    {
        mRender.SetPropertyBlock(block);
    }

    /// <summary>
    /// The prop is parented to the arm bone, not to this component's object, so destroying the
    /// component removes it explicitly.
    /// </summary>
    void OnDestroy()
    {
        if(umbrella != null)
        {
            Destroy(umbrella.gameObject);
        }
    }
}
