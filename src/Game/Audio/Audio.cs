/*
 * Keeps one persistent Audio manager that plays sounds from an AudioDatabase, looked up by integer
 * hash, on AudioSources the caller supplies. The first instance to wake becomes the static manager
 * and survives scene loads. Any later instance destroys its own GameObject.
 */
namespace Game.Audio
{
    using UnityEngine;

    public class Audio : MonoBehaviour
    {
        [SerializeField] private AudioDatabase database;

        public static Audio manager;

        private void Awake()
        {
            if (manager != null)
            {
                Destroy(gameObject);
            }
            else
            {
                manager = this;
                DontDestroyOnLoad(gameObject);
            }
        }

        /// <summary>
        /// Indexes the dictionary directly, so an unknown hash throws KeyNotFoundException.
        /// HasSound lets callers check first.
        /// </summary>
        public void PlaySound(int hash, AudioSource source)
        {
            database.sounds[hash].PlayAudio(source);
        }

        public bool HasSound(int hash)
        {
            return database.sounds.ContainsKey(hash);
        }

        /// <summary>
        /// PlayRepeatableSound and StopSound skip a null source; PlaySound and PlaySoundLoop do not
        /// check for one.
        /// </summary>
        public void PlayRepeatableSound(int hash, AudioSource source)
        {
            if (source != null)
            {
                database.sounds[hash].PlayRepeatableSound(source);
            }
        }

        public void PlaySoundLoop(int hash, AudioSource source)
        {
            database.sounds[hash].PlayAudioLoop(source);
        }

        public void StopSound(AudioSource source)
        {
            if (source != null)
            {
                source.Stop();
            }
        }

        /// <summary>
        /// The database builds its keys with this method from each item's tag, so lookups must hash
        /// names the same way.
        /// </summary>
        public static int StringToHash(string name)
        {
            return name.GetHashCode();
        }
    }
}
