// Stand-in for UnityEngine.AI's NavMesh, NavMeshHit, NavMeshPath and their enums (the whole world counts as walkable: paths run straight).
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    public enum ObstacleAvoidanceType
    {
        NoObstacleAvoidance, LowQualityObstacleAvoidance, MedQualityObstacleAvoidance,
        GoodQualityObstacleAvoidance, HighQualityObstacleAvoidance
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public int mask;
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] cornerPoints = new Vector3[0];
        internal NavMeshPathStatus pathStatus = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners { get { return (Vector3[])cornerPoints.Clone(); } }
        public NavMeshPathStatus status { get { return pathStatus; } }

        internal void SetStraight(Vector3 from, Vector3 to)
        {
            cornerPoints = new[] { from, to };
            pathStatus = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // Area 0 ("Walkable") is the only area; a hit reports its bit.
        internal const int WalkableMask = 1;

        public static int pathfindingIterationsPerFrame { get; set; } = 100;

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.SetStraight(sourcePosition, targetPosition);
            return true;
        }

        // Nothing blocks the way: the ray reaches its target.
        public static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
        {
            hit = new NavMeshHit { position = targetPosition, mask = WalkableMask };
            return false;
        }

        // The mesh lies on the colliders' tops: the nearest point is the top below within maxDistance, or the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            RaycastHit ground;
            hit = new NavMeshHit { position = Physics.Raycast(sourcePosition, Vector3.down, out ground, maxDistance) ? ground.point : sourcePosition, mask = WalkableMask };
            return true;
        }
    }
}
