// Stand-in for UnityEngine's Terrain, TerrainData and TreePrototype: the tree prototypes are kept, no ground is drawn.
namespace UnityEngine
{
    public class TreePrototype
    {
        public GameObject prefab { get; set; }
    }

    public class TerrainData : Object
    {
        public TreePrototype[] treePrototypes { get; set; } = new TreePrototype[0];

        // Placed trees are not drawn, so there is nothing to rebuild after a prototype changes.
        public void RefreshPrototypes() { }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; } = new TerrainData();

        // The first enabled terrain in the scene.
        public static Terrain activeTerrain { get { return FindObjectOfType<Terrain>(); } }
    }
}
