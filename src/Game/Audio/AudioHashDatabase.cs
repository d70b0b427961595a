/*
 * Computes each sound name's integer hash once, through Audio.StringToHash, so callers pass a
 * ready number when they play a sound instead of hashing the name on every call.
 */
namespace Game.Audio
{
    /// <summary>
    /// Hashes of the sounds that several scripts play; each is the tag of its AudioItem in the
    /// database.
    /// </summary>
    public class AudioHashDatabase
    {
        /// <summary>
        /// Static readonly, so the values are filled in when the class is first used and never
        /// change afterwards; each depends only on its name string and StringToHash.
        /// </summary>
        public static readonly int HashClicked = Audio.StringToHash("Clicked");
        public static readonly int HashRollover = Audio.StringToHash("Rollover");
        public static readonly int HashMoney = Audio.StringToHash("Money");
        public static readonly int HashLevelUp = Audio.StringToHash("LevelUp");
        public static readonly int HashDead = Audio.StringToHash("Dead");
        public static readonly int HashSleep = Audio.StringToHash("Sleep");

        public static readonly int HashEquip = Audio.StringToHash("Equip");
        public static readonly int HashUnequip = Audio.StringToHash("Unequip");

        /// <summary>
        /// The bin and lockpick names come in families, such as a big and an M variant of opening
        /// and of closing a bin, each with its own hash.
        /// </summary>
        public static readonly int HashBinHit = Audio.StringToHash("BinHit");
        public static readonly int HashBinSmell = Audio.StringToHash("BinSmell");
        public static readonly int HashOpenBinBig = Audio.StringToHash("OpenBinBig");
        public static readonly int HashOpenBinM = Audio.StringToHash("OpenBinM");
        public static readonly int HashCloseBinBig = Audio.StringToHash("CloseBinBig");
        public static readonly int HashCloseBinM = Audio.StringToHash("CloseBinM");

        public static readonly int HashLockpickGood = Audio.StringToHash("LockpickGood");
        public static readonly int HashLockpickBad = Audio.StringToHash("LockpickBad");
        public static readonly int HashLockpickRetry = Audio.StringToHash("LockpickRetry");
    }
}
