// Stand-in for the standard image effects (PostEffectsBase, SunShafts, DepthOfField): they keep their settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour { }

    public class SunShafts : PostEffectsBase
    {
        public Color sunColor = Color.white;
    }

    public class DepthOfField : PostEffectsBase
    {
        /// <summary>The object kept in focus, or null for a fixed focal distance.</summary>
        public Transform focalTransform;
    }
}
