/*
 * Carries one placed hideout interior item between server and clients. Load fills it from the
 * placing player's raycast hit and current hideout rotation, and AddUseTypeID_OnServer hands out
 * the server-owned interior code and use-type ID. Serialize and Deserialize pack it into a fixed
 * bit layout. Interior codes come from NetSyncManagerHideout, restplace IDs from
 * NetSyncManagerRest's free list or count, and fireplace IDs from NetSyncManagerFireplace's
 * counter, so every server-side assignment consumes an ID. BitCountForUseType must match on both
 * ends, which is why Deserialize derives it from the use type instead of reading it.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

public class DataBuildItemHolder
{
    public SteamNetId netId;

    public uint hideoutID;
    public Vector3 position;

    public uint myCodeinterior;

    public uint codeInteriorParent;

    public float rotationY;

    /// <summary>
    /// Width in bits of useTypeID on the wire: 1 for Nothing, 10 for Restplace (0–1023), 8 for
    /// Fireplace (0–255). It is not itself serialized.
    /// </summary>
    public int BitCountForUseType;

    public HideoutInteriorModel.UseType myUseType;
    public uint useTypeID;

    public void Load(SteamNetworkPlayer _player, Hideout _hide, RaycastHit _hit, HideoutInteriorModel hideModel, bool isServer)
    {
        netId = _player.netId;

        myUseType = hideModel.myUseType;
        

        hideoutID = _hide.hideoutID;
        // Fills position and codeInteriorParent through out parameters from the hit, taken
        // relative to the player's head transform.
        NetSyncManagerHideout.HitWithInterior(_hide, _player.GetHeadTransform(), _hit, out position, out codeInteriorParent);
        // Only the server allocates codes. Elsewhere, myCodeinterior and useTypeID keep their
        // prior values until AddUseTypeID_OnServer runs on the server.
        if (isServer)
        {
            myCodeinterior = NetSyncManagerHideout.GetNextCodeId(_hide);
        }


        rotationY = _player.data.myHideoutData.changeRotationY;

        switch (myUseType)
        {
            case HideoutInteriorModel.UseType.Nothing:
                if (isServer) useTypeID = 0;
                BitCountForUseType = 1;
                break;
            case HideoutInteriorModel.UseType.Restplace:


                if (isServer)
                {
                    // Freed restplace IDs are reused first. With the list [4, 7] the ID is 4 and
                    // the list becomes [7]; with an empty list and 3 restplaces the ID is 3.
                    if (NetSyncManagerRest.Instance.NextRestplaceHO_IDs.Count == 0)
                        useTypeID = (uint)NetSyncManagerRest.Instance.restplacesHO.Count;
                    else
                    {
                        useTypeID = NetSyncManagerRest.Instance.NextRestplaceHO_IDs[0];
                        NetSyncManagerRest.Instance.NextRestplaceHO_IDs.RemoveAt(0);
                    }
                }

                BitCountForUseType = 10;
                break;
            case HideoutInteriorModel.UseType.Fireplace:

                if (isServer)
                {
                    // Post-increment counter: if maxFireplaceID is 5, this item gets 5 and the
                    // next one gets 6.
                    useTypeID = NetSyncManagerFireplace.Instance.maxFireplaceID;
                    NetSyncManagerFireplace.Instance.maxFireplaceID++;
                }


                BitCountForUseType = 8;
                break;
            default:
                break;
        }
        
    }

    public void AddUseTypeID_OnServer(Hideout hideout)
    {
        // Repeats Load's server-side allocation, consuming IDs the same way, for a holder that
        // arrived without them. BitCountForUseType is not touched here.
        myCodeinterior = NetSyncManagerHideout.GetNextCodeId(hideout);
        switch (myUseType)
        {
            case HideoutInteriorModel.UseType.Nothing:
                useTypeID = 0;
                break;
            case HideoutInteriorModel.UseType.Restplace:


                if (NetSyncManagerRest.Instance.NextRestplaceHO_IDs.Count == 0)
                    useTypeID = (uint)NetSyncManagerRest.Instance.restplacesHO.Count;
                else
                {
                    useTypeID = NetSyncManagerRest.Instance.NextRestplaceHO_IDs[0];
                    NetSyncManagerRest.Instance.NextRestplaceHO_IDs.RemoveAt(0);
                }

                break;
            case HideoutInteriorModel.UseType.Fireplace:

                useTypeID = NetSyncManagerFireplace.Instance.maxFireplaceID;
                NetSyncManagerFireplace.Instance.maxFireplaceID++;


                break;
            default:
                break;
        }
    }

    public void Serialize(BitWriter bw)
    {
        bw.Write(netId);
        // Field order and widths must mirror Deserialize exactly. The 5-bit field gives hideoutID
        // a range of 0–31, and the 10-bit fields give interior codes a range of 0–1023.
        bw.WriteBits(5, hideoutID);
        bw.WriteHideoutBasedPosition(ref position);
        bw.WriteBits(10, myCodeinterior);
        bw.WriteBits(10, codeInteriorParent);

        bw.WriteHideoutRotationY(rotationY);

        bw.WriteBits(2, (uint)myUseType);
        bw.WriteBits(BitCountForUseType, useTypeID);
    }

    public void Deserialize(BitReader br)
    {
        netId = br.ReadNetId();

        hideoutID = br.ReadBits(5);
        br.ReadHideoutBasedPosition(ref position);
        myCodeinterior = br.ReadBits(10);
        codeInteriorParent = br.ReadBits(10);
        rotationY = br.ReadHideoutRotationY();
        myUseType = (HideoutInteriorModel.UseType)br.ReadBits(2);
        // Recomputes from the type just read the width Serialize used for useTypeID. The default
        // case keeps whatever BitCountForUseType already held.
        switch (myUseType)
        {
            case HideoutInteriorModel.UseType.Nothing:
                BitCountForUseType = 1;
                break;
            case HideoutInteriorModel.UseType.Restplace:
                BitCountForUseType = 10;
                break;
            case HideoutInteriorModel.UseType.Fireplace:
                BitCountForUseType = 8;
                break;
            default:
                break;
        }

        useTypeID = br.ReadBits(BitCountForUseType);
    }

    public string GetString()
    {
        return "dataholder position = (" + position.x + "," + position.y + "," + position.z+",)  code="+myCodeinterior+" codeParent="+codeInteriorParent + "  angleY =" + rotationY+" usetypeid="+useTypeID;
    }
}
