/*
 * Lists the three compression choices, numbered 0 to 2 in declaration order.
 */
namespace AmplifyTexture
{
    public enum CompressionType
    {
        None,
        Lossless,
        Lossy
    }
}
