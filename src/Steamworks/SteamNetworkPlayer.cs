using System;
using UnityEngine;
using UnityEngine.AI;

namespace Steamworks
{
    /// <summary>
    /// A player of the session, local or another peer's. The local one is driven by its
    /// PlayerController and reads its snapshot from it; another peer's follows the snapshots that
    /// arrive. NonLocalObjects are taken off the players of other peers.
    /// </summary>
    public class SteamNetworkPlayer : MonoBehaviour
    {
        /// <summary>
        /// rotation is (body yaw, pivot yaw against the body, camera pitch) in degrees from 0 to
        /// 360; input is (forward, right).
        /// </summary>
        [Serializable]
        public struct Snapshot
        {
            public Vector3 position;
            public float velY;
            public Vector3 rotation;
            public Vector2 input;
            public bool onGround;
            public bool sleeping;
            public bool crouching;
            public bool ragdolled;
            public float speed;
        }

        /// <summary>
        /// Share of the way to the received position and rotation covered per second.
        /// </summary>
        const float FollowSpeed = 10f;

        public CSteamID ownerId;
        public SteamNetId netId;
        public bool isLocalPlayer;
        [NonSerialized]
        public MsgDataHolder data;
        [NonSerialized]
        public Transform mTransform;

        public UnityEngine.Object[] NonLocalObjects;
        [SerializeField]
        Transform head;
        [SerializeField]
        AudioSource audioSource;

        readonly object snapshotLock = new object();
        Snapshot latest;
        PlayerController controller;
        Flashlight flashlight;

        public PlayerController Controller { get { return controller; } }

        public Flashlight Flashlight
        {
            get
            {
                if (flashlight == null)
                {
                    flashlight = GetComponent<Flashlight>();
                }
                return flashlight;
            }
        }

        /// <summary>
        /// Called by the P2P manager right after the object is made, before it is activated.
        /// </summary>
        public void Init(CSteamID ownerId, SteamNetId netId, bool isLocal)
        {
            this.ownerId = ownerId;
            this.netId = netId;
            isLocalPlayer = isLocal;
            mTransform = transform;
            name = (isLocal ? "LocalPlayer " : "Player ") + netId;
            data = new MsgDataHolder(SteamP2PManager.isServer);
            if (isLocal)
            {
                controller = GetComponent<PlayerController>();
                GUIManager.fpsScript = controller;
                if (controller != null)
                {
                    // The interact culling group and ray look through this player's camera.
                    GUIManager.SetCamera(controller.GetMainCameraTransform().GetComponent<Camera>());
                }
            }
            else
            {
                for (int i = 0; i < NonLocalObjects.Length; i++)
                {
                    Destroy(NonLocalObjects[i]);
                }
            }
            latest.position = transform.position;
            latest.rotation = new Vector3(transform.eulerAngles.y, 0f, 0f);
            latest.onGround = true;
            latest.speed = PlayerController.walkSpeed;
        }

        void Update()
        {
            if (isLocalPlayer || data == null)
            {
                return;
            }
            Snapshot snapshot = GetLatestSnapshot();
            float t = Mathf.Clamp01(Time.deltaTime * FollowSpeed);
            transform.position = Vector3.Lerp(transform.position, snapshot.position, t);
            transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(0f, snapshot.rotation.x, 0f), t);
            if (head != null)
            {
                head.localRotation = Quaternion.Euler(snapshot.rotation.z, snapshot.rotation.y, 0f);
            }
            Animator animator = GetComponent<Animator>();
            if (animator != null)
            {
                animator.SetFloat(AnimatorHashDatabase.Vertical, snapshot.input.x * snapshot.speed);
                animator.SetFloat(AnimatorHashDatabase.Horizontal, snapshot.input.y * snapshot.speed);
                animator.SetFloat(AnimatorHashDatabase.Jump, snapshot.velY);
                animator.SetBool(AnimatorHashDatabase.OnGround, snapshot.onGround);
                animator.SetBool(AnimatorHashDatabase.Sleeping, snapshot.sleeping);
                animator.SetBool(AnimatorHashDatabase.Crouch, snapshot.crouching);
            }
        }

        /// <summary>
        /// The local player's snapshot taken afresh from its object and controller.
        /// </summary>
        public void UpdateLocalSnapshot()
        {
            Snapshot snapshot = GetLatestSnapshot();
            snapshot.position = transform.position;
            snapshot.rotation.x = transform.eulerAngles.y;
            Rigidbody body = GetComponent<Rigidbody>();
            if (body != null)
            {
                snapshot.velY = body.velocity.y;
            }
            if (controller != null)
            {
                snapshot.rotation.y = controller.GetPivotTransform().localEulerAngles.y;
                snapshot.rotation.z = controller.GetMainCameraTransform().localEulerAngles.x;
                controller.GetInput(ref snapshot.input);
                snapshot.onGround = controller.OnGround;
                snapshot.sleeping = controller.Sleeping;
                snapshot.crouching = controller.Crouching;
                snapshot.ragdolled = controller.Ragdolled;
                snapshot.speed = controller.Speed;
            }
            SetLatestSnapshot(snapshot);
        }

        public void SetLatestSnapshot(Snapshot snapshot)
        {
            lock (snapshotLock)
            {
                latest = snapshot;
            }
        }

        public Snapshot GetLatestSnapshot()
        {
            lock (snapshotLock)
            {
                return latest;
            }
        }

        /// <summary>
        /// While stunned or dead the player lies as a ragdoll: it can't act and can't be acted on.
        /// </summary>
        public bool IsImmortal()
        {
            if (controller != null)
            {
                return controller.Ragdolled;
            }
            return GetLatestSnapshot().ragdolled;
        }

        /// <summary>
        /// The camera of the local player, the head of another.
        /// </summary>
        public Transform GetHeadTransform()
        {
            return controller != null ? controller.GetMainCameraTransform() : head;
        }

        /// <summary>
        /// Where the player's view pivot is, which way it faces and its rotation.
        /// </summary>
        public void GetActualPivotValues(out Vector3 position, out Vector3 forward, out Vector3 eulerAngles)
        {
            Transform pivot = controller != null ? controller.GetPivotTransform() : transform;
            position = pivot.position;
            forward = pivot.forward;
            eulerAngles = pivot.eulerAngles;
        }

        /// <summary>
        /// A player talking to an NPC stands as an obstacle for the others.
        /// </summary>
        public void UpdateNavmeshObstacle(bool active)
        {
            NavMeshObstacle obstacle = GetComponent<NavMeshObstacle>();
            if (obstacle != null)
            {
                obstacle.enabled = active;
            }
        }

        /// <summary>
        /// Footstep of another peer's player, by its animation: dir 0 to 7 runs clockwise from
        /// forward, and sounds only when the received input points that way.
        /// </summary>
        public void InternalAudioHandler(int dir)
        {
            Vector2 input = GetLatestSnapshot().input;
            bool step;
            switch (dir)
            {
                case 0: step = input.x > 0 && input.y == 0; break;
                case 1: step = input.x > 0 && input.y > 0; break;
                case 2: step = input.x == 0 && input.y > 0; break;
                case 3: step = input.x < 0 && input.y > 0; break;
                case 4: step = input.x < 0 && input.y == 0; break;
                case 5: step = input.x < 0 && input.y < 0; break;
                case 6: step = input.x == 0 && input.y < 0; break;
                case 7: step = input.x > 0 && input.y < 0; break;
                default: step = false; break;
            }
            if (!step)
            {
                return;
            }
            Vector3 origin = transform.position + transform.up * PlayerController.onGroundCheckDistance;
            RaycastHit hit;
            Physics.Raycast(origin, -transform.up, out hit, PlayerController.onGroundCheckDistance * 2f);
            Game.Audio.Audio.manager.PlaySound(Game.Audio.AudioSurface.GetSurfaceHash(hit.transform, origin, transform.up), audioSource);
        }
    }
}
