namespace Game.Audio
{
    using UnityEngine;
    using System;

    /// <summary>
    /// Says what the ground of its object (and of the children without their own) is made of: the
    /// footstep sound is the AudioItem tagged with its sound. Patches give parts of it another sound.
    /// </summary>
    public class AudioSurface : MonoBehaviour
    {
        public const string DefaultSound = "Footsteps_Concrete";

        [Serializable]
        public class Patch
        {
            public string sound;
            // In the local space of the surface.
            public Bounds bounds;
        }

        [SerializeField] private string sound = DefaultSound;
        [SerializeField] private Patch[] patches;

        private static readonly int DefaultHash = Audio.StringToHash(DefaultSound);

        /// <summary>
        /// hit is what the ground check struck (null for nothing); the step lands straight below
        /// origin, against up. Ground without a surface sounds as the default.
        /// </summary>
        public static int GetSurfaceHash(Transform hit, Vector3 origin, Vector3 up)
        {
            if (hit == null)
            {
                return DefaultHash;
            }
            AudioSurface surface = hit.GetComponentInParent<AudioSurface>();
            if (surface == null)
            {
                return DefaultHash;
            }
            return Audio.StringToHash(surface.GetSound(origin, up));
        }

        private string GetSound(Vector3 origin, Vector3 up)
        {
            if (patches != null)
            {
                Ray down = new Ray(transform.InverseTransformPoint(origin), transform.InverseTransformDirection(-up));
                for (int i = 0; i < patches.Length; i++)
                {
                    if (patches[i].bounds.IntersectRay(down))
                    {
                        return patches[i].sound;
                    }
                }
            }
            return sound;
        }
    }
}
