// Stand-in for UnityEngine's asset classes (textures, sprites, meshes, billboards): blank placeholders, nothing is loaded or drawn.
namespace UnityEngine
{
    public class Texture : Object { }

    public class Texture2D : Texture { }

    public class RenderTexture : Texture { }

    public class Sprite : Object { }

    public class Mesh : Object { }

    public class BillboardAsset : Object { }
}
