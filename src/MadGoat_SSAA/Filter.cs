/*
 * Scaling filters, numbered 0 to 2 from nearest neighbor to bicubic.
 */
namespace MadGoat_SSAA
{
    public enum Filter
    {
        NEAREST_NEIGHBOR,
        BILINEAR,
        BICUBIC
    }
}
