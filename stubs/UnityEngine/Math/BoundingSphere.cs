// Stand-in for UnityEngine's BoundingSphere (a position and a radius, as CullingGroup takes them).
namespace UnityEngine
{
    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad) { position = pos; radius = rad; }
    }
}
