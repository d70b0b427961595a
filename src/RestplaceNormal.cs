/*
 * Rest place interacto that lives either in the world, set up from a RestDataSetter, or inside a
 * hideout, built by HO_RestDataSetter. The fromHO flag picks the branch in interaction checks, ID
 * assignment, icon placement and network serialization. It is usable only when its status, set
 * through SetStatus or ActualStatus, is Free and, for hideout rests, it is marked available or,
 * for world rests, its opening hours allow. Pressing Interact then opens the rest GUI. Entering
 * and leaving the area is reported to NetSyncManagerRest, and hideout rests can be saved and
 * loaded with BinaryFormatter.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.UI;
using TMPro;
using System;
using System.IO;


[Serializable]
public class RestplaceNormal : BaseInteracto, IInteractoFromSetter
{
    /// <summary>
    /// Buff type given to effects built by GetBuffEfect; copied from the setter for both world and
    /// hideout rests.
    /// </summary>
    public CharacterBuff.BuffType myBuffType;

    #region variables
    public GameObject myGameObject;
    public List<SteamNetworkPlayer> inAreaPlayers;
    /// <summary>
    /// Read by GetRestStatus; only Free allows interaction.
    /// </summary>
    NetSyncManagerRest.RestStatus actualStatus;
    public uint restID;
    /// <summary>
    /// Checked only for hideout rests; Deserialize and LoadToHO set it to true.
    /// </summary>
    public bool isAvailable;
    public bool fromHO;
    /// <summary>
    /// Index parsed from the setter's GameObject name in InitFromDataSetter.
    /// </summary>
    public int restSetterIndex;

    /// <summary>
    /// x = open
    /// y = closed
    /// </summary>
    [Tooltip("kdyz x = y je dostupny vzdy")] public Vector2 openingHours;

    public float HO_height;
    #endregion
    #region get and set
    public CharacterBuff.BuffType GetBuffType()
    {
        return myBuffType;
    }


    /// <summary>
    /// Write-only; read the status through GetRestStatus.
    /// </summary>
    public NetSyncManagerRest.RestStatus ActualStatus
    {
        set { actualStatus = value; }
    }

    #endregion

    #region checks
    /// <summary>
    /// Hideout rests need Free status and isAvailable, and world rests need Free status and open
    /// hours per GameTime.IsOpened. Any other status returns false without checking the hours.
    /// </summary>
    public bool CanInteract()
    {
        if (isFromHO())
        {
            return actualStatus == NetSyncManagerRest.RestStatus.Free && isAvailable;
        }
        else
        {
            if (actualStatus == NetSyncManagerRest.RestStatus.Free)
            {
                return GameTime.IsOpened(ref openingHours, true);
            }
            else
            {
                return false;
            }
        }
    }


    #endregion

    #region initialization

    public void OnAwake()
    {
        BaseInit();
    }

    #region RestID lib

    /// <summary>
    /// The out flag reports fromHO, so callers can tell hideout IDs from world IDs.
    /// </summary>
    public uint GetRestID(out bool _isfromHO)
    {
        _isfromHO = isFromHO();
        return restID;
    }

    /// <summary>
    /// buffLvl is cast straight to CharacterBuff.Level, so 2 becomes the level whose value is 2.
    /// The source type is Nappost and the second level is lvl0.
    /// </summary>
    public CharacterBuffEffect GetBuffEfect(int buffLvl)
    {
        var newBuffEffect = new CharacterBuffEffect(myBuffType, CharacterBuffEffect.SourceType.Nappost, (CharacterBuff.Level)buffLvl, CharacterBuff.Level.lvl0, string.Empty, false);
        return newBuffEffect;
    }
    #endregion
    /// <summary>
    /// Gives world rests a unique restID; hideout rests keep their ID and skip BaseOnReset
    /// entirely.
    /// </summary>
    public override void OnReset()
    {

        if (!isFromHO())
        {
            bool val;
            var allRests = Props_Manager.GetAllRests();
            bool hasIt = false;
            for (int i = 0; i < allRests.Length; i++)
            {
                // val only receives the out flag. The cast to object compares references, so this
                // rest is not counted as its own duplicate.
                if (allRests[i].GetRestID(out val) == GetRestID(out val) && (object)allRests[i] != this)
                {
                    hasIt = true;
                    break;
                }
            }
            // An ID of 0 always triggers a new search.
            if (GetRestID(out val) == 0)
            {
                hasIt = true;
            }

            if (hasIt)
            {
                // Takes the smallest ID from 1 to 1999 that no rest uses; e.g. if other rests hold
                // 1, 2 and 4 and this one has a duplicate 2, the result is 3. If all are taken,
                // restID is left unchanged.
                for (uint i = 1; i < 2000; i++)
                {
                    bool speci = false;
                    foreach (var rest in allRests)
                    {
                        if (rest.GetRestID(out val) == i)
                        {
                            speci = true;
                            break;
                        }
                    }
                    if (speci)
                    {
                        continue;
                    }
                    else
                    {
                        restID = i;
                        break;
                    }
                }
            }
            // Runs whether or not restID changed.
            BaseOnReset();

        }
    }

    #endregion

    #region inAreaPlayers
    public List<SteamNetworkPlayer> GetInAreaPlayers()
    {
        return inAreaPlayers;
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

    public void ClearInAreaPlayers()
    {
        inAreaPlayers.Clear();
    }
    #endregion

    public NetSyncManagerRest.RestStatus GetRestStatus()
    {
        return actualStatus;
    }

    public void SetStatus(NetSyncManagerRest.RestStatus newStatus)
    {
        actualStatus = newStatus;
    }

    public bool GetIsAvailable()
    {
        return isAvailable;
    }

    public void SetIsAvailable(bool val)
    {
        isAvailable = val;
    }

    #region dataSetter
    /// <summary>
    /// Order matters: restID is copied from the setter, OnReset may replace it with a free one, and
    /// the result is written back to the setter so later calls keep the same ID. A setter of any
    /// other type throws InvalidCastException.
    /// </summary>
    public void InitFromDataSetter(object _objSetter)
    {
        RestDataSetter setter = (RestDataSetter)_objSetter;
        restSetterIndex = setter.GetSetterIndex();

        actualPosition = setter.transform.position;
        fromHO = false;
        openingHours = setter.openingHours;
        myBuffType = setter.myBuffType;
        restID = setter.restID;
        OnReset();

        setter.restID = restID;
    }

    /// <summary>
    /// Same as InitFromDataSetter, so it also re-runs OnReset.
    /// </summary>
    public void ActualizeFromDataSetter(object _setter)
    {
        InitFromDataSetter(_setter);
    }

    #endregion

    #region IMonoGame
    /// <summary>
    /// E.g. restID 5 gives "RestplaceNormal - 5".
    /// </summary>
    public override string GetUniqueNameForCanvas()
    {
        return GetTypeInteracto() + " - " + restID;
    }
    public override void SetMyPositions()
    {
        if (isFromHO())
        {
            // Hideout rests put the pivot half the mesh height above the base and the icon 1.1
            // times that offset above the pivot, e.g. base y 0 and height 2 give pivot y 1 and
            // icon y 2.1. World rests put both at the base position.
            Vector3 mailbox_pivotPostion = new Vector3(actualPosition.x, actualPosition.y + HO_height / 2, actualPosition.z);
            pivotPosition = mailbox_pivotPostion;
            iconPosition = new Vector3(actualPosition.x, pivotPosition.y + ((pivotPosition.y - actualPosition.y) * 1.1f), actualPosition.z);
        }
        else
        {
            pivotPosition = actualPosition;
            iconPosition = actualPosition;
        }
    }

    public override void OnButtonDown()
    {
        if (this.IsInteractive())
        {
            // Ignored while the local player is immortal or the chat is open.
            if (SteamP2PManager.activeManager.LocalPlayer.IsImmortal() || ChatManager.IsActive)
            {
                return;
            }
            if (KeyManager.GetButtonDown("Interact"))
            {
                    GUIManager.CreateGUIRestplace(this);
            }
        }
    }

    public override TypeInteracto GetTypeInteracto()
    {
        return TypeInteracto.RestplaceNormal;
    }

    public override CategoryInteracto GetCategorynteracto()
    {
        return CategoryInteracto.RestplaceNormal;
    }

    /// <summary>
    /// There are three cases. If the rest is interactive, it shows the rest help text. If it is
    /// Free but not interactive (closed, unavailable or a GUI is open), it shows no text. Any other
    /// status shows the full text. strings needs at least one slot.
    /// </summary>
    public override void GetHelpString(ref string[] strings, out int count)
    {
        if (IsInteractive())
        {
            strings[0] = InteractoGlobalManager.strInteractoHelpRest;
            count = 1;
        }
        else
        if (GetRestStatus() == NetSyncManagerRest.RestStatus.Free)
        {
            count = 0;
        }
        else
        {
            strings[0] = InteractoGlobalManager.strInteractoHelpRestFull;
            count = 1;
        }


    }

    /// <summary>
    /// Any open GUI blocks interaction; otherwise CanInteract decides.
    /// </summary>
    public override bool IsInteractive()
    {
        if (!GUIManager.isGUIActive)
        {
            return CanInteract();
        }
        else
        {
            return false;
        }
    }
    #endregion


    public override void HO_OnBuild(Hideout _hideout)
    {
        HO_hideout = _hideout;
        HO_BaseOnBuild();
    }

    public override void HO_OnRemove()
    {
        HO_BaseOnRemove();
    }

    public override bool isFromHO()
    {
        return fromHO;
    }

    /// <summary>
    /// Writes 24 bits, for hideout rests only: restID and the interior code ID in 10 bits each,
    /// then the hideout ID in 4. Deserialize reads the same widths in this order. World rests log
    /// an error and write nothing.
    /// </summary>
    public override void Serialize(ref BitWriter bw, bool isMainThread)
    {
        if (!isFromHO())
        {
            Debug.LogError("RestplaceNormal nelze serializovat jako HOInteracto");
            return;
        }
        bw.WriteBits(10, restID);
        bw.WriteBits(10, HO_interiorCodeID);
        bw.WriteBits(4, HO_hideout.hideoutID);
    }

    /// <summary>
    /// Reads the 10, 10 and 4 bit fields and finds the hideout and its interior model. Only for a
    /// Restplace model does it build the rest through the model's setter, mark it available and
    /// register it in restplacesHO under restID.
    /// </summary>
    public override void Deserialize(ref BitReader br)
    {
        uint rest_id = br.ReadBits(10);
        uint IntCodeId_ID = br.ReadBits(10);
        uint ho_ID = br.ReadBits(4);
        Hideout ho = NetSyncManagerHideout.Get(ho_ID);
        ho.GetInteriorModel(IntCodeId_ID, out HideoutInteriorModel actModel);
        if (actModel.myUseType == HideoutInteriorModel.UseType.Restplace)
        {
            // Set before GetInteracto because that method copies restID from the setter into the
            // built rest.
            actModel.myRestSetter.restID = rest_id;
            var _rest = (RestplaceNormal)actModel.myRestSetter.GetInteracto();
            _rest.HO_OnBuild(ho);
            _rest.SetIsAvailable(true);
            NetSyncManagerRest.Instance.restplacesHO.Add(_rest.restID, _rest);
        }
    }

    /// <summary>
    /// Sets inArea and hands this rest to NetSyncManagerRest; OutOfInteractiveArea mirrors both
    /// steps.
    /// </summary>
    public override void InInteractiveArea()
    {
        inArea = true;
        NetSyncManagerRest.Instance.Action_AddInAreaPlayer(this);
    }

    public override void OutOfInteractiveArea()
    {
        inArea = false;
        NetSyncManagerRest.Instance.Action_DeleteInAreaPlayer(this);
    }


    #region savingHO
    /// <summary>
    /// Layout: a true existence flag, restID, interior code ID, height and hideout ID, then six
    /// false placeholder flags. LoadToHO reads the same sequence.
    /// </summary>
    public void SaveToHO(BinaryFormatter bf, FileStream stream)
    {
        bf.Serialize(stream, true);
        bf.Serialize(stream, restID);
        bf.Serialize(stream, HO_interiorCodeID); //interiorCodeID
        bf.Serialize(stream, HO_height); //height
        bf.Serialize(stream, HO_hideout.hideoutID); //slot_HO

        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
    }

    /// <summary>
    /// Returns null when the existence flag is false or the interior model is not a rest place.
    /// convertedIds, when given, remaps the stored interior code ID, e.g. a stored 7 with the map
    /// {7: 12} becomes 12; IDs missing from the map stay as they are.
    /// </summary>
    public static RestplaceNormal LoadToHO(BinaryFormatter bf, FileStream stream, Dictionary<uint, uint> convertedIds, Hideout HO_hideout)
    {
        bool exist = (bool)bf.Deserialize(stream);
        if (exist)
        {
            uint restID = (uint)bf.Deserialize(stream);
            uint interiorCodeID = (uint)bf.Deserialize(stream);
            if (convertedIds != null)
            {
                interiorCodeID = convertedIds.TryGetValue(interiorCodeID, out uint newVal) ? newVal : interiorCodeID;
            }
            float height = (float)bf.Deserialize(stream);
            // height and slot_HO are read only to advance the stream; the hideout passed in is
            // used instead.
            uint slot_HO = (uint)bf.Deserialize(stream);

            bool reserved1 = (bool)bf.Deserialize(stream);
            bool reserved2 = (bool)bf.Deserialize(stream);
            bool reserved3 = (bool)bf.Deserialize(stream);
            bool reserved4 = (bool)bf.Deserialize(stream);
            bool reserved5 = (bool)bf.Deserialize(stream);
            bool reserved6 = (bool)bf.Deserialize(stream);
            
                // The model lookup and registration follow the same steps as Deserialize.
                HO_hideout.GetInteriorModel(interiorCodeID, out HideoutInteriorModel actModel);
            if (actModel.myUseType == HideoutInteriorModel.UseType.Restplace)
            {
                actModel.myRestSetter.restID = restID;
                var _rest = (RestplaceNormal)actModel.myRestSetter.GetInteracto();
                _rest.HO_OnBuild(HO_hideout);
                _rest.SetIsAvailable(true);
                NetSyncManagerRest.Instance.restplacesHO.Add(_rest.restID, _rest);
                return _rest;
            }
        }
        return null;
    }

    /// <summary>
    /// Works in two modes. Normally the existence flag is read from the stream; when
    /// serialize_DantWantReadFromBF is true, it comes from restInMethodSave and restID comes from
    /// serializeOBJ1. An existing entry then consumes nine placeholder bools. Otherwise a new ID is
    /// taken from NextRestplaceHO_IDs if any are queued, else from the count of restplacesHO.
    /// </summary>
    public void Load(BinaryFormatter bf, System.IO.Stream stream, bool serialize_DantWantReadFromBF, bool restInMethodSave, object serializeOBJ1, object serializeOBJ2)
    {
        bool exist;
        if (!serialize_DantWantReadFromBF)
        {
            exist = (bool)bf.Deserialize(stream);
        }
        else
        {
            exist = restInMethodSave;
        }
        if (exist)
        {
            if (serialize_DantWantReadFromBF)
            {
                restID = (uint)serializeOBJ1;
                bool removed = (bool)serializeOBJ2;
            }
            bool reserved1 = (bool)bf.Deserialize(stream);
            bool reserved2 = (bool)bf.Deserialize(stream);
            bool reserved3 = (bool)bf.Deserialize(stream);
            bool reserved4 = (bool)bf.Deserialize(stream);
            bool reserved5 = (bool)bf.Deserialize(stream);
            bool reserved6 = (bool)bf.Deserialize(stream);
            bool reserved7 = (bool)bf.Deserialize(stream);
            bool reserved8 = (bool)bf.Deserialize(stream);
            bool reserved9 = (bool)bf.Deserialize(stream);
        }
        else
        {
            // E.g. no queued IDs and 5 registered rests give restID 5, while a queued list [3, 8]
            // gives 3 and leaves [8].
            if (NetSyncManagerRest.Instance.NextRestplaceHO_IDs.Count == 0)
            {
                restID = (uint)NetSyncManagerRest.Instance.restplacesHO.Count;
            }
            else
            {
                restID = NetSyncManagerRest.Instance.NextRestplaceHO_IDs[0];
                NetSyncManagerRest.Instance.NextRestplaceHO_IDs.RemoveAt(0);
            }
        }
    }
        #endregion

    }
