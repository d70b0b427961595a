/*
 * Stores sound items in a ScriptableObject asset, keyed by the hash of each item's tag. Unity
 * cannot serialize the Dictionary, so OnBeforeSerialize copies it into the parallel keys and
 * values lists. OnAfterDeserialize then rebuilds the Dictionary from those lists.
 */
namespace Game.Audio
{
    using UnityEngine;
    using System.Collections.Generic;
    using System;
    using System.Linq;

    [Serializable, CreateAssetMenu(fileName = "AudioDatabase", menuName = "Audio/Audio Database")]
    public class AudioDatabase : ScriptableObject, ISerializationCallbackReceiver
    {
        public Dictionary<int, AudioItem> sounds = new Dictionary<int, AudioItem>();

        public List<int> keys = new List<int>();
        public List<AudioItem> values = new List<AudioItem>();

        /// <summary>
        /// Re-keys an item after its tag changes. If the new tag's hash is already a key, including
        /// the item's own current key, the item is flagged wrongTag and the dictionary stays as it
        /// is. Otherwise the old key is removed and the item is added under the new hash.
        /// </summary>
        public void ItemDirty(int currentHash, AudioItem item)
        {
            int newHash = Audio.StringToHash(item.tag);
            if (sounds.ContainsKey(newHash))
            {
                item.wrongTag = true;
                Debug.LogError("ArgumentException: An element with the same key already exists in the dictionary!");
            }
            else
            {
                sounds.Remove(currentHash);
                sounds.Add(newHash, item);
                item.wrongTag = false;
            }
        }

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();

            foreach (var item in sounds)
            {
                keys.Add(item.Key);
                values.Add(item.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            sounds = new Dictionary<int, AudioItem>();

            // Only pairs up to the length of the shorter list are restored. A repeated key in the
            // lists would make Add throw.
            for (int i = 0; i != Math.Min(keys.Count, values.Count); i++)
                sounds.Add(keys[i], values[i]);
        }
    }
}
