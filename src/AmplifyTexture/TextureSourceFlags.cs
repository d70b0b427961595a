/*
 * Invert takes the implicit value 2, so the three values are distinct bits.
 */
namespace AmplifyTexture
{
    internal enum TextureSourceFlags
    {
        Texture = 1,
        Invert,
        SRGB = 4
    }
}
