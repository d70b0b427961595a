namespace Game.Audio
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// One sound of the database, keyed by the hash of its tag. Each play picks one of its clips at
    /// random; the volume is its own times the volume of its category from the options.
    /// </summary>
    public class AudioItem : MonoBehaviour
    {
        public AudioCategory category;
        public AudioClip[] clips;
        [Range(0f, 1f)] public float volume = 1f;

        [HideInInspector] public bool wrongTag;

        // Sources that loop an item, so that a change of the options reaches loops already playing.
        private static readonly Dictionary<AudioSource, AudioItem> loops = new Dictionary<AudioSource, AudioItem>();

        public float Volume
        {
            get { return volume * AudioEffects.GetCategoryVolume(category); }
        }

        public void PlayAudio(AudioSource source)
        {
            AudioClip clip = PickClip();
            if (clip != null)
            {
                source.PlayOneShot(clip, Volume);
            }
        }

        public void PlayRepeatableSound(AudioSource source)
        {
            // Restarts the source, so a sound repeated quickly replaces itself instead of piling up.
            Play(source, false);
        }

        public void PlayAudioLoop(AudioSource source)
        {
            Play(source, true);
            loops[source] = this;
        }

        private void Play(AudioSource source, bool loop)
        {
            AudioClip clip = PickClip();
            if (clip == null)
            {
                return;
            }
            source.clip = clip;
            source.loop = loop;
            source.volume = Volume;
            source.Play();
        }

        private AudioClip PickClip()
        {
            if (clips == null || clips.Length == 0)
            {
                return null;
            }
            return clips[Random.Range(0, clips.Length)];
        }

        public static void RefreshLoopVolumes()
        {
            // A loop that was stopped, destroyed or replaced by a single sound is forgotten.
            List<AudioSource> ended = new List<AudioSource>();
            foreach (var pair in loops)
            {
                if (pair.Key == null || !pair.Key.isPlaying || !pair.Key.loop)
                    ended.Add(pair.Key);
                else
                    pair.Key.volume = pair.Value.Volume;
            }
            foreach (AudioSource source in ended)
                loops.Remove(source);
        }
    }
}
