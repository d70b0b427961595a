/*
 * Builds the RestplaceNormal interacto for a hideout interior object and registers itself with the
 * interior model on editor reset. RestplaceNormal.Deserialize and LoadToHO set restID on this
 * setter before calling GetInteracto, so the built rest carries the restored ID.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class HO_RestDataSetter : HO_BaseDataSetter
{
    public uint restID;
    public CharacterBuff.BuffType myBuffType;

    public override BaseInteracto GetInteracto()
    {
        // Reuses the rest NetSyncManagerRest already holds for restID, otherwise creates one.
        var newRest = NetSyncManagerRest.Get(true, restID);
        if (newRest == null)
        {
            newRest = new RestplaceNormal();
        }
        newRest.fromHO = true;
        newRest.actualPosition = gameObject.transform.position;
        newRest.HO_hideout = myHOModel.actHideout;
        newRest.HO_interiorCodeID = interiorCodeID;
        newRest.inAreaPlayers = new List<SteamNetworkPlayer>();
        newRest.HO_height = GetComponent<MeshRenderer>().bounds.size.y;
        newRest.myGameObject = gameObject;
        newRest.restID = restID;
        newRest.myBuffType = myBuffType;
        // These run last because SetMyPositions reads the fromHO, actualPosition and HO_height
        // values set above.
        newRest.BaseInit();
        newRest.SetMyPositions();
        return newRest;
    }
    private void Reset()
    {
        myHOModel = GetComponent<HideoutInteriorModel>();
        myHOModel.OnReset();
        myHOModel.myRestSetter = this;
    }
}
