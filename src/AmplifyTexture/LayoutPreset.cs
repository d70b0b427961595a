/*
 * Layout presets whose explicit values 0 to 9 fix each name to a stable integer.
 */
namespace AmplifyTexture
{
    public enum LayoutPreset
    {
        Unity_Legacy = 0,
        Unity5_Metallic = 1,
        Unity5_Specular = 2,
        Alloy2 = 3,
        Skyshop = 4,
        Lux = 5,
        Alloy3 = 6,
        Unity5 = 7,
        Alloy = 8,
        UBER = 9
    }
}
