/*
 * Runs a building interior as a lockable item container with opening hours, a set of insider NPCs
 * and a translated title. OnAwake loads config values, sizes the slot array through SetType,
 * registers with NetSyncManagerLocker and then copies the hours and lock-pick flag onto myLock.
 * InitFromDataSetter fills it from scene data. Serialize and Init carry contents and occupants
 * between peers, Save and Load carry them to disk, and the GUI calls defer their work through the
 * shared SyncOperationsQueue.
 */
using System;
using System.Collections.Generic;
using Steamworks;
using UnityEngine;

[Serializable()]
public class Inside : BaseLocker
{
    public int insideDataSetterIndex;
    public string placeStringID;
    [HideInInspector]
    public string nameInside;
    public Sprite backgroundSpaceSpr;

    public PlaceOfInterest.PlaceType myPlaceType;

    public List<InsiderNPC> insiders;

    /// <summary>
    /// Placeholder only: OnAwake always overwrites it with GameConfiguration's default hours.
    /// </summary>
    public Vector2 openingHours = new Vector2(7, 20);

    public bool isLockPick;
    public bool isStealable;


    /// <summary>
    /// This overload only logs an error and writes nothing; network state for this type goes
    /// through Serialize(BitWriter, bool) and Init instead.
    /// </summary>
    public override void Serialize(ref BitWriter bw, bool isMainThread)
    {
        Debug.LogError("Inside nelze serializovat jako HOInteracto");
    }
    public override void Deserialize(ref BitReader br)
    {
        Debug.LogError("Inside nelze deserializovat jako HOinteracto");
    }

    public override void OnAwake()
    {
        // The timeout comes from config in RS units and is converted once to in-game minutes.
        GenerateTimeoutRS = (uint)GameConfiguration.goldenConfig.generate_BaseLocker_RS;
        timeTimeoutInGameMinutes = GameTime.transform_RStoGM(GenerateTimeoutRS);

        // Called directly once so nameInside is set now, then subscribed so it is refreshed on
        // every later language change.
        StringsManager_LanguageChanged();

        openingHours = GameConfiguration.Instance.defaultOpenHours;

        StringsManager.LanguageChanged += StringsManager_LanguageChanged;

        mySpawnTable = SpawnItemTableManager.GetSpawnTableCoffer(spawnTableKey);
        // SetType must run before BaseInit and any generation so ItemsPosition already has the
        // length set by mySizeType.
        SetType();

        BaseInit();

        NetSyncManagerLocker.AddLock(this);
        // myLock must exist by this point; it receives the config hours, not the serialized field
        // value.
        myLock.unlockHours = openingHours;
        myLock.isLockPick = isLockPick;
    }

    internal void ActualizeInsiders()
    {
        // Skips the interior the local player is currently inside, so patience only regenerates
        // while nobody is talking there.
        if (NetSyncManagerLocker.myInside == null || (NetSyncManagerLocker.myInside != null && NetSyncManagerLocker.myInside != this))
        {
            for (int p = 0; p < insiders.Count; p++)
            {
                int max = insiders[p].myActiveConversation.GetDefaultBT();
                if (insiders[p].GetPatiencePoints() < max)
                {
                    // Adds Restore_BT and clamps to the conversation's default; e.g. max 10,
                    // current 7, restore 5 gives Clamp(12, 0, 10) = 10.
                    int value = Mathf.Clamp(insiders[p].GetPatiencePoints() + GameConfiguration.goldenConfig.conversation.Restore_BT, 0, max);
                    insiders[p].SetPatiencePoints(value);
                }
            }
        }
    }
    internal void ActualizeShopSeed()
    {
        if (NetSyncManagerLocker.myInside == null || (NetSyncManagerLocker.myInside != null && NetSyncManagerLocker.myInside != this))
        {
            for (int p = 0; p < insiders.Count; p++)
            {
                // A seed of -2 is left untouched; every other value is set to -1.
                if (insiders[p].myActiveConversation.lastShopSeed != -2)
                {
                    insiders[p].myActiveConversation.lastShopSeed = -1;
                }
            }
        }
    }


    private void StringsManager_LanguageChanged()
    {
        nameInside = StringsManager.Get("InsideTitle_" + placeStringID);
    }
    public override void OnReset()
    {
        BaseSetUniqueID();
    }

    public override BaseLocker.TypeLocker GetLockerType()
    {
        return TypeLocker.Inside;
    }

    public override void Init(BitReader br)
    {
        // Must read in the same order Serialize wrote: one item record per slot first, so the
        // reader stays aligned for the fields after it.
        for (int k = 0; k < ItemsPosition.Length; k++)
        {
            BaseItem.DeserializeItem(ref br);
        }
        // Slot count and each slot index use 7 bits, so values 0 to 127 fit.
        uint _lenghtLockedSlots = br.ReadBits(7);
        lockedSlots.Clear();
        for (int p = 0; p < _lenghtLockedSlots; p++)
        {
            lockedSlots.Add(br.ReadBits(7));
        }

        activePlayers.Clear();
        // Occupant count uses 3 bits, so 0 to 7 players fit; each entry is a net ID followed by a
        // 7-bit locker index.
        uint _activePlayersCount = br.ReadBits(3);
        for (int p = 0; p < _activePlayersCount; p++)
        {
            var _id = br.ReadNetId();
            var _locker_index = br.ReadBits(7);
            // Matches the ID against the local player first, then against the non-local list; an
            // ID that matches nobody is read and ignored.
            if (SteamP2PManager.activeManager.LocalPlayer.netId == _id)
            {
                SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex = _locker_index;
                AddActivePlayer(SteamP2PManager.activeManager.LocalPlayer, false, false, false);
            }
            else
            {
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == _id)
                    {
                        SteamP2PManager.activeManager.NonLocalPlayers[i].data.myLockerIndex = _locker_index;
                        AddActivePlayer(SteamP2PManager.activeManager.NonLocalPlayers[i], false, false, false);
                        break;
                    }
                }
            }
        }

        isGenerated = true;
    }
    public override void Serialize(BitWriter bw, bool isMain)
    {
        // Field order here is the wire format that Init reads back; changing one side without the
        // other misaligns every later field.
        for (int k = 0; k < ItemsPosition.Length; k++)
        {
            BaseItem.SerializeItem(ItemsPosition[k], ref bw, isMain);
        }
        bw.WriteBits(7, (uint)lockedSlots.Count);
        for (int p = 0; p < lockedSlots.Count; p++)
        {
            bw.WriteBits(7, lockedSlots[p]);
        }
        bw.WriteBits(3, (uint)activePlayers.Count);
        for (int p = 0; p < activePlayers.Count; p++)
        {
            bw.Write(activePlayers[p].netId);
            bw.WriteBits(7, (uint)activePlayers[p].data.myLockerIndex);
        }
    }

    public override void GenerateItems(uint rubbinSeed)
    {
        lastGeneratedSeed = rubbinSeed;
        isGenerated = true;

        // Seeded generator, so the same rubbinSeed always yields the same item sequence.
        var tempRandom = new System.Random((int)rubbinSeed);
        // GetItems must return at least SIZE entries, since the loop below indexes every slot up
        // to SIZE - 1.
        List<BaseItem> _items = mySpawnTable.GetItems(SIZE, tempRandom);
        for (int i = 0; i < SIZE; i++)
        {
            AddItem(_items[i], i);
        }

        lockedSlots = new List<uint>();
    }


    public override void CreateGUI(bool isConfirmFromServer)
    {
        GUIManager.CreateGUIInside(this, isConfirmFromServer);
    }
    public override void CloseGUI(bool isPermanent)
    {
        // lastLocker is recorded before closing, on both the immediate and the requested-close
        // paths.
        GUIManager.Instance.lastLocker = this;
        if (isPermanent)
        {
            GUIManager.GUIInside.CloseGUI();
        }
        else
        {
            GUIManager.GUIInside.WantCloseGUI();
        }
    }
    public override void GUI_ConfirmFromServer()
    {
        // The queue is locked while enqueueing because other code shares it; the GUI call runs
        // later, when the queue is drained.
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
            {
                GUIManager.GUIInside.ConfirmFromServer();
            });
        }
    }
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
            // An unknown size type leaves SIZE at its previous value.
            default:
                break;
        }
        STARTINDEX = 0;
        ItemsPosition = new BaseItem[SIZE];

        // Resetting the type empties locked slots and marks the contents ungenerated, so any
        // loaded or generated items must be set again afterwards.
        lockedSlots.Clear();
        isGenerated = false;
    }
    public override void OnChangeActivePlayer_ActualizeGUI()
    {
        if (GUIManager.isGUIInsideActive && NetSyncManagerLocker.myInside == this)
        {
            GUIManager.GUICloset.ActualizeSlotsPlayers();
        }
    }

    public override void GUI_Focus()
    {
        KeyManager.SetFocusedGUI(GUIManager.GUIInside);
    }

    public override void GUI_ActualizeSlots()
    {
        // Only refreshes when this is the locker the local player has open and the inside GUI is
        // showing.
        if (NetSyncManagerLocker.myLocker != null && lockerID == NetSyncManagerLocker.myLocker.lockerID && GUIManager.isGUIInsideActive)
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

    public override TypeInteracto GetTypeInteracto()
    {
        return TypeInteracto.Inside;
    }

    public override void SetMyPositions()
    {
        pivotPosition = new Vector3(actualPosition.x, actualPosition.y, actualPosition.z);
        // pivotPosition is a copy of actualPosition, so the offset term is zero and iconPosition
        // equals actualPosition; e.g. y 5 gives 5 + 0 * 1.1 = 5.
        iconPosition = new Vector3(actualPosition.x, pivotPosition.y + (pivotPosition.y - actualPosition.y) * 1.1f, actualPosition.z);
    }

    public void InitFromDataSetter(System.Object _objSetter, Sprite defaultSpriteBackground)
    {
        // The argument must be an InsideDataSetter; any other type makes this cast throw.
        var _setter = (InsideDataSetter)_objSetter;
        insideDataSetterIndex = _setter.GetSetterIndex();
        placeStringID = _setter.placeStringID;
        backgroundSpaceSpr = _setter.backgroundSpaceSpr;
        if (backgroundSpaceSpr == null)
        {
            backgroundSpaceSpr = defaultSpriteBackground;
        }

        myPlaceType = _setter.myPlaceType;
        // The list is reused when present, so calling again through ActualizeFromDataSetter
        // replaces the insiders instead of appending to them.
        if (insiders == null)
        {
            insiders = new List<InsiderNPC>();
        }
        else
        {
            insiders.Clear();
        }
        isLockPick = _setter.isLockPick;
        isStealable = _setter.isStealable;
        wantLock = true;

        actualPosition = _setter.transform.position;
        pivotPosition = new Vector3(actualPosition.x, actualPosition.y, actualPosition.z);

        // The setter's ID is taken, OnReset may assign a fresh unique ID, and the result is
        // written back so the setter and this interior keep the same ID.
        lockerID = _setter.lockerID;
        OnReset();
        _setter.lockerID = lockerID;

        // Insiders are built only after the ID is final, because each insiderCode is derived from
        // lockerID.
        if (_setter.insiderSetters != null)
        {
            for (int p = 0; p < _setter.insiderSetters.Count; p++)
            {
                InsiderNPC insider = new InsiderNPC();
                insider.InitInsider(this, p, _setter.insiderSetters[p]);
                insiders.Add(insider);
            }
        }
    }

    public void ActualizeFromDataSetter(System.Object _objSetter, Sprite defaultSpriteBackground)
    {
        InitFromDataSetter(_objSetter, defaultSpriteBackground);
    }

    public override void GetHelpString(ref string[] strings, out int count)
    {
        // Always exactly one line; strings must have room for at least one entry.
        count = 1;
        if (IsInteractive())
        {
            if (GetLockStatus() == Lock.LockStatus.Locked)
            {
                strings[0] = InteractoGlobalManager.strInteractoLockerLocked_CanUnlock;
            }
            else
            {
                strings[0] = InteractoGlobalManager.strInteractoHelpInside;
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
                    // S locks give -1, M give 0, L give 1; e.g. an L lock against a mastery of 0
                    // fails the check and the switch picks the case-1 text.
                    int _skill = myLock.GetMinimalMasteries();
                    if (_skill <= Character.GetSkill(Skill.Type.LockPicking).actualMasteris)
                    {
                        strings[0] = InteractoGlobalManager.strInteractoLockerLocked_NotEnoughPins;
                    }
                    else
                    {
                        switch (_skill)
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

    public override void Save(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, System.IO.FileStream stream)
    {
        // Leading true marker; Load reads it first and skips everything when it is false.
        bf.Serialize(stream, true);
        bf.Serialize(stream, mySizeType);

        bf.Serialize(stream, isGenerated);
        if (isGenerated)
        {
            bf.Serialize(stream, timeOfGenerating);
            var _state = GetLockStatus();
            // InProgress is saved as Locked, so a reload never restores a half-finished unlock.
            bf.Serialize(stream, _state == Lock.LockStatus.InProgress ? Lock.LockStatus.Locked : _state);
            bf.Serialize(stream, ItemsPosition.Length);
            for (var index = 0; index < ItemsPosition.Length; index++)
            {
                BaseItem.SaveItem(ItemsPosition[index], bf, stream, true);
            }
            // Six booleans complete the record; Load reads exactly six values here and discards
            // them, so both sides must stay in step.
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);

            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
            bf.Serialize(stream, false);
        }
    }
    public override void Load(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, System.IO.FileStream stream, float version)
    {
        // Reset first so the interior starts ungenerated with the configured slot count before the
        // saved data is applied.
        SetType();
        bool _testSafe = (bool)bf.Deserialize(stream);
        if (_testSafe)
        {
            var _sizeType = (SizeType)bf.Deserialize(stream);
            var _originSizeType = mySizeType;
            // A different saved size is applied temporarily so the saved values can be read in
            // full.
            if (_sizeType != _originSizeType)
            {
                mySizeType = _sizeType;
                SetType();
            }
            isGenerated = (bool)bf.Deserialize(stream);
            if (isGenerated)
            {
                timeOfGenerating = (float)bf.Deserialize(stream);
                var _state = (Lock.LockStatus)bf.Deserialize(stream);
                if (myLock != null)
                {
                    myLock.actualStatus = _state == Lock.LockStatus.InProgress ? Lock.LockStatus.Locked : _state;
                }

                int _itemsLength = (int)bf.Deserialize(stream);
                // The slot array length comes from the file, not from SIZE.
                ItemsPosition = new BaseItem[_itemsLength];

                for (int p = 0; p < _itemsLength; p++)
                {
                    ItemsPosition[p] = BaseItem.LoadItem(bf, stream, version, true);
                }

                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
                bf.Deserialize(stream);
            }

            // With a size mismatch the configured type is restored and SetType clears the loaded
            // state, so only a same-size generated save is registered as generated.
            if (_sizeType != _originSizeType)
            {
                mySizeType = _originSizeType;
                SetType();
            }
            else if (isGenerated)
            {
                NetSyncManagerLocker.Instance.generatedLockersOnServer.Add(this);
            }
        }
    }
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
