/*
 * A locker whose slot count depends on size (S 4, M 8, L 10). It fills its slots from a seeded
 * spawn table, exchanges its state with peers as a bit-packed message, and saves to and loads from
 * a BinaryFormatter stream. OnAwake must run first, because it resolves the spawn table and
 * allocates the slots through SetType. Init and Serialize form one message format read and written
 * in the same order, as do Save and Load. GUI updates go through GUIManager and are queued for the
 * main thread.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;
using System.IO;
using static NPCAttributes;

[Serializable]
public class Coffer : BaseLocker
{

    public int cofferDataSetterIndex;
    public bool isLockPick;
    public float height;

    /// <summary>
    /// The interacto-level bit serialization is not supported for coffers and only logs an error.
    /// Locker state travels through Serialize(BitWriter, bool) instead.
    /// </summary>
    public override void Serialize(ref BitWriter bw, bool isMainThread)
    {
        Debug.LogError("Coffer nelze serializovat jako HOInteracto");
    }
    public override void Deserialize(ref BitReader br)
    {
        Debug.LogError("Coffer nelze deserializovat jako HOinteracto");
    }

    /// <summary>
    /// Order matters here: the timeout is taken from configuration, the spawn table is looked up by
    /// spawnTableKey, and the slots are allocated before BaseInit. A coffer never asks for a lock
    /// and is always lock-pickable.
    /// </summary>
    public override void OnAwake()
    {
        GenerateTimeoutRS = GameConfiguration.goldenConfig.generate_BaseLocker_RS;
        timeTimeoutInGameMinutes = GameTime.transform_RStoGM(GenerateTimeoutRS);
        this.mySpawnTable = SpawnItemTableManager.GetSpawnTableCoffer(this.spawnTableKey);
        this.SetType();
        BaseInit();
        this.wantLock = false;
        this.isLockPick = true;
    }
    /// <summary>
    /// Any call discards current contents: it reallocates ItemsPosition, clears locked slots and
    /// marks the coffer ungenerated. SizeType.nan keeps the previous SIZE.
    /// </summary>
    public override void SetType()
    {
        switch (mySizeType)
        {
            case SizeType.S:
                SIZE = 4;
                break;
            case SizeType.M:
                SIZE = 8;
                break;
            case SizeType.L:
                SIZE = 10;
                break;
            default:
                break;
        }
        this.STARTINDEX = 0;
        this.ItemsPosition = new BaseItem[SIZE];
        this.lockedSlots.Clear();
        this.isGenerated = false;
    }
    public override void OnReset()
    {
        this.BaseSetUniqueID();
    }

    public override TypeLocker GetLockerType()
    {
        return TypeLocker.Coffer;
    }
    /// <summary>
    /// Reads exactly what Serialize writes. When the generated flag is false nothing further is
    /// read and existing slots stay as they are.
    /// </summary>
    public override void Init(BitReader br)
    {
        this.isGenerated = br.ReadBool();
        if (this.isGenerated)
        {
            for (int i = 0; i < this.ItemsPosition.Length; i++)
            {
                // A stealable flag follows only non-null items, matching the writer's conditional
                // write.
                this.ItemsPosition[i] = BaseItem.DeserializeItem(ref br);
                if (this.ItemsPosition[i] != null)
                    this.ItemsPosition[i].isStealable = br.ReadBool();
            }
            // The 7-bit count allows 0 to 127 locked slots, and each index uses the same width.
            uint countLockedSlot = br.ReadBits(7);

            lockedSlots.Clear();
            for (int i = 0; i < countLockedSlot; i++)
            {
                lockedSlots.Add(br.ReadBits(7));
            }

            activePlayers.Clear();
            // Three bits allow up to 7 players. Each one is followed by its net ID and the slot
            // index stored on that player's data.
            uint countPlayers = br.ReadBits(3);
            for (int i = 0; i < countPlayers; i++)
            {
                SteamNetId IDPlayer = br.ReadNetId();
                uint myIndex = br.ReadBits(7);

                // IDs that match neither the local player nor a known remote player are read and
                // skipped. Matches are added without a duplicate check or GUI refresh, which is
                // safe only because the list was cleared above.
                if (SteamP2PManager.activeManager.LocalPlayer.netId == IDPlayer)
                {
                    SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex = myIndex;
                    this.AddActivePlayer(SteamP2PManager.activeManager.LocalPlayer, false,false,false);
                }
                else
                {
                    for (int j = 0; j < SteamP2PManager.activeManager.NonLocalPlayers.Count; j++)
                    {
                        if (SteamP2PManager.activeManager.NonLocalPlayers[j].netId == IDPlayer)
                        {
                            SteamP2PManager.activeManager.NonLocalPlayers[j].data.myLockerIndex = myIndex;
                            this.AddActivePlayer(SteamP2PManager.activeManager.NonLocalPlayers[j], false, false, false);
                            break;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Writes nothing beyond the generated flag for an ungenerated coffer. The bit widths of 7 and
    /// 3 must stay in step with Init.
    /// </summary>
    public override void Serialize(BitWriter bw, bool isMain)
    {
        bw.Write(this.isGenerated);//isgenned
        if (this.isGenerated)
        {
            for (int i = 0; i < this.ItemsPosition.Length; i++)
            {
                BaseItem.SerializeItem(this.ItemsPosition[i], ref bw, isMain);
                if (this.ItemsPosition[i] != null)
                    bw.Write(this.ItemsPosition[i].isStealable);
            }
            bw.WriteBits(7, (uint)lockedSlots.Count);
            for (int i = 0; i < lockedSlots.Count; i++)
            {
                bw.WriteBits(7, this.lockedSlots[i]);

            }
            bw.WriteBits(3, (uint)this.activePlayers.Count);
            for (int i = 0; i < activePlayers.Count; i++)
            {
                bw.Write(this.activePlayers[i].netId);
                bw.WriteBits(7, this.activePlayers[i].data.myLockerIndex);
            }

        }
    }


    /// <summary>
    /// The same seed and spawn table produce the same items on every machine running the same
    /// runtime, so peers can regenerate from the seed alone. The spawn table must return at least
    /// SIZE items or the indexing below throws.
    /// </summary>
    public override void GenerateItems(uint rubbinSeed)
    {
        this.lastGeneratedSeed = rubbinSeed;

        this.isGenerated = true;

        // The uint seed is cast to int, so seeds above int.MaxValue wrap to negative values.
        System.Random RandomSeeded = new System.Random((int)rubbinSeed);

        List<BaseItem> items = mySpawnTable.GetItems(SIZE, RandomSeeded);

        for (int i = 0; i < SIZE; i++)
        {
            this.AddItem(items[i], i);
        }
        // Locked slots are replaced with a fresh empty list, since regenerated contents start
        // unlocked.
        this.lockedSlots = new List<uint>();
    }
    public override void CreateGUI(bool isConfirmFromServer)
    {
        GUIManager.CreateGUICoffer(this, isConfirmFromServer);
    }
    /// <summary>
    /// lastLocker is set before closing. A permanent close ends the GUI directly, while
    /// WantCloseGUI only requests the close.
    /// </summary>
    public override void CloseGUI(bool isPermanent)
    {
        GUIManager.Instance.lastLocker = this;
        if (isPermanent)
            GUIManager.GUICoffer.CloseGUI();
        else
            GUIManager.GUICoffer.WantCloseGUI();
    }
    /// <summary>
    /// Always queued, because server confirmations may arrive off the main thread.
    /// </summary>
    public override void GUI_ConfirmFromServer()
    {
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
            {
                GUIManager.GUICoffer.ConfirmFromServer();
            });
        }
    }

    public override void OnChangeActivePlayer_ActualizeGUI()
    {
        if (GUIManager.isGUICofferActive)
        {
            if (NetSyncManagerLocker.myCoffer == this)
            {
                GUIManager.GUICloset.ActualizeSlotsPlayers();
            }
        }
    }
    public override void GUI_Focus()
    {
        KeyManager.SetFocusedGUI(GUIManager.GUICoffer);
    }
    /// <summary>
    /// Refreshes only when this is the locker the local player has open and the coffer GUI is
    /// active. The refresh itself is queued for the main thread.
    /// </summary>
    public override void GUI_ActualizeSlots()
    {
        if (NetSyncManagerLocker.myLocker != null)
        {
            if (this.lockerID == NetSyncManagerLocker.myLocker.lockerID && GUIManager.isGUICofferActive)
            {
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
                    {
                        GUIManager.GUICloset.ActualizeSlots();
                    });
                }
            }
        }
    }

    #region BaseInteracto
    public override TypeInteracto GetTypeInteracto()
    {
        return TypeInteracto.Coffer;
    }
    /// <summary>
    /// The pivot sits half the height above the base, and the icon sits the same half-height again
    /// times 1.1 above the pivot. Example: a base y of 0 and a height of 2 give a pivot of 1 and an
    /// icon at 2.1.
    /// </summary>
    public override void SetMyPositions()
    {
        Vector3 newPivotPosition = new Vector3(this.actualPosition.x, this.actualPosition.y + height/2f, this.actualPosition.z);
        pivotPosition = newPivotPosition;
        this.iconPosition = new Vector3(this.actualPosition.x, this.pivotPosition.y + (this.pivotPosition.y - this.actualPosition.y) * 1.1f, this.actualPosition.z);
    }

    /// <summary>
    /// Always fills exactly one string. The non-interactive branch picks the blocking reason in the
    /// same order IsInteractive tests them.
    /// </summary>
    public override void GetHelpString(ref string[] strings, out int count)
    {
        count = 1;
        if (IsInteractive())
        {
            if (this.GetLockStatus() == Lock.LockStatus.Locked)
                strings[0] = InteractoGlobalManager.strInteractoLockerLocked_CanUnlock;
            else
                strings[0] = InteractoGlobalManager.strInteractoHelpForCoffer;
        }
        else
        {
            if (this.GetLockStatus() == Lock.LockStatus.InProgress)// locked in progress -> not Interactible
                strings[0] = InteractoGlobalManager.strInteractoLockerLocked_InProgress;
            else if (!this.myLock.isLockPick)
                strings[0] = InteractoGlobalManager.strInteractoLockerLocked_Unlockable;
            else
            {
                // When the masteries already suffice, the remaining reason is a lack of pins.
                // Otherwise the required level selects the message.
                int minimalMasteries = this.myLock.GetMinimalMasteries();
                if (minimalMasteries <= Character.GetSkill(Skill.Type.LockPicking).actualMasteris)
                    strings[0] = InteractoGlobalManager.strInteractoLockerLocked_NotEnoughPins;
                else
                {
                    switch (minimalMasteries)
                    {
                        case 0:
                            strings[0] = InteractoGlobalManager.strInteractoLockerLocked_NeedExpert;
                            break;
                        case 1:
                            strings[0] = InteractoGlobalManager.strInteractoLockerLocked_NeedMaster;
                            break;
                        default:
                            strings[0] = "UNKNOWN SHIT";
                            break;
                    }
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// The setter's ID goes through OnReset, which may replace it, and the final ID is written back
    /// so the setter and coffer agree. The pivot equals the position until SetMyPositions runs.
    /// </summary>
    public void InitFromDataSetter(CofferDataSetter _cofferDataSetter)
    {
        CofferDataSetter dataSet = _cofferDataSetter;
        this.cofferDataSetterIndex = dataSet.GetSetterIndex();
        this.actualPosition = dataSet.transform.position;
        this.pivotPosition = new Vector3(actualPosition.x, actualPosition.y, actualPosition.z);
        this.lockerID = dataSet.lockerID;
        this.OnReset();
        dataSet.lockerID = this.lockerID;
    }
    public void ActualizeFromDataSetter(CofferDataSetter _cofferDataSetter)
    {
        CofferDataSetter dataSet = _cofferDataSetter;
        this.cofferDataSetterIndex = dataSet.GetSetterIndex();
        this.actualPosition = dataSet.transform.position;
        this.pivotPosition = new Vector3(actualPosition.x, actualPosition.y, actualPosition.z);
        this.lockerID = dataSet.lockerID;

        this.OnReset();
        dataSet.lockerID = this.lockerID;
    }
    /// <summary>
    /// The leading flag and six trailing false placeholders must match Load's reads. A lock in
    /// progress is saved as Unlocked.
    /// </summary>
    public override void Save(BinaryFormatter bf, FileStream stream)
    {
        bf.Serialize(stream, true);

        bf.Serialize(stream, this.mySizeType);
        bf.Serialize(stream, this.isGenerated);

        if (isGenerated)
        {
            bf.Serialize(stream, this.timeOfGenerating);
            Lock.LockStatus status = this.GetLockStatus();
            bf.Serialize(stream, (status == Lock.LockStatus.InProgress) ? Lock.LockStatus.Unlocked : status);

            bf.Serialize(stream, ItemsPosition.Length);

            for (int i = 0; i < ItemsPosition.Length; i++)
            {
                BaseItem.SaveItem(ItemsPosition[i], bf, stream);
            }

            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
        }
    }
    /// <summary>
    /// SetType runs first, so an ungenerated or flagless save still leaves empty slots.
    /// </summary>
    public override void Load(BinaryFormatter bf, FileStream stream, float version)
    {
        this.SetType();
        bool readAll = (bool)bf.Deserialize(stream);
        if (readAll)
        {
            SizeType loadSize = (SizeType)bf.Deserialize(stream);
            SizeType originalSize = this.mySizeType;
            // A saved size different from the current one is applied temporarily so the loaded
            // slot layout matches.
            if (loadSize != originalSize)
            {
                this.mySizeType = loadSize;
                this.SetType();
            }

            this.isGenerated = (bool)bf.Deserialize(stream);

            if (isGenerated)
            {
                this.timeOfGenerating = (float)bf.Deserialize(stream);
                // The load restores the server-side timeout registration with the saved timestamp.
                NetSyncManagerLocker.Instance.generatedLockersOnServer.Add(this);

                Lock.LockStatus status = (Lock.LockStatus)bf.Deserialize(stream);
                if (this.myLock != null)
                {
                    this.myLock.actualStatus = (status == Lock.LockStatus.InProgress) ? Lock.LockStatus.Unlocked : status;
                }

                int size = (int)bf.Deserialize(stream);
                ItemsPosition = new BaseItem[size];

                for (int i = 0; i < size; i++)
                {
                    ItemsPosition[i] = BaseItem.LoadItem(bf, stream, version);
                }

                // Consumes the six placeholders Save writes.
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
            }
            // Whatever status was read, a present lock ends up Unlocked after loading.
            if (this.myLock != null)
            {
                this.myLock.actualStatus = Lock.LockStatus.Unlocked;
            }
            // Restoring the original size calls SetType, which reallocates the slots and clears
            // isGenerated. A size mismatch therefore leaves the coffer empty and ungenerated.
            if (loadSize != originalSize)
            {
                this.mySizeType = originalSize;
                this.SetType();
            }else if (isGenerated)
            {
                NetSyncManagerLocker.Instance.generatedLockersOnServer.Add(this);
            }
        }
    }

    /// <summary>
    /// Coffers are never hideout objects, so the hideout build and remove hooks do nothing.
    /// </summary>
    public override bool isFromHO()
    {
        return false;
    }
    public override void HO_OnBuild(Hideout _hideout)
    {
    }
    public override void HO_OnRemove()
    {
    }
}
