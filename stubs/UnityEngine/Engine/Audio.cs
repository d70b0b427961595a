// Stand-in for UnityEngine's AudioClip and AudioSource: no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { }
    }
}
