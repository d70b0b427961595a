// Stand-in for UnityEngine's renderers: they keep their materials, mesh and settings; nothing is drawn.
namespace UnityEngine
{
    public enum SkinQuality { Auto = 0, Bone1 = 1, Bone2 = 2, Bone4 = 4 }

    public class Renderer : Component
    {
        Material[] materials = new Material[0];

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])materials.Clone(); }
            set { materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        public Material sharedMaterial
        {
            get { return materials.Length > 0 ? materials[0] : null; }
            set { if (materials.Length == 0) materials = new Material[1]; materials[0] = value; }
        }

        // Without mesh data a renderer covers the unit box of its object, scaled by the transform.
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Bounds(transform.position, new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)));
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality { get; set; }
        public Transform rootBone { get; set; }
        public Mesh sharedMesh { get; set; }
        public bool skinnedMotionVectors { get; set; } = true;
    }

    public class BillboardRenderer : Renderer
    {
        public BillboardAsset billboard { get; set; }
    }

    public static class RendererExtensions
    {
        // Global illumination is not computed, so there is nothing to refresh.
        public static void UpdateGIMaterials(this Renderer renderer) { }
    }
}
