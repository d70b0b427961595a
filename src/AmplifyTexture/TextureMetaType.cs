/*
 * Texture metadata kinds: None is 0 and AlloyMaterialMap is 1.
 */
namespace AmplifyTexture
{
    public enum TextureMetaType
    {
        None,
        AlloyMaterialMap
    }
}
