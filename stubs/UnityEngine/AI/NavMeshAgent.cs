// Stand-in for UnityEngine.AI's NavMeshAgent (walks straight along its path's corners at its speed, turning to face where it goes).
using System.Collections.Generic;

namespace UnityEngine.AI
{
    // A MonoBehaviour here (the engine's is a plain Behaviour) so that the player loop sends it Update.
    public sealed class NavMeshAgent : MonoBehaviour
    {
        [field: SerializeField] public float speed { get; set; } = 3.5f;
        [field: SerializeField] public float acceleration { get; set; } = 8f;
        [field: SerializeField] public float angularSpeed { get; set; } = 120f;
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 2f;
        [field: SerializeField] public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        readonly List<Vector3> corners = new List<Vector3>();
        Vector3? target;
        NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;

        public bool isStopped { get; set; }
        public Vector3 velocity { get; private set; }
        public bool hasPath { get { return corners.Count > 0; } }
        public bool isOnNavMesh { get { return isActiveAndEnabled; } }
        public bool isPathStale { get { return false; } }
        /// <summary>
        /// Always false here, unlike the engine, where a path can still be computing for some
        /// frames after SetDestination.
        /// </summary>
        public bool pathPending { get { return false; } }
        public NavMeshPathStatus pathStatus { get { return status; } }

        public Vector3 destination
        {
            get { return target ?? transform.position; }
            set { SetDestination(value); }
        }

        public float remainingDistance
        {
            get
            {
                float d = 0f;
                Vector3 from = transform.position;
                foreach (Vector3 c in corners) { d += Vector3.Distance(from, c); from = c; }
                return d;
            }
        }

        public NavMeshPath path
        {
            set
            {
                corners.Clear();
                status = value == null ? NavMeshPathStatus.PathInvalid : value.pathStatus;
                if (value == null || value.cornerPoints.Length == 0) return;
                // The first corner is where the path starts; the agent heads for the ones after it.
                for (int i = 1; i < value.cornerPoints.Length; i++) corners.Add(value.cornerPoints[i]);
                if (corners.Count == 0) corners.Add(value.cornerPoints[0]);
                target = corners[corners.Count - 1];
            }
        }

        /// <summary>
        /// The path here is one straight leg to the target, ignoring the NavMesh, unlike the
        /// engine, which plans a route around it.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            corners.Clear();
            corners.Add(target);
            this.target = target;
            status = NavMeshPathStatus.PathComplete;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
        }

        /// <summary>
        /// Moves at full speed at once and snaps rotation, ignoring acceleration and angularSpeed,
        /// unlike the engine, which speeds up and turns gradually.
        /// </summary>
        void Update()
        {
            float dt = Time.deltaTime;
            if (isStopped || corners.Count == 0 || dt <= 0f) { velocity = Vector3.zero; return; }
            Vector3 start = transform.position;
            Vector3 pos = start;
            float step = speed * dt;
            while (corners.Count > 0 && step > 0f)
            {
                float d = Vector3.Distance(pos, corners[0]);
                if (d <= step) { pos = corners[0]; step -= d; corners.RemoveAt(0); }
                else { pos = Vector3.Lerp(pos, corners[0], step / d); step = 0f; }
            }
            transform.position = pos;
            velocity = (pos - start) / dt;
            Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
            if (flat.sqrMagnitude > 1e-6f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
