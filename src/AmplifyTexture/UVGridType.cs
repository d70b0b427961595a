/*
 * UV grid layouts, with Unknown as the default zero value.
 */
namespace AmplifyTexture
{
    public enum UVGridType
    {
        Unknown,
        MariUDIM,
        Mudbox5,
        Mudbox7,
        ZBrush5,
        ZBrush7,
        WorldMachine5,
        WorldMachine7
    }
}
