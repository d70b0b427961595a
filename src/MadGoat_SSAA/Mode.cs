/*
 * Declaration order differs from value order: Custom is 2 and AdaptiveResolution is 3.
 */
namespace MadGoat_SSAA
{
    public enum Mode
    {
        SSAA,
        ResolutionScale = 1,
        AdaptiveResolution = 3,
        Custom = 2
    }
}
