/*
 * Builds the poop-place interacto for a hideout interior object and links itself to the interior
 * model on editor reset.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class HO_PoopPlaceDataSetter : HO_BaseDataSetter
{
    public uint poopID;
    public override BaseInteracto GetInteracto()
    {
        // A null result means no entry exists yet, so a fresh Poopplace is created; either way
        // every field below is overwritten before BaseInit and SetMyPositions run.
        var _inter = NetSyncManagerPoop.Get(true, poopID);
        if (_inter == null)
        {
            _inter = new Poopplace();
        }
        _inter.fromHO = true;
        _inter.actualPosition = gameObject.transform.position;
        _inter.HO_hideout = myHOModel.actHideout;
        _inter.HO_interiorCodeID = interiorCodeID;
        _inter.inAreaPlayers = new List<SteamNetworkPlayer>();
        _inter.HO_height = GetComponent<MeshRenderer>().bounds.size.y;
        _inter.myGameObject = gameObject;
        _inter.poopID = poopID;
        _inter.BaseInit();
        _inter.SetMyPositions();
        return _inter;
    }
    /// <summary>
    /// Needs a HideoutInteriorModel on the same object and registers this setter as its poop
    /// setter.
    /// </summary>
    private void Reset()
    {
        myHOModel = GetComponent<HideoutInteriorModel>();
        myHOModel.OnReset();
        myHOModel.myPoopSetter = this;
    }
}
