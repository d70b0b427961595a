/*
 * Supersampling modes, with SSAA_OFF as the default zero value.
 */
namespace MadGoat_SSAA
{
    public enum SSAAMode
    {
        SSAA_OFF,
        SSAA_HALF,
        SSAA_X2,
        SSAA_X4
    }
}
