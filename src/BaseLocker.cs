/*
 * Defines the shared behaviour of lootable lockers: a slot array of items, a list of locked slot
 * indices, the players using the locker or standing near it, an optional lock, and "forced" items
 * whose removal is propagated to every locker. Subclasses supply size, generation, network and
 * save formats and the GUI through the abstract members. Slot and player changes end in a GUI
 * refresh, which runs directly on the main thread or is queued on SteamP2PManager's
 * SyncOperationsQueue from other threads. On the server a generated locker is registered with a
 * timestamp, and TryRestart later resets it once nobody is using it or standing near it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using TMPro;
using System.IO;
using static NPCAttributes;

[Serializable]
public abstract class BaseLocker : BaseInteracto
{
    public BaseSpawnItemTable mySpawnTable;

    /// <summary>
    /// Chooses the slot count that a subclass's SetType assigns to SIZE, so changing it only takes
    /// effect after SetType runs again.
    /// </summary>
    public SizeType mySizeType = SizeType.M;
    public bool wantLock = false;
    /// <summary>
    /// A null lock makes GetLockStatus report Unlocked and stops InInteractiveArea and
    /// OutOfInteractiveArea from registering area presence.
    /// </summary>
    public Lock myLock; // n1 -> there can be more lockers with same lock
    /// <summary>
    /// Coffer.OnAwake overwrites this from configuration and converts it into
    /// timeTimeoutInGameMinutes.
    /// </summary>
    public float GenerateTimeoutRS=20; //RS

    public uint lastGeneratedSeed;

    /// <summary>
    /// Indices into ItemsPosition. LockSlot adds an index at most once, so the list holds no
    /// duplicates.
    /// </summary>
    [UnityEngine.HideInInspector]
    public List<uint> lockedSlots = new List<uint>();

    /// <summary>
    /// Items placed by other systems. DeleteForceItem matches them across all lockers by
    /// archetypeSource, reactionNodeID and forceIDInMM.
    /// </summary>
    public List<ForceItem> forcedItems = new List<ForceItem>();
    

    public const string COLORHELP_LACKOFPINS = "#ff6868";
    /// <summary>
    /// Seven bits hold indices 0 to 127, the width Coffer uses on the wire for slot indices and
    /// counts.
    /// </summary>
    public const int BITCOUNT_FORINDEX = 7;

    /// <summary>
    /// Players with the locker open. inAreaPlayers only tracks presence nearby. A non-empty list in
    /// either one makes TryRestart postpone the reset.
    /// </summary>
    public List<SteamNetworkPlayer> activePlayers;
    public List<SteamNetworkPlayer> inAreaPlayers;

    [HideInInspector]
    public int actualPlayers;
    public uint lockerID;
    public bool isGenerated;
    /// <summary>
    /// One entry per slot, with null for an empty slot. Its length must match between sender and
    /// receiver, because Coffer's network reader walks it slot by slot.
    /// </summary>
    public BaseItem[] ItemsPosition;

    [HideInInspector]
    public uint COLUMNS;
    [HideInInspector]
    public uint ROWS;
    [HideInInspector]
    public uint SIZE;
    [HideInInspector]
    public uint STARTINDEX;

    #region enums

    public enum TypeLocker
    {
        Rubbin,
        Coffer,
        Inside

    }
    public enum SizeType
    {
        S,
        M,
        L,
        nan
    }
    #endregion 
    /// <summary>
    /// A forced item is visible only inside its fromTo window. It expires resetTime after
    /// addedMinute, and a resetTime of zero means it never expires.
    /// </summary>
    [Serializable]
    public class ForceItem
    {
        public uint itemID;
        public bool stealable;
        public float resetTime;
        public Vector2 fromTo;
        public float addedMinute;
        public string textKey;
        public string reactionNodeID;
        public int forceIDInMM;
        public Archetype archetypeSource;

        /// <summary>
        /// addedMinute is left at 0 here. AddForceItem or LoadForceitems sets it afterwards.
        /// </summary>
        public ForceItem(uint _ItemID, string _textKey, bool _isStealable, float _resetTime, float from, float to, string _reactionnodeID, int _forceIDInMM, Archetype _archSource=Archetype.Nothing)
        {
            this.textKey = _textKey;
            this.itemID = _ItemID;
            this.stealable = _isStealable;
            this.resetTime = _resetTime;
            this.fromTo = new Vector2(from, to);
            this.archetypeSource = _archSource;
            this.reactionNodeID = _reactionnodeID;
            this.forceIDInMM = _forceIDInMM;
        }

        /// <summary>
        /// needDelete reports expiry on its own and does not affect the returned visibility.
        /// Example: with addedMinute 100 and resetTime 30, a current time of 131 gives 130 &lt;
        /// 131, so needDelete is true. The return value comes from GameTime.IsOpened on the fromTo
        /// window.
        /// </summary>
        public bool IsShowable(out bool needDelete)
        {
            if (resetTime == 0)
                needDelete = false;
            else if (addedMinute + resetTime < GameTime.getTime())
                needDelete = true;
            else
                needDelete = false;

            return GameTime.IsOpened(ref fromTo);
        }

    }
    /// <summary>
    /// The layout is a leading true flag, the item count, then per item ten fields followed by
    /// three false placeholders, then three trailing falses. LoadForceitems reads in exactly this
    /// order, so any change here must be mirrored there.
    /// </summary>
    public void SaveForceItems(BinaryFormatter bf, FileStream stream)
    {
        bf.Serialize(stream, true);

        bf.Serialize(stream, this.forcedItems.Count);
        for (int i = 0; i < forcedItems.Count; i++)
        {
            ForceItem force = forcedItems[i];
            bf.Serialize(stream, force.addedMinute);
            bf.Serialize(stream, force.fromTo.x);
            bf.Serialize(stream, force.fromTo.y);
            bf.Serialize(stream, force.itemID);
            bf.Serialize(stream, force.resetTime);
            bf.Serialize(stream, force.stealable);
            bf.Serialize(stream, force.textKey);
            bf.Serialize(stream, force.reactionNodeID);
            bf.Serialize(stream, force.forceIDInMM);
            bf.Serialize(stream, force.archetypeSource);

            // These three placeholders fill the per-item slots that the loader reads as
            // isDeleteRead, isShowableRead and isPlayerForceItem.
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
        }
        bf.Serialize(stream, false); //stealable -> delete
        bf.Serialize(stream, false); // isShowable -> delete
        bf.Serialize(stream, false); // isPlayerForceItem
    }

    /// <summary>
    /// Files older than version 0.22 carry no forced-item block, so nothing is read from them and
    /// the list is only cleared.
    /// </summary>
    public void LoadForceitems(BinaryFormatter bf, FileStream stream, float version )
    {
        if (version >= 0.22f)
        {
            // SaveForceItems always writes true here. A false flag still leaves the three trailing
            // booleans in the stream, so they are read in both branches.
            bool realyLoad = (bool)bf.Deserialize(stream);

            if (realyLoad)
            {
                this.forcedItems.Clear();
                int count = (int)bf.Deserialize(stream);

                for (int i = 0; i < count; i++)
                {
                    float addedMinute = (float)bf.Deserialize(stream);
                    float from = (float)bf.Deserialize(stream);
                    float to = (float)bf.Deserialize(stream);
                    uint itemID = (uint)bf.Deserialize(stream);
                    float resetTime = (float)bf.Deserialize(stream);
                    bool stealable = (bool)bf.Deserialize(stream);
                    string textkey = (string)bf.Deserialize(stream);
                    string reactionNodeID = (string)bf.Deserialize(stream);
                    int forceIDInMM = (int)bf.Deserialize(stream);
                    Archetype archSource = (Archetype)bf.Deserialize(stream);
                    bool isDeleteRead = (bool)bf.Deserialize(stream);
                    bool isShowableRead = (bool)bf.Deserialize(stream);
                    bool isPlayerForceItem = (bool)bf.Deserialize(stream);

                    ForceItem forceNew = new ForceItem(itemID,textkey, stealable, resetTime,from,to,reactionNodeID,forceIDInMM,archSource);
                    forceNew.addedMinute = addedMinute;

                    this.forcedItems.Add(forceNew);
                }
            }
            else
            {
                this.forcedItems.Clear();
            }
            // These trailing values are consumed only to keep the stream aligned for the next
            // reader.
            bool isDelete = (bool)bf.Deserialize(stream);
            bool isShowable = (bool)bf.Deserialize(stream);

            bool isPlayerForceitem = (bool)bf.Deserialize(stream);
        }
        else
        {
            this.forcedItems.Clear();

        }
    }

    /// <summary>
    /// The time is stamped on the same instance that was just added, so the list entry carries it.
    /// </summary>
    public void AddForceItem(ForceItem item)
    {
        forcedItems.Add(item);
        item.addedMinute = GameTime.getTime();
    }

    /// <summary>
    /// Removes every forced item, in every locker registered in allLockers, that shares the source
    /// item's archetype, reaction node and forceIDInMM, including the source itself. An
    /// out-of-range forceID throws from the list indexer.
    /// </summary>
    public static void DeleteForceItem(BaseLocker locker, int forceID)
    {
        ForceItem forceSource = locker.forcedItems[forceID];

        foreach(KeyValuePair<uint,BaseLocker> pair in NetSyncManagerLocker.Instance.allLockers)
        {
            for (int i = 0; i < pair.Value.forcedItems.Count; i++)
            {
                ForceItem force = pair.Value.forcedItems[i];
                if (force.archetypeSource == forceSource.archetypeSource)
                {
                    bool sameNode = (force.reactionNodeID == forceSource.reactionNodeID);
                    bool sameForceIDMM = (force.forceIDInMM == forceSource.forceIDInMM);
                    if (sameNode && sameForceIDMM)
                    {
                        pair.Value.forcedItems.RemoveAt(i);
                        // Stepping back after RemoveAt keeps the item that slid into position i
                        // from being skipped.
                        i--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Both branches store the argument, so passing null simply empties the slot. An index outside
    /// ItemsPosition throws.
    /// </summary>
    public void AddItem(BaseItem item, int index)
    {
        if (item == null){
            ItemsPosition[index] = null;
        }else
        {
            ItemsPosition[index] = item;
        }
    }


    public abstract void OnAwake();
    public abstract TypeLocker GetLockerType();
    public abstract void Init(BitReader br);
    public abstract void Serialize(BitWriter bw, bool isMain);
    public abstract void GenerateItems(uint rubbinSeed);
    public abstract void CreateGUI(bool isConfirmFromServer);
    public abstract void CloseGUI(bool isPermanent);
    public abstract void GUI_ConfirmFromServer();
    public abstract void GUI_Focus();
    public abstract void SetType();
    public abstract void OnChangeActivePlayer_ActualizeGUI();
    public abstract void GUI_ActualizeSlots();
    public abstract void Load(BinaryFormatter bf, FileStream stream,float version);
    public abstract void Save(BinaryFormatter bf, FileStream stream);


    /// <summary>
    /// Server side. The timestamp is the starting point for the regeneration timeout, and the list
    /// registration is what lets the server find the locker later.
    /// </summary>
    public void StartServerTimeout()
    {
        timeOfGenerating = GameTime.getTime();
        NetSyncManagerLocker.Instance.generatedLockersOnServer.Add(this);
    }

    [HideInInspector]
    public float timeOfGenerating;
    [HideInInspector]
    public float timeTimeoutInGameMinutes;
    public object threadLock = new object();
    /// <summary>
    /// Returns false and postpones the reset while anyone has the locker open or is nearby.
    /// Otherwise it marks the locker ungenerated and re-locks its lock through the server, then
    /// returns true.
    /// </summary>
    public bool TryRestart()
    {
        if (activePlayers.Count != 0 || inAreaPlayers.Count != 0)
        {
            // Pushes the generation timestamp forward by 20 time units, so the next timeout check
            // comes later instead of immediately.
            timeOfGenerating += 20f;
            return false;
        }else
        {
            // isGenerated and the lock action are changed together under threadLock, so other code
            // taking the same lock sees them consistently.
            lock (threadLock)
            {
                isGenerated = false;
                if (myLock != null)
                {
                    // A lock that is mid-operation is left alone and not re-locked.
                    if (myLock.actualStatus != Lock.LockStatus.InProgress)
                        NetSyncManagerLock.Instance.Action_ServerLock(myLock);
                }
            }
        }
        return true;
    }


    /// <summary>
    /// Delegates to the lock when there is one. Lockers without a lock always count as Unlocked.
    /// </summary>
    public Lock.LockStatus GetLockStatus()
    {
        if (myLock == null)
            return Lock.LockStatus.Unlocked;
        else
            return myLock.isLocked();
    }

    /// <summary>
    /// Keeps lockerID when it is nonzero and no other locker uses it. Otherwise it takes the
    /// smallest free ID from 1 to 19999. Example: with IDs {1, 2, 4} in use and this locker
    /// duplicating 2, it becomes 3. If every candidate is taken, the ID stays unchanged.
    /// </summary>
    public uint BaseSetUniqueID()
    {
        BaseLocker[] total = Props_Manager.GetAllBaseLockers();

        bool needRegenerate = false;
        for (int i = 0; i < total.Length; i++)
        {
            if (total[i].lockerID == this.lockerID && total[i] != this)
            {
                needRegenerate = true;
                break;
            }
        }
        // Zero is treated as "no ID yet" and always triggers a new pick.
        if(lockerID==0)
            needRegenerate = true;


        if (needRegenerate)
        {
            for (uint i = 1; i < 20000; i++)
            {
                bool same = false;
                foreach (BaseLocker lockerTest in total)
                {
                    if (lockerTest.lockerID == i)
                    {
                        same = true;
                        break;
                    }
                }
                if (!same)
                {
                    this.lockerID = i;
                    break;
                }
            }
        }
        // Runs whether or not the ID changed, then returns the final ID.
        this.BaseOnReset();
        return this.lockerID;
    }


    // spawntable

    public string spawnTableKey;

    /// <summary>
    /// With checkDuplicity false a player can be added twice; Coffer.Init relies on clearing the
    /// list first. The GUI refresh happens only when actualizeGUI is set.
    /// </summary>
    public void AddActivePlayer(SteamNetworkPlayer newPlayer, bool mainThread, bool checkDuplicity, bool actualizeGUI)
    {
        if (checkDuplicity && activePlayers.Contains(newPlayer))
            return;
        

        activePlayers.Add(newPlayer);
        if (actualizeGUI)
        {
            if (mainThread)
                OnChangeActivePlayer_ActualizeGUI();
            else
            {

                // Off the main thread the refresh is queued, and the queue object itself is locked
                // while enqueuing.
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
                    {
                        OnChangeActivePlayer_ActualizeGUI();
                    });
                }
            }
        }
    }


    /// <summary>
    /// Players are matched by comparing their net ID values. The GUI is refreshed after every call,
    /// even when nothing was removed.
    /// </summary>
    public void DeleteActivePlayer(SteamNetId netID, bool mainThread)
    {
        for (int i = 0; i < activePlayers.Count; i++)
        {
            if (activePlayers[i].netId.Value.CompareTo(netID.Value)==0)
            {
                activePlayers.RemoveAt(i);
            }
        }
        if (mainThread)
            OnChangeActivePlayer_ActualizeGUI();
        else
        {
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
                {
                    OnChangeActivePlayer_ActualizeGUI();
                });
            }
        }
    }


    public void AddPlayerInArea(SteamNetworkPlayer newPlayer)
    {
        inAreaPlayers.Add(newPlayer);
    }
    public void DeletePlayerInArea(SteamNetId netID)
    {
        for (int i = 0; i < inAreaPlayers.Count; i++)
        {
            if (inAreaPlayers[i].netId == netID)
            {
                inAreaPlayers.RemoveAt(i);
            }
        }
    }




    /// <summary>
    /// Clears the slot and refreshes the GUI exactly once. A locked slot is refreshed through
    /// UnlockSlot, and any other slot directly.
    /// </summary>
    public void DeleteItem(uint index)
    {
        this.ItemsPosition[index] = null;
        if (this.lockedSlots.Contains(index))
        {
            // Contains was just checked, so the validated flag skips a second lookup.
            UnlockSlot(index, true);
        }
        else
        {
            GUI_ActualizeSlots();
        }
    }

    public void LockSlot(uint index)
    {
        if (lockedSlots.Contains(index))
            return;
        else
        {
            lockedSlots.Add(index);
            this.GUI_ActualizeSlots();
        }
    }
    /// <summary>
    /// Without validation it returns false for an index that isn't locked. With validation it
    /// always refreshes and returns true, even if Remove found nothing.
    /// </summary>
    public bool UnlockSlot(uint index, bool indexValidated = false)
    {
        if (!indexValidated)
        {
            if (!lockedSlots.Contains(index))
                return false;
        }
        lockedSlots.Remove(index);
        this.GUI_ActualizeSlots();
        return true;
    }



    #region BaseInteracto
    /// <summary>
    /// Only lockers with a lock report area presence to NetSyncManagerLocker.
    /// </summary>
    public override void InInteractiveArea()
    {
        if (myLock != null)   // n3 -> lock:openable,openvalidate etc
        {
            this.inArea = true;
            NetSyncManagerLocker.Instance.Action_AddInAreaPlayer(this);
        }
    }
    public override void OutOfInteractiveArea()
    {
        if (myLock != null)
        {
            this.inArea = false;
            NetSyncManagerLocker.Instance.Action_DeleteInAreaPlayer(this);
        }
    }
    public override void OnButtonDown()
    {
        if (IsInteractive())
        {
            if (KeyManager.GetButtonDown("Interact"))
            {
                GUIManager.WantInteractWithLocker(this);
            }
        }
    }
    /// <summary>
    /// Any open GUI blocks interaction. When wantLock is set, a locked locker also requires either
    /// a pickable lock or the player's key, at least one pin, and enough lock-picking masteries.
    /// The pin and mastery checks apply even when the player holds the key. A lock in progress
    /// always blocks.
    /// </summary>
    public override bool IsInteractive()
    {
        if (!GUIManager.isGUIActive)
        {
            if (this.wantLock)
            {
                if (GetLockStatus() == Lock.LockStatus.InProgress)// locked in progress -> not Interactible
                    return false;
                else if (GetLockStatus() == Lock.LockStatus.Locked)// not unlocked
                {
                    int keyCharIndex;
                    if (!myLock.isLockPick && !Character.HasLockKey(this.lockerID, out keyCharIndex))// cant unlock and not have key
                        return false;
                    else if (Character.GetCountPins() == 0)// not have pins -> cant unlock
                    {
                        return false;
                    }
                    else if (myLock.GetMinimalMasteries() > Character.GetSkill(Skill.Type.LockPicking).actualMasteris) // no have enough masteries -> cant unlock
                    {
                        return false;
                    }
                }

            }
            return true;

        }
        else
            return false;
    }
    public override BaseInteracto.CategoryInteracto GetCategorynteracto()
    {
        return CategoryInteracto.Locker;
    }
    /// <summary>
    /// Example: "Coffer - 12 - Coffer" for coffer 12, joining the interacto type, the ID and the
    /// locker type.
    /// </summary>
    public override string GetUniqueNameForCanvas()
    {
        return  GetTypeInteracto() + " - " + this.lockerID+ " - " + GetLockerType();
    }
    #endregion
}
