// Stand-in for UnityEngine's Animator, its value types and the legacy Animation (parameters and layer weights kept, no animation played; the locomotion's root motion given).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public enum AvatarIKHint { LeftKnee = 0, RightKnee = 1, LeftElbow = 2, RightElbow = 3 }

    public enum HumanBodyBones
    {
        Hips = 0, LeftFoot = 5, RightFoot = 6, Chest = 8, Neck = 9, Head = 10,
        RightShoulder = 12, RightUpperArm = 14, RightLowerArm = 16, RightHand = 18,
        LeftToes = 19, RightToes = 20
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public struct AnimatorTransitionInfo
    {
        public int nameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
    }

    public class RuntimeAnimatorController : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, float> floatSpeeds = new Dictionary<int, float>();
        readonly Dictionary<int, int> integers = new Dictionary<int, int>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly Dictionary<HumanBodyBones, Transform> bones = new Dictionary<HumanBodyBones, Transform>();

        static readonly List<Animator> all = new List<Animator>();
        static readonly int vertical = StringToHash("Vertical"), horizontal = StringToHash("Horizontal");

        public Animator() { all.Add(this); }

        // The root motion of the last animation update.
        public Vector3 deltaPosition { get; private set; }

        // The walk and run clips are art that is not here; their root motion is what the locomotion
        // parameters ask for: Vertical (forward) and Horizontal (right), 1 a walk at 1.5 m/s and 2 a run
        // at 4 m/s, along the object's facing.
        Vector3 LocomotionVelocity()
        {
            var move = new Vector3(GetFloat(horizontal), 0f, GetFloat(vertical));
            float amount = move.magnitude;
            if (amount < 1e-4f) return Vector3.zero;
            float metres = amount <= 1f ? 1.5f * amount : 1.5f + 2.5f * (amount - 1f);
            return transform.rotation * (move / amount * metres);
        }

        // The animation update, run by the player loop after Update: each active animator's root motion
        // for the frame, which the behaviours on its object that declare OnAnimatorMove apply by script
        // (the engine calls them instead of moving the object itself), then the IK pass of its base layer
        // (OnAnimatorIK(0)), where they set their look-at and IK goals.
        internal static void UpdateAll()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator a in all.ToArray())
            {
                if (!a.isActiveAndEnabled) continue;
                a.deltaPosition = a.LocomotionVelocity() * Time.deltaTime;
                foreach (MonoBehaviour b in a.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled) PlayerLoop.Send(b, "OnAnimatorMove");
                foreach (MonoBehaviour b in a.GetComponents<MonoBehaviour>())
                    if (b.isActiveAndEnabled) PlayerLoop.Send(b, "OnAnimatorIK", 0);
            }
        }

        // CRC-32 of the name, so the same name always gives the same id.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? "")
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }

        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetFloat(int id, float value) { floats[id] = value; floatSpeeds[id] = 0f; }

        // Moves the value towards the target as a critically damped spring reaching it in about dampTime.
        public void SetFloat(int id, float value, float dampTime, float deltaTime)
        {
            if (dampTime <= 0f) { SetFloat(id, value); return; }
            if (deltaTime <= 0f) return;
            float current = GetFloat(id), speed;
            floatSpeeds.TryGetValue(id, out speed);
            float omega = 2f / dampTime, x = omega * deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - value;
            float temp = (speed + omega * change) * deltaTime;
            floatSpeeds[id] = (speed - omega * temp) * exp;
            floats[id] = value + (change + temp) * exp;
        }

        public void SetInteger(int id, int value) { integers[id] = value; }

        public void SetTrigger(int id) { bools[id] = true; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { bools[id] = false; }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

        public float GetLayerWeight(int layerIndex) { float w; return layerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f); }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }

        // No state machine runs: every layer stays in one unnamed state with no transition.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) { return new AnimatorTransitionInfo(); }

        // A bone is the descendant transform named as the bone (e.g. "Head"), or null if the rig has none.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
        {
            Transform bone;
            if (bones.TryGetValue(humanBoneId, out bone) && bone != null) return bone;
            bone = FindDescendant(transform, humanBoneId.ToString());
            if (bone != null) bones[humanBoneId] = bone;
            return bone;
        }

        static Transform FindDescendant(Transform parent, string boneName)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                if (child.name == boneName) return child;
                Transform found = FindDescendant(child, boneName);
                if (found != null) return found;
            }
            return null;
        }

        // Inverse kinematics and look-at only shape the drawn pose, which is not produced.
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) { }
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f) { }
    }

    public class AnimationState
    {
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state)) states[name] = state = new AnimationState();
                return state;
            }
        }

        public bool Play() { return enabled; }
    }
}
