namespace Game.Audio
{
    using UnityEngine;
    using System.Collections.Generic;

    /// <summary>
    /// Plays the sounds that belong to no place in the world (UI, the ambient of an inside, the
    /// stun) through Audio.manager, and keeps the volumes from the options (0 to 100) by category.
    /// </summary>
    public class AudioEffects : MonoBehaviour
    {
        public static AudioEffects instance;

        [SerializeField] private AudioSource uiSource;
        [SerializeField] private AudioSource ambientSource;
        [SerializeField] private AudioSource stunSource;
        // Share of the world sounds (footsteps, environment, voices) still heard while stunned.
        [SerializeField, Range(0f, 1f)] private float stunnedWorldVolume = 0.2f;

        private static readonly int HashStunned = Audio.StringToHash("Stunned");

        private float sfxVolume = 1f;
        private float musicVolume = 1f;
        private bool stunned;
        private readonly HashSet<int> reportedMissing = new HashSet<int>();

        private void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(this);
                return;
            }
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Full volume while there is no AudioEffects.
        /// </summary>
        public static float GetCategoryVolume(AudioCategory category)
        {
            return instance != null ? instance.GetVolume(category) : 1f;
        }

        public float GetVolume(AudioCategory category)
        {
            switch (category)
            {
                case AudioCategory.Music:
                    return musicVolume;
                case AudioCategory.Footsteps:
                case AudioCategory.Environment:
                case AudioCategory.Voice:
                    return stunned ? sfxVolume * stunnedWorldVolume : sfxVolume;
                default:
                    return sfxVolume;
            }
        }

        public void SetSfxVolume(int volume)
        {
            sfxVolume = Mathf.Clamp(volume, 0, 100) / 100f;
            AudioItem.RefreshLoopVolumes();
        }

        public void SetMusicVolume(int volume)
        {
            musicVolume = Mathf.Clamp(volume, 0, 100) / 100f;
            AudioItem.RefreshLoopVolumes();
        }

        public void PlayUISound(int hash)
        {
            if (IsKnown(hash))
            {
                Audio.manager.PlaySound(hash, uiSource);
            }
        }

        /// <summary>
        /// Replaces the ambient that plays, if any.
        /// </summary>
        public void PlayInsideAmbient(int hash)
        {
            if (IsKnown(hash))
            {
                Audio.manager.PlaySoundLoop(hash, ambientSource);
            }
        }

        public void StopInsideAmbient()
        {
            ambientSource.Stop();
        }

        /// <summary>
        /// While stunned the world sounds are muffled and the stun sound loops.
        /// </summary>
        public void PlayerStunned(bool isStunned)
        {
            stunned = isStunned;
            if (isStunned)
            {
                if (IsKnown(HashStunned))
                {
                    Audio.manager.PlaySoundLoop(HashStunned, stunSource);
                }
            }
            else
            {
                stunSource.Stop();
            }
            AudioItem.RefreshLoopVolumes();
        }

        private bool IsKnown(int hash)
        {
            // A sound missing from the database is skipped (and reported once) instead of throwing.
            if (Audio.manager != null && Audio.manager.HasSound(hash))
            {
                return true;
            }
            if (reportedMissing.Add(hash))
            {
                Debug.LogWarning("AudioEffects: no sound with hash " + hash + " in the audio database");
            }
            return false;
        }
    }
}
