/*
 * Each value equals the pixel side length in its name and is double the one before it, from 2048
 * up to 2097152.
 */
namespace AmplifyTexture
{
    public enum VirtualSize
    {
        _2K_x_2K = 2048,
        _4K_x_4K = 4096,
        _8K_x_8K = 8192,
        _16K_x_16K = 16384,
        _32K_x_32K = 32768,
        _64K_x_64K = 65536,
        _128K_x_128K = 131072,
        _256K_x_256K = 262144,
        _512K_x_512K = 524288,
        _1024K_x_1024K = 1048576,
        _2048K_x_2048K = 2097152
    }
}
