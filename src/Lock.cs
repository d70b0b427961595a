/*
 * Models the lock on a locker: its status, a binary combination sized by lock type and the hours
 * during which it stands open. OnReset must run first to size the combination array before
 * GenerateCombination fills it from a seed. isLocked reports Unlocked during opening hours
 * whatever the stored status is.
 */
using System;
using UnityEngine;

public class Lock
{
    public BaseLocker myLocker;
    [HideInInspector]
    public bool isGenerated;
    public bool isLockPick;
    public LockType myLockType;
    public enum LockStatus
    {
        /// <summary>
        /// Numeric values equal the ACTUALSTATUS_ constants below.
        /// </summary>
        Locked = 1,
        Unlocked = 2,
        InProgress = 3,
    }
    public LockStatus actualStatus = LockStatus.Locked;
    public bool isAvailable = true;
    [HideInInspector]
    public uint SIZE;
    [HideInInspector]
    public int[] combination;
    [HideInInspector]
    public uint seed;
    [Tooltip("kdyz x = y je dostupny vzdy")]
    public Vector2 unlockHours;

    public const uint ACTUALSTATUS_LOCKED = 1;
    public const uint ACTUALSTATUS_UNLOCKED = 2;
    public const uint ACTUALSTATUS_INPROGRESS = 3;
    public enum LockType
    {
        S = 0,
        M = 1,
        L = 2,
        nan = 3,
    }
    public const int RIGHT = 0;
    public const int LEFT = 1;

    public Lock(BaseLocker locker)
    {
        myLocker = locker;
    }

    /// <summary>
    /// Maps lock type to the lock-picking mastery it demands: S -1, M 0, L 1; any other type gives
    /// 0.
    /// </summary>
    public int GetMinimalMasteries()
    {
        switch (myLockType)
        {
            case LockType.S: return -1;
            case LockType.M: return 0;
            case LockType.L: return 1;
            default: return 0;
        }
    }

    public LockStatus isLocked()
    {
        // During opening hours the lock reads as Unlocked without changing actualStatus; the flag
        // tells GameTime whether the owner is an Inside.
        if (GameTime.IsOpened(ref unlockHours, myLocker.GetLockerType() == BaseLocker.TypeLocker.Inside))
        {
            return LockStatus.Unlocked;
        }
        return actualStatus;
    }

    public void GenerateCombination(uint _seed)
    {
        seed = _seed;
        isGenerated = true;
        var tempRandom = new System.Random((int)seed);
        // Next(0, 2) excludes 2, so every entry is 0 or 1, the same values as RIGHT and LEFT.
        for (int i = 0; i < combination.Length; i++)
        {
            combination[i] = tempRandom.Next(0, 2);
        }
    }
    public void RegenerateLock()
    {
        // Leaves the combination array as it is; only the generated flag and status are reset.
        isGenerated = false;
        actualStatus = LockStatus.Locked;
    }


    public void OnReset()
    {
        switch (myLockType)
        {
            case LockType.S:
                SIZE = 3;
                break;
            case LockType.M:
                SIZE = 5;
                break;
            default:
                // L and nan both get 9 positions.
                SIZE = 9;
                break;
        }

        // The array is kept when its length already matches, otherwise it is reallocated with
        // zeros.
        if (combination == null || combination.Length != SIZE)
        {
            combination = new int[SIZE];
        }

        isGenerated = false;
        actualStatus = LockStatus.Locked;
    }
}
