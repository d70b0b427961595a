// Stand-in for UnityEngine.AI's NavMeshObstacle and NavMeshObstacleShape (settings kept; nothing is carved).
namespace UnityEngine.AI
{
    /// <summary>
    /// Unlike Unity, which cuts a carving obstacle out of the NavMesh, this obstacle never changes
    /// a path, because CalculatePath and Raycast here ignore obstacles.
    /// </summary>
    public enum NavMeshObstacleShape { Capsule, Box }

    public sealed class NavMeshObstacle : Behaviour
    {
        [field: SerializeField] public NavMeshObstacleShape shape { get; set; } = NavMeshObstacleShape.Box;
        [field: SerializeField] public Vector3 center { get; set; }
        [field: SerializeField] public Vector3 size { get; set; } = Vector3.one;
        [field: SerializeField] public float radius { get; set; } = 0.5f;
        [field: SerializeField] public float height { get; set; } = 1f;
        [field: SerializeField] public bool carving { get; set; }
    }
}
