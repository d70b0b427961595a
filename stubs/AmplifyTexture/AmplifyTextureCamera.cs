// Stand-in for Amplify Texture's camera component and PhysicalCache sizes: the chosen cache size is kept; nothing is streamed.
using UnityEngine;

namespace AmplifyTexture
{
    public class PhysicalCache
    {
        public enum Size { _64MB_4K, _128MB_4K, _256MB_8K, _512MB_8K, _1024MB_16K }
    }

    public class AmplifyTextureCamera : MonoBehaviour
    {
        public PhysicalCache.Size CacheSize { get; set; } = PhysicalCache.Size._256MB_8K;
    }
}
