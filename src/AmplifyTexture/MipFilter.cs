/*
 * Two mip filtering choices: Box is 0 and Nearest is 1.
 */
namespace AmplifyTexture
{
    public enum MipFilter
    {
        Box,
        Nearest
    }
}
