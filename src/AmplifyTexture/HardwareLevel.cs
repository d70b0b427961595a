/*
 * Four hardware tiers, numbered 0 to 3 from Mobile to Ultra.
 */
namespace AmplifyTexture
{
    public enum HardwareLevel
    {
        Mobile,
        Standard,
        High,
        Ultra
    }
}
