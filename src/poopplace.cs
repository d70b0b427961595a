/** description:
 * Externi objekt pro vyprazdneni torby ukolu
 * 
 * **/
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

using UnityEngine;
using Steamworks;

[Serializable]
public class Poopplace : BaseInteracto, IInteractoFromSetter
{
    public GameObject myGameObject;
    /// <summary>
    /// Players currently near the spot. It is filled and emptied only through AddPlayerInArea,
    /// DeletePlayerInArea and ClearInAreaPlayers.
    /// </summary>
    public List<SteamNetworkPlayer> inAreaPlayers;
    public NetSyncManagerPoop.PoopStatus actualStatus;
    /// <summary>
    /// isAvailable is consulted only for hideout-built spots. Both hideout loaders set it to true.
    /// </summary>
    public bool isAvailable;
    public uint poopID;
    [Tooltip("kdyz x = y je dostupny vzdy")]
    public Vector2 openingHours;
    public int poopSetterIndex;
    /// <summary>
    /// Half of this height lifts the pivot in SetMyPositions. SaveToHO also stores it.
    /// </summary>
    public float HO_height;
    public bool fromHO;

    public uint GetPoopID(out bool _isfromHO)
    {
        _isfromHO = isFromHO();
        return poopID;
    }
    /// <summary>
    /// Every branch requires the Free status. Hideout spots also need isAvailable, while world
    /// spots instead need GameTime to report openingHours as open.
    /// </summary>
    public bool CanInteract()
    {
        if (isFromHO())
        {
            return (actualStatus == NetSyncManagerPoop.PoopStatus.Free && isAvailable);
        }
        if (actualStatus == NetSyncManagerPoop.PoopStatus.Free)
        {
            return GameTime.IsOpened(ref openingHours, true); 
        }
        else
        {
            return false;
        }
    }

    public void StartPoop()
    {
    }
    public void EndPoop()
    {
    }
    public void StopNotFinishedPoop()
    {
    }
    internal void OnAwake()
    {
        BaseInit();
    }
    /// <summary>
    /// Only world-placed spots run this; hideout spots skip both the ID check and BaseOnReset. The
    /// poopID must be nonzero and unique among Props_Manager.GetAllPoops(). On a clash or zero, the
    /// smallest ID from 1 to 1999 that no listed place holds is taken. Example: this spot and
    /// another both hold 5, and IDs 1, 2, 3 and 5 are in use, so this spot gets 4. If every ID up
    /// to 1999 is taken, poopID stays as it was.
    /// </summary>
    public override void OnReset()
    {
        if (!isFromHO())
        {
            bool itIsFromHO;
            Poopplace[] poopplaces = Props_Manager.GetAllPoops();
            bool exist = false;
            for (int i = 0; i < poopplaces.Length; i++)
            {
                // Ignore the out flag here; only the ID is compared. The `!= this` test keeps the
                // spot from clashing with itself.
                if (poopplaces[i].GetPoopID(out itIsFromHO) == GetPoopID(out itIsFromHO) && poopplaces[i] != this)
                {
                    exist = true;
                    break;
                }
            }
            if (GetPoopID(out itIsFromHO) == 0)
            {
                exist = true;
            }
            if (exist)
            {
                for (uint i = 1; i < 2000; i++)
                {
                    bool flag = false;
                    // The scan includes this spot, so its own duplicate value is never picked
                    // again.
                    foreach (Poopplace poopplace in poopplaces)
                    {
                        if (poopplace.GetPoopID(out itIsFromHO) == i)
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    {
                        poopID = i;
                        break;
                    }
                }
            }
        
            BaseOnReset();
        }
    }

    public List<SteamNetworkPlayer> GetInAreaPlayers()
    {
        return inAreaPlayers;
    }
    public void AddPlayerInArea(SteamNetworkPlayer newPlayer)
    {
        inAreaPlayers.Add(newPlayer);
    }
    /// <summary>
    /// Matches entries by netId rather than by player reference.
    /// </summary>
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

    public NetSyncManagerPoop.PoopStatus GetPoopStatus()
    {
        return actualStatus;
    }
    public void SetStatus(NetSyncManagerPoop.PoopStatus newStatus)
    {
        this.actualStatus = newStatus;
    }
    public bool GetIsAvailable()
    {
        return isAvailable;
    }
    public void SetIsAvailable(bool val)
    {
        isAvailable = val;
    }

    public void SetActualStatus(NetSyncManagerPoop.PoopStatus _poopStatus)
    {
        actualStatus = _poopStatus;
    }
    public GameObject GetGameObject()
    {
        return myGameObject;
    }
    /// <summary>
    /// fromHO must be false before OnReset runs, or the ID deduplication would be skipped. OnReset
    /// may change poopID, so the final value is written back to the setter to keep both in
    /// agreement.
    /// </summary>
    public void InitFromDataSetter(object _objSetter)
    {
        PoopPlaceDataSetter setter = (PoopPlaceDataSetter)_objSetter;
        this.poopSetterIndex = setter.GetSetterIndex();
        this.actualPosition = setter.transform.position;
        this.fromHO = false;
        this.openingHours = setter.openingHours;
        this.poopID = setter.poopID;

        OnReset();

        setter.poopID = this.poopID;
    }
    public void ActualizeFromDataSetter(object _setter)
    {
        InitFromDataSetter(_setter);
    }
    public override string GetUniqueNameForCanvas()
    {
        return GetTypeInteracto() + " - " + poopID.ToString();
    }

    /// <summary>
    /// Hideout spots put the pivot at half of HO_height and the icon 1.1 half-heights above the
    /// pivot. Example: y = 0 and HO_height = 2 give pivot y = 1 and icon y = 1 + 1 × 1.1 = 2.1.
    /// World spots put both points at actualPosition.
    /// </summary>
    public override void SetMyPositions()
    {
        if (isFromHO())
        {
            Vector3 newPivot = new Vector3(actualPosition.x, actualPosition.y + HO_height / 2, actualPosition.z);

            this.pivotPosition = newPivot;
            this.iconPosition = new Vector3(actualPosition.x, pivotPosition.y + (pivotPosition.y - actualPosition.y) * 1.1f, actualPosition.z);
        }
        else
        {
            this.pivotPosition = actualPosition;
            this.iconPosition = actualPosition;
        }
    }
    /// <summary>
    /// The GUI opens only when the spot is interactive, the local player is not immortal, chat is
    /// closed and Interact was pressed this frame.
    /// </summary>
    public override void OnButtonDown()
    {
        if (IsInteractive())
        {
            if (SteamP2PManager.activeManager.LocalPlayer.IsImmortal()|| ChatManager.IsActive)
            {
                return;
            }
            if (KeyManager.GetButtonDown("Interact"))
            {
                GUIManager.CreateGUIPoopplace(this);
            }
        }
    }
    public override TypeInteracto GetTypeInteracto()
    {
        return TypeInteracto.Poopplace;
    }
    public override CategoryInteracto GetCategorynteracto()
    {
        return CategoryInteracto.Poopplace;
    }
    /// <summary>
    /// Callers read count to know how many entries of strings are valid. A non-interactive spot
    /// that is still Free (closed hours or a GUI open) shows nothing. Any other status shows the
    /// occupied text.
    /// </summary>
    public override void GetHelpString(ref string[] strings, out int count)
    {
        if (IsInteractive())
        {
            strings[0] = InteractoGlobalManager.strInteractoHelpPoop;
            count = 1;
        }
        else
        {
            if (GetPoopStatus() == NetSyncManagerPoop.PoopStatus.Free)
            {
                count = 0;
            }
            else
            {
                strings[0] = InteractoGlobalManager.strInteractoHelpPoopFull;
                count = 1;
            }
        }
    }
    /// <summary>
    /// While any GUI is open, nothing here is interactive.
    /// </summary>
    public override bool IsInteractive()
    {
        if (!GUIManager.isGUIActive)
        {
            return CanInteract();
        }
        return false;
    }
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
    /// Only hideout spots go over the wire, in 24 bits: 10 for poopID, 10 for the interior code and
    /// 4 for the hideout. Values must stay below 1024, 1024 and 16. Deserialize reads the fields in
    /// this same order.
    /// </summary>
    public override void Serialize(ref BitWriter bw, bool isMainThread)
    {
        if (!isFromHO())
        {
            Debug.LogError("Poopplace nelze serializovat jako HOInteracto");
            return;
        }
        bw.WriteBits(10, poopID);
        bw.WriteBits(10, HO_interiorCodeID);
        bw.WriteBits(4, HO_hideout.hideoutID);
    }
    /// <summary>
    /// The spot is resolved through its hideout's interior model. It is set up only when that model
    /// is a poop place: the ID is pushed into the model's setter, the spot is built into the
    /// hideout, marked available, raises maxPoopplaceHO_ID if higher, and is registered in
    /// poopplacesHO.
    /// </summary>
    public override void Deserialize(ref BitReader br)
    {
        uint poopID = br.ReadBits(10);
        uint interiorCodeID = br.ReadBits(10);
        uint hideoutID = br.ReadBits(4);
        Hideout hideout = NetSyncManagerHideout.Get(hideoutID);

        HideoutInteriorModel model;
        hideout.GetInteriorModel(interiorCodeID, out model);
        if (model.myUseType == HideoutInteriorModel.UseType.Poopplace)
        {
            model.myPoopSetter.poopID = poopID;
            Poopplace poop = (Poopplace)model.myPoopSetter.GetInteracto();
            poop.HO_OnBuild(hideout);
            poop.SetIsAvailable(true);
            if (poopID > NetSyncManagerPoop.Instance.maxPoopplaceHO_ID)
            {
                NetSyncManagerPoop.Instance.maxPoopplaceHO_ID = poopID;
            }
            NetSyncManagerPoop.Instance.poopplacesHO.Add(poop.poopID, poop);                
        }
    }
    /// <summary>
    /// NetSyncManagerPoop is notified on entry and exit so the in-area player list is kept up to
    /// date.
    /// </summary>
    public override void InInteractiveArea()
    {
        inArea = true;
        NetSyncManagerPoop.Instance.Action_AddInAreaPlayer(this);
    }
    public override void OutOfInteractiveArea()
    {
        inArea = false;
        NetSyncManagerPoop.Instance.Action_DeleteInAreaPlayer(this);
    }
    /// <summary>
    /// The leading true is what LoadToHO reads as its presence flag. The six trailing false values
    /// fill the b1 to b6 slots, so the record layout must match LoadToHO exactly.
    /// </summary>
    public void SaveToHO(BinaryFormatter bf, FileStream stream)
    {
        bf.Serialize(stream, true);
        bf.Serialize(stream, poopID);
        bf.Serialize(stream, HO_interiorCodeID);
        bf.Serialize(stream, HO_height);
        bf.Serialize(stream, HO_hideout.hideoutID);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
    }
    /// <summary>
    /// When the leading flag is false, nothing more of the record is read. The six trailing bools
    /// are read before the model check, so the stream ends at the next record whatever the model
    /// type.
    /// </summary>
    public static void LoadToHO(BinaryFormatter bf, FileStream stream)
    {
        bool isAvailable = (bool)bf.Deserialize(stream);
        if (isAvailable)
        {
            uint priID = (uint)bf.Deserialize(stream);
            uint priInteriorCodeID = (uint)bf.Deserialize(stream);
            float hei = (float)bf.Deserialize(stream);
            uint hideoutID = (uint)bf.Deserialize(stream);
            Hideout hideout = NetSyncManagerHideout.Get(hideoutID);

            bool b1 = (bool)bf.Deserialize(stream);
            bool b2 = (bool)bf.Deserialize(stream);
            bool b3 = (bool)bf.Deserialize(stream);
            bool b4 = (bool)bf.Deserialize(stream);
            bool b5 = (bool)bf.Deserialize(stream);
            bool b6 = (bool)bf.Deserialize(stream);

            HideoutInteriorModel model;
            hideout.GetInteriorModel(priInteriorCodeID, out model);
            if (model.myUseType == HideoutInteriorModel.UseType.Poopplace)
            {
                model.myPoopSetter.poopID = priID;
                Poopplace poop = (Poopplace)model.myPoopSetter.GetInteracto();
                poop.HO_OnBuild(hideout);
                poop.SetIsAvailable(true);
                if (priID > NetSyncManagerPoop.Instance.maxPoopplaceHO_ID)
                {
                    NetSyncManagerPoop.Instance.maxPoopplaceHO_ID = priID;
                }
                NetSyncManagerPoop.Instance.poopplacesHO.Add(poop.poopID, poop);
            }
        }
    }
} //end of class
