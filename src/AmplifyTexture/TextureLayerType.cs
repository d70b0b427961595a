/*
 * Five texture layer kinds, numbered 0 to 4 in declaration order.
 */
namespace AmplifyTexture
{
    public enum TextureLayerType
    {
        Diffuse,
        Normal,
        Occlusion,
        Displacement,
        Specular
    }
}
