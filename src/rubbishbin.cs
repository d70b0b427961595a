/*
 * Rubbish bins are lockers laid out as a square grid of cells. Hidden shrapnel cells and garbage
 * cells are mixed among the items, and cells are uncovered one by one. SetType derives the grid
 * size from mySizeType and replaces every per-cell collection, so OnAwake, Load, Init and
 * GenerateItems all call it before filling data. GenerateItems builds the items, shrapnel
 * positions, garbage cells and hideMap from a seed. ShowItem and ShowWarning then reveal cells and
 * record known shrapnel. Save/Load persist the state with BinaryFormatter, and Serialize/Init
 * carry it over the network bit by bit; each pair must read and write fields in the same order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using UnityEngine;
using Steamworks;

[Serializable]
public class RubbishBin : BaseLocker, IInteractoFromSetter
{
    public int setterIndex;
    /// <summary>
    /// Number of shrapnel cells: 2, 6 or 10 for sizes S, M and L.
    /// </summary>
    [HideInInspector] public uint COUNTSHRAPNELS;
    /// <summary>
    /// Cell indices counted as garbage. They start as a copy of shrapnels, and GenerateGarbages
    /// adds random extras.
    /// </summary>
    [HideInInspector] public List<uint> garbages = new List<uint>();
    /// <summary>
    /// Count of extra garbage cells, clamped so that shrapnel plus garbage never exceeds SIZE.
    /// </summary>
    [HideInInspector] public int COUNTGARBAGES;
    [HideInInspector] public int MAXMYKNOWNSHRAPNELS;
    /// <summary>
    /// Counts warnings raised by the local player. GenerateGarbages resets it.
    /// </summary>
    [HideInInspector] public int myCountKnownShrapnels;
    [HideInInspector] public bool isHideable;
    /// <summary>
    /// Distinct cell indices; STARTINDEX is never among them.
    /// </summary>
    [HideInInspector] public List<uint> shrapnels;
    /// <summary>
    /// One flag per cell; true means the cell is still hidden.
    /// </summary>
    [HideInInspector] public bool[] hideMap;
    /// <summary>
    /// Revealed shrapnel indices, kept without duplicates.
    /// </summary>
    [HideInInspector] public List<uint> knownShrapnels;
    public float height;

    /// <summary>
    /// The hideout overloads only log an error; network sync goes through Serialize(BitWriter,
    /// bool).
    /// </summary>
    public override void Serialize(ref BitWriter bw, bool isMainThread)
    {
        Debug.LogError("rubbishbin nelze serializovat jako HOInteracto");
    }
    public override void Deserialize(ref BitReader br)
    {
        Debug.LogError("rubbishbin nelze deserializovat jako HOinteracto");
    }
    /// <summary>
    /// The timeout is converted to game minutes before SetType and BaseInit. A wanted lock is
    /// registered and made lock-pickable.
    /// </summary>
    public override void OnAwake()
    {
        GenerateTimeoutRS = GameConfiguration.goldenConfig.generate_BaseLocker_RS;
        timeTimeoutInGameMinutes = GameTime.transform_RStoGM(GenerateTimeoutRS);
        SetType();
        BaseInit();
        if (wantLock)
        {
            NetSyncManagerLocker.AddLock(this);
            myLock.isLockPick = true;
        }
    }
    /// <summary>
    /// SIZE is always COLUMNS squared, and STARTINDEX is the centre cell. S gives 3×3 = 9 cells
    /// with centre 4, M gives 25 cells with centre 12, and L gives 49 cells with centre 24. A fresh
    /// item array, shrapnel list, hideMap and known list replace the old ones, and isGenerated is
    /// cleared.
    /// </summary>
    public override void SetType()
    {
        if (mySizeType == SizeType.S)
        {
            isHideable = false;
        }
        else
        {
            isHideable = true;
        }
        switch (mySizeType)
        {
            case SizeType.S:
                {
                    COLUMNS = 3;
                    COUNTSHRAPNELS = 2;
                }
                break;
            case SizeType.M:
                {
                    COLUMNS = 5;
                    COUNTSHRAPNELS = 6;
                    SIZE = 8;
                }
                break;
            case SizeType.L:
                {
                    SIZE = 10;
                    COLUMNS = 7;
                    COUNTSHRAPNELS = 10;
                }
                break;
            default:
                break;
        }
        ROWS = COLUMNS;
        SIZE = COLUMNS * ROWS;
        STARTINDEX = SIZE / 2;
        ItemsPosition = new BaseItem[SIZE];

        shrapnels = new List<uint>();
        hideMap = new bool[SIZE];
        knownShrapnels = new List<uint>();
        isGenerated = false;
    }
    /// <summary>
    /// When the leading flag is false, nothing else is read. If the saved size differs from the
    /// configured one, the grid is switched to the saved size so every per-cell loop reads the
    /// right count.
    /// </summary>
    public override void Load(BinaryFormatter bf, FileStream stream, float version)
    {
        SetType();

        bool isOn = (bool)bf.Deserialize(stream);
        if (isOn)
        {
            SizeType newSize = (SizeType)bf.Deserialize(stream);
            SizeType oldSize = mySizeType;
            if (newSize != oldSize)
            {
                mySizeType = newSize;
                SetType();
            }
            COUNTGARBAGES = SkillActions.GetCountGarbages(SIZE, COUNTSHRAPNELS);
            MAXMYKNOWNSHRAPNELS = Character.GetSkill(Skill.Type.Bufeting).actualLvl;
            timeOfGenerating = (float)bf.Deserialize(stream);
            // Content expires once the timeout passes. Example: generated at 100 with a 60-minute
            // timeout, it is stale after 160.
            if (timeOfGenerating + timeTimeoutInGameMinutes < GameTime.getTime())
            {
                isGenerated = false;
            }
            else
            {
                isGenerated = true;
            }
            uint newSeed = (uint)bf.Deserialize(stream);
            for (int i = 0; i < SIZE; i++)
            {
                ItemsPosition[i] = BaseItem.LoadItem(bf, stream, version, true);

            }
            int shrapnelsCount = (int)bf.Deserialize(stream);
            shrapnels.Clear();
            for (int i = 0; i < shrapnelsCount; i++)
            {
                shrapnels.Add((uint)bf.Deserialize(stream));
            }
            int knownShrapnelsCount = (int)bf.Deserialize(stream);
            knownShrapnels.Clear();
            for (int i = 0; i < knownShrapnelsCount; i++)
            {
                knownShrapnels.Add((uint)bf.Deserialize(stream));
            }
            for (int i = 0; i < SIZE; i++)
            {
                hideMap[i] = (bool)bf.Deserialize(stream);
            }

            activePlayers.Clear();
            // These pairs are read only to move the stream past them; they are not applied.
            int sizePlayers = (int)bf.Deserialize(stream);
            for (int i = 0; i < sizePlayers; i++)
            {
                uint nID = (uint)bf.Deserialize(stream);
                uint myLID = (uint)bf.Deserialize(stream);
            }

            lastGeneratedSeed = newSeed;
            // The bounds test guards against indices that fall outside the grid.
            for (int i = 0; i < knownShrapnels.Count; i++)
            {
                if (knownShrapnels[i] < hideMap.Length && hideMap[knownShrapnels[i]])
                {
                    ShowWarning(knownShrapnels[i], false);
                }
            }
            bool hasGarbages = (bool)bf.Deserialize(stream);
            if (hasGarbages)
            {
                garbages = new List<uint>();
                int countGarbages = (int)bf.Deserialize(stream);
                for (int i = 0; i < countGarbages; i++)
                {
                    garbages.Add((uint)bf.Deserialize(stream));
                }
            }
            if (myLock != null)
            {
                myLock.actualStatus = Lock.LockStatus.Unlocked;
            }

            // These match the three trailing flags written by Save.
            bool b1 = (bool)bf.Deserialize(stream);
            bool b2 = (bool)bf.Deserialize(stream);
            bool b3 = (bool)bf.Deserialize(stream);

            // The configured size is restored through SetType, which replaces the just-loaded
            // per-cell data. Only bins whose size matched and whose content is still fresh are
            // listed as generated on the server.
            if (newSize != oldSize)
            {
                mySizeType = oldSize;
                SetType();
            }
            else
            {
                if (isGenerated)
                {
                    NetSyncManagerLocker.Instance.generatedLockersOnServer.Add(this);
                }
            }
        }
    }
    /// <summary>
    /// Reads exactly what Serialize(BitWriter) writes: a 10-bit seed, the items, then 7-bit counts
    /// and indices (up to 127, enough for 49 cells), the hide flags, and a 3-bit player count (up
    /// to 7).
    /// </summary>
    public override void Init(BitReader br)
    {
        SetType();
        COUNTGARBAGES = SkillActions.GetCountGarbages(SIZE, COUNTSHRAPNELS);
        MAXMYKNOWNSHRAPNELS = Character.GetSkill(Skill.Type.Bufeting).actualLvl;

        uint newSeed = br.ReadBits(10);
        for (int i = 0; i < SIZE; i++)
        {
            ItemsPosition[i] = BaseItem.DeserializeItem(ref br);
        }
        uint shrapnelsCount = br.ReadBits(7);
        shrapnels.Clear();
        for (int i = 0; i < shrapnelsCount; i++)
        {
            shrapnels.Add(br.ReadBits(7));
        }
        uint knownShrapnelsCount = br.ReadBits(7);
        knownShrapnels.Clear();
        for (int i = 0; i < knownShrapnelsCount; i++)
        {
            knownShrapnels.Add(br.ReadBits(7));
        }
        for (int i = 0; i < SIZE; i++)
        {
            hideMap[i] = br.ReadBool();
        }

        this.activePlayers.Clear();
        uint size_active = br.ReadBits(3);
        for (int i = 0; i < size_active; i++)
        {
            // A player's locker index is set before AddActivePlayer. IDs that match no connected
            // player are skipped.
            SteamNetId nID = br.ReadNetId();
            uint myLID = br.ReadBits(7);
            if (SteamP2PManager.activeManager.LocalPlayer.netId == nID)
            {
                SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex = myLID;
                AddActivePlayer(SteamP2PManager.activeManager.LocalPlayer, false, false, false);
            }
            else
            {
                for (int j = 0; j < SteamP2PManager.activeManager.NonLocalPlayers.Count; j++)
                {
                    if (SteamP2PManager.activeManager.NonLocalPlayers[j].netId == nID)
                    {
                        SteamP2PManager.activeManager.NonLocalPlayers[j].data.myLockerIndex = myLID;
                        AddActivePlayer(SteamP2PManager.activeManager.NonLocalPlayers[j], false, false, false);
                        break;
                    }
                }
            }

        }


        // Garbage is not in the stream. It is rebuilt from the received shrapnel only when the
        // seed differs from the last one seen.
        if (newSeed != lastGeneratedSeed)
        {
            GenerateGarbages();
        }
        lastGeneratedSeed = newSeed;
        for (int i = 0; i < knownShrapnels.Count; i++)
        {
            if (knownShrapnels[i] < hideMap.Length && hideMap[knownShrapnels[i]])
            {
                ShowWarning(knownShrapnels[i], false);
            }
        }
        isGenerated = true;
    }
    /// <summary>
    /// Field order mirrors Load. The true before the garbage list is Load's hasGarbages flag, and
    /// the three closing false values fill Load's b1 to b3.
    /// </summary>
    public override void Save(BinaryFormatter bf, FileStream stream)
    {
        bf.Serialize(stream, true);
        bf.Serialize(stream, mySizeType);
        bf.Serialize(stream, timeOfGenerating);
        bf.Serialize(stream, lastGeneratedSeed);
        for (int i = 0; i < SIZE; i++)
        {
            BaseItem.SaveItem(ItemsPosition[i], bf, stream, true);
        }
        bf.Serialize(stream, shrapnels.Count);
        for (int i = 0; i < shrapnels.Count; i++)
        {
            bf.Serialize(stream, shrapnels[i]);
        }
        bf.Serialize(stream, knownShrapnels.Count);
        for (int i = 0; i < knownShrapnels.Count; i++)
        {
            bf.Serialize(stream, knownShrapnels[i]);
        }
        for (int i = 0; i < SIZE; i++)
        {
            bf.Serialize(stream, hideMap[i]);
        }

        bf.Serialize(stream, activePlayers.Count);
        for (int i = 0; i < activePlayers.Count; i++)
        {
            bf.Serialize(stream, activePlayers[i].netId.Value);
            bf.Serialize(stream, activePlayers[i].data.myLockerIndex);

        }

        bf.Serialize(stream, true);
        bf.Serialize(stream, garbages.Count);
        for (int i = 0; i < garbages.Count; i++)
        {
            bf.Serialize(stream, garbages[i]);
        }
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
    }
    /// <summary>
    /// The field widths here must match Init's reads.
    /// </summary>
    public override void Serialize(BitWriter bw, bool isMainThread)
    {
        bw.WriteBits(10, lastGeneratedSeed);//+10
        for (int i = 0; i < SIZE; i++)
        {
            BaseItem.SerializeItem(ItemsPosition[i], ref bw, isMainThread);
        }
        bw.WriteBits(7, (uint)shrapnels.Count);//+7
        for (int i = 0; i < shrapnels.Count; i++)
        {
            bw.WriteBits(7, shrapnels[i]);
        }
        bw.WriteBits(7, (uint)knownShrapnels.Count);//+7
        for (int i = 0; i < knownShrapnels.Count; i++)
        {
            bw.WriteBits(7, knownShrapnels[i]);
        }
        for (int i = 0; i < SIZE; i++)
        {
            bw.Write(hideMap[i]);
        }
        bw.WriteBits(3, (uint)activePlayers.Count);//+3
        for (int i = 0; i < activePlayers.Count; i++)
        {
            bw.Write(activePlayers[i].netId);
            bw.WriteBits(7, activePlayers[i].data.myLockerIndex);
        }
    }
    /// <summary>
    /// Shrapnel cells count as garbage. Candidates are the non-shrapnel cells, and each pick is
    /// removed from them, so every loop pass adds one cell. Example: M has 25 cells and 6 shrapnel;
    /// if GetCountGarbages returned 22, it is clamped to 19. Picks use the shared
    /// NetSyncManagerLocker.rnd rather than the seed.
    /// </summary>
    public void GenerateGarbages()
    {
        myCountKnownShrapnels = 0;
        garbages.Clear();
        garbages.AddRange(shrapnels);
        COUNTGARBAGES = SkillActions.GetCountGarbages(SIZE, COUNTSHRAPNELS);
        if (garbages.Count + COUNTGARBAGES > SIZE)
        {
            COUNTGARBAGES = (int)SIZE - garbages.Count;

        }
        int i = 0;
        List<uint> noItemsIndex = new List<uint>();
        for (uint j = 0; j < SIZE; j++)
        {
            if (!shrapnels.Contains(j))
            {
                noItemsIndex.Add(j);
            }
        }
        //vygenerovani odpadu
        while (i < COUNTGARBAGES)
        {
            int index = NetSyncManagerLocker.rnd.Next(noItemsIndex.Count);
            uint pos = noItemsIndex[index];
            if (!garbages.Contains(pos))
            {
                garbages.Add(pos);
                noItemsIndex.Remove(pos);
                i++;
            }
        }
    }
    /// <summary>
    /// Local warnings are counted every time, but each index is stored in knownShrapnels only once.
    /// </summary>
    public void ShowWarning(uint index, bool IsLocalPlayer)
    {
        if (IsLocalPlayer)
        {
            myCountKnownShrapnels++;
        }
        if (!knownShrapnels.Contains(index))
            knownShrapnels.Add(index);
    }

    /// <summary>
    /// Items and shrapnel positions come from a Random seeded with rubbinSeed, so the same seed
    /// reproduces them. SetType empties the collections first.
    /// </summary>
    public override void GenerateItems(uint rubbinSeed)
    {
        lastGeneratedSeed = rubbinSeed;
        System.Random rnd = new System.Random((int)rubbinSeed);
        SetType();
        MAXMYKNOWNSHRAPNELS = Character.GetSkill(Skill.Type.Bufeting).actualLvl;
        isGenerated = true;

        List<BaseItem> mySpawner = mySpawnTable.GetItems(SIZE, rnd);
        for (int i = 0; i < SIZE; i++)
        {
            AddItem(mySpawner[i], i);
        }
        //types of shrapnels
        int generate = 0;
        // The loop draws distinct cells other than the start cell, so COUNTSHRAPNELS must stay
        // below SIZE − 1 (at most 10 of 49 here).
        while (generate < COUNTSHRAPNELS)
        {
            uint xx = (uint)(rnd.Next(0, (int)SIZE));
            if (!shrapnels.Contains(xx) && STARTINDEX != xx)
            {
                shrapnels.Add(xx);
                generate++;
            }
        }
        GenerateGarbages();
        // Every cell starts hidden except the start cell; for size S, 8 of 9 cells are hidden.
        for (int i = 0; i < SIZE; i++)
        {
            if (STARTINDEX != i)
            {
                hideMap[i] = true;
            }
            else
            {
                hideMap[i] = false;
            }
        }
    }
    /// <summary>
    /// SkillActions.StepInRubbin runs only when the local player uncovers a still-hidden cell. Any
    /// revealed shrapnel cell is added to knownShrapnels.
    /// </summary>
    public void ShowItem(uint index, bool IsLocalPlayer)
    {
        if (hideMap[index])
        {

            if (IsLocalPlayer)
            {
                SkillActions.StepInRubbin();
            }
        }
        hideMap[index] = false;

        if (!knownShrapnels.Contains(index) && shrapnels.Contains(index))
        {
            knownShrapnels.Add(index);
        }
    }

    public override void OnReset()
    {
        BaseSetUniqueID();
    }
    public override TypeLocker GetLockerType()
    {
        return TypeLocker.Rubbin;
    }

    public override void CreateGUI(bool isConfirmFromServer)
    {
        GUIManager.CreateGUIRubBin(this, isConfirmFromServer);
    }
    /// <summary>
    /// Only L and M bins play a close sound. A permanent close shuts the GUI at once; otherwise
    /// WantCloseGUI is asked.
    /// </summary>
    public override void CloseGUI(bool isPermanent)
    {
        if (mySizeType == SizeType.L)
        {
            Game.Audio.AudioEffects.instance.PlayUISound(Game.Audio.AudioHashDatabase.HashCloseBinBig);
        }
        else if (mySizeType == SizeType.M)
        {
            Game.Audio.AudioEffects.instance.PlayUISound(Game.Audio.AudioHashDatabase.HashCloseBinM);
        }
        if (isPermanent)
        {
            GUIManager.GUIRubBin.CloseGUI();
        }
        else
        {
            GUIManager.GUIRubBin.WantCloseGUI();
        }
    }
    public override void OnChangeActivePlayer_ActualizeGUI()
    {
        if (GUIManager.isGUIRubBinActive && NetSyncManagerLocker.myLocker == this)
        {
            GUIManager.GUIRubBin.ActualizeSlotsPlayers();
        }
    }
    /// <summary>
    /// GUI work is queued on SyncOperationsQueue instead of being run here. Locking the queue
    /// serialises this enqueue with other users of it.
    /// </summary>
    public override void GUI_ConfirmFromServer()
    {
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(new Action(() =>
            {
                GUIManager.GUIRubBin.ConfirmFromServer();
            }));
        }
    }
    public override void GUI_Focus()
    {
        KeyManager.SetFocusedGUI(GUIManager.GUIRubBin);
        GUISheetItemDetail.SetPosition(GUIManager.GUIRubBin.itemDetail);
        GUIManager.GUIRubBin.ActualizeSlots();
    }
    public override void GUI_ActualizeSlots()
    {
        // Refreshes only when this bin is the open locker and its GUI is showing.
        if (NetSyncManagerLocker.myLocker != null && lockerID == NetSyncManagerLocker.myLocker.lockerID && GUIManager.isGUIRubBinActive)
        {
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(new Action(() =>
                {
                    GUIManager.GUIRubBin.ActualizeSlots();
                }));
            }
        }
    }

    public enum TypeShrapnel
    {
        Smell,
        Durability,
        Health
    }

    public override TypeInteracto GetTypeInteracto()
    {
        return TypeInteracto.Bin;
    }
    /// <summary>
    /// Example: with height 1.6 at y = 0, the pivot sits at 0.8 and the icon at 0.8 + 0.8 × 1.1 =
    /// 1.68.
    /// </summary>
    public override void SetMyPositions()
    {
        Vector3 newPivot = new Vector3(actualPosition.x, actualPosition.y + height / 2, actualPosition.z);

        this.pivotPosition = newPivot;
        this.iconPosition = new Vector3(actualPosition.x, pivotPosition.y + (pivotPosition.y - actualPosition.y) * 1.1f, actualPosition.z);
    }
    /// <summary>
    /// setter.OnReset runs before its values are copied. OnReset then assigns a unique ID, which is
    /// written back to the setter. ActualizeFromDataSetter below does not write it back.
    /// </summary>
    public void InitFromDataSetter(object _objSetter)
    {
        RubbishbinDataSetter setter = (RubbishbinDataSetter)_objSetter;
        setter.OnReset();
        this.actualPosition = setter.actualPosition;
        this.height = setter.height;
        this.mySizeType = setter.sizeType;
        this.wantLock = setter.wantLock;
        this.setterIndex = setter.setterIndex;
        this.lockerID = setter.lockerID;

        OnReset();
        setter.lockerID = this.lockerID;
    }
    public void ActualizeFromDataSetter(object _objSetter)
    {
        RubbishbinDataSetter setter = (RubbishbinDataSetter)_objSetter;
        setter.OnReset();
        this.actualPosition = setter.actualPosition;
        this.lockerID = setter.lockerID;
        this.height = setter.height;
        this.mySizeType = setter.sizeType;
        this.wantLock = setter.wantLock;
        this.setterIndex = setter.setterIndex;
        OnReset();
    }
    /// <summary>
    /// count is always 1. A locked bin that is still interactive shows the unlock prompt. Otherwise
    /// the text depends on the lock state, on whether the lock is pickable, and on how myLock's
    /// minimal masteries compare with the LockPicking skill's masteries.
    /// </summary>
    public override void GetHelpString(ref string[] strings, out int count)
    {
        count = 1;
        if (IsInteractive())
        {
            if (GetLockStatus() == Lock.LockStatus.Locked)
            {
                strings[0] = InteractoGlobalManager.strInteractoLockerLocked_CanUnlock;
            }
            else
            {
                strings[0] = InteractoGlobalManager.strInteractoHelpRubbin;
            }
        }
        else
        {
            if (GetLockStatus() == Lock.LockStatus.InProgress)
            {
                strings[0] = InteractoGlobalManager.strInteractoLockerLocked_InProgress;
            }
            else
            {
                if (!myLock.isLockPick)
                {
                    strings[0] = InteractoGlobalManager.strInteractoLockerLocked_Unlockable;
                }
                else
                {
                    int mast = myLock.GetMinimalMasteries();
                    if (mast <= Character.GetSkill(Skill.Type.LockPicking).actualMasteris)
                    {
                        strings[0] = InteractoGlobalManager.strInteractoLockerLocked_NotEnoughPins;
                    }
                    else
                    {
                        switch (mast)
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
    }
    /// <summary>
    /// A bin never belongs to a hideout, so the hideout build and remove hooks do nothing.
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
