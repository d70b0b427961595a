/*
 * Keeps every hideout's stash, built interiors, behaviours and in-progress placing or moving of
 * interiors in step across Steam peer-to-peer players, with the server as the authority. Each
 * Action_ method is a local entry point. On the server it validates the request, applies it under
 * the hideout's threadLock and broadcasts a ToClient message. On a client it checks the same
 * preconditions and sends a ToServer request instead. OnServerHideoutMsg and OnClientHideoutMsg
 * read a 10-bit HideoutMsgType id and dispatch to handlers that change hideout data inline but
 * queue scene, GUI and inventory work as delegates on SyncOperationsQueue. Players holding a
 * component are tracked in actualBuildingPlayers, which OnUpdate raycasts for each frame and
 * SerializeAllHideouts sends with full hideout state, while SaveHideouts and LoadHideouts write
 * hideouts to disk in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Steamworks;
using UnityEngine;
using UnityEngine.Networking;

public class NetSyncManagerHideout : MonoBehaviour
{
    /// <summary>
    /// Shortcut to the local player's held interior, the piece being placed or moved. It is null
    /// when the local player is not building or relocating. Player_StartMoveMyComponent sets it and
    /// Player_RestartMyComponent clears it, so any method that needs its id or model must read it
    /// before calling the restart.
    /// </summary>
    public static HideoutInterior myComponent
    {
        get
        {
            return SteamP2PManager.activeManager.LocalPlayer.data.myHideoutData.myComponent;
        }
        set
        {
            SteamP2PManager.activeManager.LocalPlayer.data.myHideoutData.myComponent = value;
        }
    }

    /// <summary>
    /// Must run before any other member, because the static helpers reach the manager through
    /// Instance. It also builds the allHideouts lookup that every handler uses to turn a 5-bit wire
    /// id back into a Hideout.
    /// </summary>
    public void OnAwake()
    {
        NetSyncManagerHideout.Instance = this;
        // Only layers in this mask are hit by the per-frame placement raycast in OnUpdate.
        NetSyncManagerHideout.hideoutLayerMask = 2048;
        int layer = 2;
        int layer2 = 8;
        // Bitwise complement of layers 2 and 8: with layer = 2 and layer2 = 8 the OR is 4 | 256 =
        // 260, so the mask keeps every other layer.
        NetSyncManagerHideout.ignorePlayerRaycast = ~(1 << layer | 1 << layer2);
        List<Hideout> allHideouts = Props_Manager.GetAllHideouts();
        this.allHideouts = new Dictionary<uint, Hideout>();
        for (int i = 0; i < allHideouts.Count; i++)
        {
            // Dictionary.Add throws on a repeated key, so two hideouts sharing a hideoutID stop
            // OnAwake here.
            this.allHideouts.Add(allHideouts[i].hideoutID, allHideouts[i]);
        }
        SteamGameManager.Instance.OnSceneEntered += this.Instance_OnSceneEntered;
        // Runs the scene-0 branch once at start-up, so hideouts begin hidden and reset and the
        // building list begins empty, as after a later return to scene 0.
        this.Instance_OnSceneEntered(0U);
    }

    /// <summary>
    /// Scene 1 shows every hideout. Scene 0 hides and resets them all and forgets who was building.
    /// Any other scene id leaves everything untouched.
    /// </summary>
    private void Instance_OnSceneEntered(uint sceneID)
    {
        if (sceneID == 1U)
        {
            foreach (KeyValuePair<uint, Hideout> keyValuePair in this.allHideouts)
            {
                keyValuePair.Value.gameObject.SetActive(true);
            }
            return;
        }
        if (sceneID != 0U)
        {
            return;
        }
        // Cleared before the hideouts restart, so OnUpdate no longer steers ghost models of
        // interiors that OnRestart has reset.
        this.actualBuildingPlayers.Clear();
        foreach (KeyValuePair<uint, Hideout> keyValuePair2 in this.allHideouts)
        {
            keyValuePair2.Value.gameObject.SetActive(false);
            keyValuePair2.Value.OnRestart();
        }
    }

    /// <summary>
    /// Returns null for an id not in allHideouts, so every network handler checks the result before
    /// locking on it.
    /// </summary>
    public static Hideout Get(uint hideoutID)
    {
        Hideout result;
        NetSyncManagerHideout.Instance.allHideouts.TryGetValue(hideoutID, out result);
        return result;
    }

    /// <summary>
    /// Works out where a placement raycast landed in terms the network can carry. That is a parent
    /// transform, the hit point in the parent's local space, and a 10-bit code naming the parent.
    /// </summary>
    public static Transform HitWithInterior(Hideout hide, Transform fromWhereWasHited, RaycastHit hit, out Vector3 position, out uint codeInteriorParent)
    {
        Transform transform;
        // When the ray struck an already built interior, that interior becomes the parent, which
        // lets pieces sit on top of other pieces.
        HideoutInteriorModel component = hit.collider.GetComponent<HideoutInteriorModel>();
        if (component != null)
        {
            transform = hit.collider.transform;
            codeInteriorParent = component.codeId;
        }
        else
        {
            // Code 0 means the hideout's own PlaceForBuiltInteriors. The finish-relocation
            // handlers test for 0 to pick this parent again, so no built interior should be given
            // code 0.
            transform = hide.PlaceForBuiltInteriors;
            codeInteriorParent = 0U;
        }
        // Local coordinates survive the trip to other peers, who rebuild the world position from
        // their own copy of the same parent.
        position = transform.InverseTransformPoint(hit.point);
        return transform;
    }

    /// <summary>
    /// Writes the full hideout snapshot that DeserializeAllHideouts reads back field for field. The
    /// snapshot holds a 5-bit hideout count, then each hideout's 5-bit id and its own Serialize
    /// data. After that come a 5-bit count of players currently holding a component and, for each,
    /// their net id, creative flag and the optional component.
    /// </summary>
    public static void SerializeAllHideouts(BitWriter bw)
    {
        // Five bits cap the count at 31. Ids and counts above that would be cut to fit, so the
        // reader's loop would run a different number of times.
        bw.WriteBits(5, (uint)NetSyncManagerHideout.Instance.allHideouts.Count);
        foreach (KeyValuePair<uint, Hideout> keyValuePair in NetSyncManagerHideout.Instance.allHideouts)
        {
            Hideout value = keyValuePair.Value;
            // The hideout's threadLock is held while it is written, so no Action_ or handler that
            // takes the same lock can change the hideout mid-write.
            lock (value.threadLock)
            {
                bw.WriteBits(5, keyValuePair.Value.hideoutID);
                keyValuePair.Value.Serialize(bw, false);
            }
        }
        // Building players are sent so that a peer reading the snapshot can show ghost models that
        // are already moving.
        bw.WriteBits(5, (uint)NetSyncManagerHideout.Instance.actualBuildingPlayers.Count);
        for (int i = 0; i < NetSyncManagerHideout.Instance.actualBuildingPlayers.Count; i++)
        {
            SteamNetworkPlayer steamNetworkPlayer = NetSyncManagerHideout.Instance.actualBuildingPlayers[i];
            bw.Write(steamNetworkPlayer.netId);
            bw.Write(steamNetworkPlayer.data.myHideoutData.inCreativeMode);
            // A flag precedes the optional data so the reader knows whether an item and a hideout
            // id follow.
            bool flag = steamNetworkPlayer.data.myHideoutData.myComponent != null;
            bw.Write(flag);
            if (flag)
            {
                BaseItem.SerializeItem(steamNetworkPlayer.data.myHideoutData.myComponent, ref bw, false);
                if (steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).actHideout != null)
                {
                    bw.WriteBits(5, steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).actHideout.hideoutID);
                }
                else
                {
                    // A held component with no actHideout is sent with id 0. On the reader Get(0)
                    // finds nothing unless some hideout really uses id 0, and the player is then
                    // skipped.
                    bw.WriteBits(5, 0);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of SerializeAllHideouts, so each read must match the writer in order and width.
    /// </summary>
    public static void DeserializeAllHideouts(BitReader br)
    {
        // Each listed id is looked up and its hideout reads its own section. Hideouts not listed
        // keep their current state.
        int num = (int)br.ReadBits(5);
        for (int i = 0; i < num; i++)
        {
            uint hideoutID = br.ReadBits(5);
            Hideout hideout = NetSyncManagerHideout.Get(hideoutID);
            hideout.Deserialize(br);
        }
        int num2 = (int)br.ReadBits(5);
        // The list is cleared before it is rebuilt, because Player_StartMoveMyComponent re-adds
        // each player who is still building.
        NetSyncManagerHideout.Instance.actualBuildingPlayers.Clear();
        for (int j = 0; j < num2; j++)
        {
            SteamNetId netID = br.ReadNetId();
            bool inCreativeMode = br.ReadBool();
            bool flag = br.ReadBool();
            Hideout hideout2 = null;
            HideoutInterior hideoutInterior = null;
            if (flag)
            {
                hideoutInterior = (HideoutInterior)BaseItem.DeserializeItem(ref br);
                uint hideoutID2 = br.ReadBits(5);
                hideout2 = NetSyncManagerHideout.Get(hideoutID2);
            }
            SteamNetworkPlayer steamNetworkPlayer = null;
            // Net ids are matched first against the local player, then against each non-local
            // player in turn, and the search stops at the first hit. The same lookup pattern
            // repeats in most ToClient handlers below.
            if (netID == SteamP2PManager.activeManager.LocalPlayer.netId)
            {
                steamNetworkPlayer = SteamP2PManager.activeManager.LocalPlayer;
            }
            else
            {
                for (int k = 0; k < SteamP2PManager.activeManager.NonLocalPlayers.Count; k++)
                {
                    if (netID == SteamP2PManager.activeManager.NonLocalPlayers[k].netId)
                    {
                        steamNetworkPlayer = SteamP2PManager.activeManager.NonLocalPlayers[k];
                        break;
                    }
                }
            }
            // Only players whose component and hideout both came through have their ghost
            // restarted. The others are read to keep the stream aligned and then dropped.
            if (hideout2 != null && hideoutInterior != null)
            {
                NetSyncManagerHideout.Player_StartMoveMyComponent(steamNetworkPlayer, hideout2, hideoutInterior, inCreativeMode);
            }
        }
    }

    /// <summary>
    /// Raises a built interior in the local player's hideout by one stage. The server upgrades at
    /// once and tells everyone with message 27. A client only checks the interior can be upgraded
    /// and that it holds the materials, then asks the server with message 28.
    /// </summary>
    public void Action_WantUpgradeInterior(uint _codeInterior)
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        // Every Action_ method takes the hideout's threadLock, the same lock the network handlers
        // use, so local clicks and incoming messages never change one hideout at the same moment.
        lock (myHideout.threadLock)
        {
            // SteamP2PManager.isServer splits every Action_ method. The server branch changes
            // state and broadcasts. The client branch only sends a request and waits for the
            // server's reply to change anything.
            if (SteamP2PManager.isServer)
            {
                HideoutInteriorModel hideoutInteriorModel;
                if (myHideout.GetInteriorModel(_codeInterior, out hideoutInteriorModel))
                {
                    if (!hideoutInteriorModel.isMoving)
                    {
                        HideoutInterior hideoutInterior;
                        myHideout.builtInteriors.TryGetValue(_codeInterior, out hideoutInterior);
                        // An interior that is being moved, that has no entry in builtInteriors or
                        // that reports it cannot be upgraded is left alone, and nothing is sent.
                        if (hideoutInterior == null || !hideoutInterior.CanBeUpgraded())
                        {
                            return;
                        }
                        // The true argument marks the upgrade as the local player's own. If
                        // UpgradeFromHideout reports failure, nothing is broadcast, so peers only
                        // learn of upgrades that took effect.
                        if (!hideoutInterior.UpgradeFromHideout(myHideout, true, hideoutInterior.actualStage + 1))
                        {
                            return;
                        }
                        // Messages from Action_ methods use the SyncNetWriter and SyncBw pair. The
                        // pattern is StartMessage, the bit fields, then WriteToNetworkWriter to
                        // copy the bits over before SendWriter. Bits written after
                        // WriteToNetworkWriter would not be sent.
                        SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                        BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                        syncNetWriter.StartMessage(MsgType.Hideout);
                        // Every hideout message starts with a 10-bit HideoutMsgType id followed,
                        // in most cases, by the 5-bit hideout id.
                        syncBw.WriteBits(10, 27U);
                        syncBw.WriteBits(5, myHideout.hideoutID);
                        syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                        syncBw.WriteBits(10, _codeInterior);
                        // The new stage is sent with the server's own net id so each receiver can
                        // tell whose upgrade it was.
                        hideoutInterior.WriteActualStage(ref syncBw);
                        syncBw.WriteToNetworkWriter(syncNetWriter);
                        // Reliable send to all non-local players. The server has already applied
                        // the upgrade, so it is not told again.
                        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                    }
                }
            }
            else
            {
                HideoutInteriorModel hideoutInteriorModel2;
                if (myHideout.GetInteriorModel(_codeInterior, out hideoutInteriorModel2))
                {
                    if (!hideoutInteriorModel2.isMoving)
                    {
                        HideoutInterior hideoutInterior2;
                        myHideout.builtInteriors.TryGetValue(_codeInterior, out hideoutInterior2);
                        if (hideoutInterior2 == null || !hideoutInterior2.CanBeUpgraded())
                        {
                            return;
                        }
                        // Only the client side checks materials here. The server handler for
                        // message 28 goes by CanBeUpgraded alone.
                        if (!Character.HaveMaterialForUpgrade(hideoutInterior2))
                        {
                            return;
                        }
                        SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                        BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                        syncNetWriter2.StartMessage(MsgType.Hideout);
                        // The request carries only the hideout id and the 10-bit interior code.
                        // The sender is identified on the server from the message's Steam id.
                        syncBw2.WriteBits(10, 28U);
                        syncBw2.WriteBits(5, myHideout.hideoutID);
                        syncBw2.WriteBits(10, _codeInterior);
                        syncBw2.WriteToNetworkWriter(syncNetWriter2);
                        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Puts an item into the local player's hideout stash. wasUsedForBuilding marks an item that
    /// comes back from a cancelled placement, so peers also stop that player's ghost.
    /// deleteItemFromInventory with sourceSlotId takes one item from that inventory slot once the
    /// item is accepted.
    /// </summary>
    public void Action_Stash_AddItem(BaseItem _item, bool wasUsedForBuilding, bool deleteItemFromInventory = false, uint sourceSlotId = 0U)
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            HideoutStash stash = myHideout.stash;
            // The room check runs on both sides before anything is changed, so a full stash leaves
            // the inventory untouched.
            if (!stash.IsEnoughPlaceForItem(_item))
            {
                return;
            }
            if (SteamP2PManager.isServer)
            {
                // The server adds the item and refreshes the stash slots with the item passed as
                // the added one.
                stash.AddItem(_item, true);
                stash.ActualizeSlots(true, myHideout, _item, null);
                // The inventory item is removed only after the stash accepted the copy, so the
                // item is never lost between the two stores.
                if (deleteItemFromInventory)
                {
                    Character.RemoveItemByIndex(sourceSlotId, 1, true);
                }
                SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter.StartMessage(MsgType.Hideout);
                syncBw.WriteBits(10, 1U);
                syncBw.WriteBits(5, myHideout.hideoutID);
                BaseItem.SerializeItem(_item, ref syncBw, true);
                // When wasUsedForBuilding is true, the acting player's net id follows.
                // OnClient_Stash_AddItem reads it only in that case, so the flag and the id must
                // stay together.
                syncBw.Write(wasUsedForBuilding);
                if (wasUsedForBuilding)
                {
                    syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                }
                syncBw.WriteToNetworkWriter(syncNetWriter);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
            }
            else
            {
                // A client refreshes its slot view and drops the inventory item at once, but the
                // stash itself gains the item only when the server's message 1 arrives.
                stash.ActualizeSlots(true, myHideout, null, null);
                if (deleteItemFromInventory)
                {
                    Character.RemoveItemByIndex(sourceSlotId, 1, true);
                }
                SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter2.StartMessage(MsgType.Hideout);
                // Message 2 carries no net id. The server learns the sender from the Steam message
                // and decides wasUsedForBuilding for itself when it replies.
                syncBw2.WriteBits(10, 2U);
                syncBw2.WriteBits(5, myHideout.hideoutID);
                BaseItem.SerializeItem(_item, ref syncBw2, true);
                syncBw2.Write(wasUsedForBuilding);
                syncBw2.WriteToNetworkWriter(syncNetWriter2);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Takes the item in slot slotID out of the stash and into the player's inventory. Both sides
    /// first require room in the inventory and a successful stash removal at that slot index.
    /// </summary>
    public void Action_Stash_DeleteItem(BaseItem _item, uint slotID)
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            HideoutStash stash = myHideout.stash;
            if (SteamP2PManager.isServer)
            {
                int index = (int)slotID;
                // The && stops before RemoveItem when the inventory is full, so a full inventory
                // leaves the stash unchanged.
                if (Character.IsEnoughPlaceForItem(_item) && stash.RemoveItem(_item, index))
                {
                    // The server moves the item to its own inventory directly. Peers then get
                    // message 3 with the slot and item so their stash copies remove it too.
                    Character.AddItemToInventory(_item);
                    stash.ActualizeSlots(true, myHideout, null, _item);
                    SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter.StartMessage(MsgType.Hideout);
                    syncBw.WriteBits(10, 3U);
                    syncBw.WriteBits(5, myHideout.hideoutID);
                    syncBw.WriteBits(10, slotID);
                    BaseItem.SerializeItem(_item, ref syncBw, true);
                    syncBw.WriteToNetworkWriter(syncNetWriter);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                }
            }
            else
            {
                // A client removes the item from its stash copy before the server answers. Its
                // inventory gains the item only when the server replies with message 9 and
                // OnClient_Stash_ReturnItem runs.
                int index2 = (int)slotID;
                if (Character.IsEnoughPlaceForItem(_item) && stash.RemoveItem(_item, index2))
                {
                    stash.ActualizeSlots(true, myHideout, null, _item);
                    SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter2.StartMessage(MsgType.Hideout);
                    // Message 4 sends the slot in 10 bits, which allows indices 0 to 1023, and the
                    // serialized item so the server can check the slot still holds it.
                    syncBw2.WriteBits(10, 4U);
                    syncBw2.WriteBits(5, myHideout.hideoutID);
                    syncBw2.WriteBits(10, slotID);
                    BaseItem.SerializeItem(_item, ref syncBw2, true);
                    syncBw2.WriteToNetworkWriter(syncNetWriter2);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Hands out codes for built interiors, and freed codes are reused before new ones. With
    /// nextCodeIds empty and 4 interiors built, the result is 5. With nextCodeIds holding 3 and 7,
    /// the result is 3 and 7 stays queued. Codes therefore start at 1, keeping 0 for the hideout
    /// itself as HitWithInterior expects, and they must fit the 10-bit wire field.
    /// </summary>
    public static uint GetNextCodeId(Hideout hideout)
    {
        if (hideout.nextCodeIds.Count == 0)
        {
            return (uint)(hideout.builtInteriors.Count + 1);
        }
        uint result = hideout.nextCodeIds[0];
        hideout.nextCodeIds.RemoveAt(0);
        return result;
    }

    /// <summary>
    /// Gives a player a component to place or move and begins its ghost movement. The same call
    /// serves new building, where _inCreativeMode is true, and relocation of an existing interior,
    /// where it is false.
    /// </summary>
    public static void Player_StartMoveMyComponent(SteamNetworkPlayer player, Hideout _hide, HideoutInterior _myComponent, bool _inCreativeMode)
    {
        player.data.myHideoutData.myComponent = _myComponent;
        player.data.myHideoutData.inCreativeMode = _inCreativeMode;
        HideoutInteriorModel model = _myComponent.GetModel(null);
        model.StartMove(_hide, _inCreativeMode);
        // The player's rotation starts from the model's current facing, so a moved interior keeps
        // its angle until the player turns it with ChangeRotation.
        player.data.myHideoutData.changeRotationY = model.RotationY;
        // Joining actualBuildingPlayers is what makes OnUpdate move this player's ghost and what
        // puts the player into SerializeAllHideouts.
        NetSyncManagerHideout.Instance.AddBuildingPlayer(player);
    }

    /// <summary>
    /// Ends a player's building or relocation. wantDeleteModel is true only when the ghost should
    /// vanish, as after a cancelled placement. After a build or relocation the model is now part of
    /// the hideout and must survive, so false is passed.
    /// </summary>
    public static void Player_RestartMyComponent(SteamNetworkPlayer player, bool wantDeleteModel)
    {
        // DestroyImmediate removes the GameObject within this call instead of at the end of the
        // frame, so nothing later this frame finds the discarded ghost.
        if (wantDeleteModel && player.data.myHideoutData.myComponent != null && player.data.myHideoutData.myComponent.ActualModel != null)
        {
            UnityEngine.Object.DestroyImmediate(player.data.myHideoutData.myComponent.ActualModel.gameObject);
        }
        // myComponent is cleared here, so callers that still need the component capture it into a
        // local first, as the relocation and build handlers do.
        player.data.myHideoutData.myComponent = null;
        NetSyncManagerHideout.Instance.DeleteBuildingPlayer(player.netId);
    }

    /// <summary>
    /// Opens the behaviour-choice window, but only while the local player is inside a hideout.
    /// </summary>
    public void Action_WantBehaviours()
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        GUIManager.CreateGUIHideoutBehaviour();
    }

    /// <summary>
    /// Adds behaviour id to the local hideout's list. The list index the behaviour goes into
    /// travels with the request so the server can reject an index that is already filled.
    /// </summary>
    public void Action_WantChooseBehaviour(uint id)
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            // HasFreeBehaviours gates both branches. When it is false, nothing is sent.
            if (myHideout.HasFreeBehaviours())
            {
                if (SteamP2PManager.isServer)
                {
                    // The index is the count before Add. With two behaviours already chosen, the
                    // new one is index 2.
                    uint num = (uint)myHideout.hideoutBehaviours.Count;
                    myHideout.hideoutBehaviours.Add(id);
                    myHideout.ActualizeBehaviourResult();
                    HUDMainManager.Instance.HO_BehaviourTree.Actualize();
                    GUIManager.GUIHideoutBehaviour.WantCloseGUI();
                    SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter.StartMessage(MsgType.Hideout);
                    syncBw.WriteBits(10, 25U);
                    syncBw.WriteBits(5, myHideout.hideoutID);
                    // Index and encoded id each take 3 bits, 0 to 7, so at most eight behaviours
                    // per hideout can be described on the wire.
                    syncBw.WriteBits(3, num);
                    // EncodeBehaviorId shifts ids down by one, so ids 1 to 8 fit the 3-bit field
                    // as 0 to 7.
                    syncBw.WriteBits(3, this.EncodeBehaviorId(id));
                    syncBw.WriteToNetworkWriter(syncNetWriter);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                }
                else
                {
                    SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter2.StartMessage(MsgType.Hideout);
                    syncBw2.WriteBits(10, 26U);
                    syncBw2.WriteBits(5, myHideout.hideoutID);
                    // A client sends its current count as the index it expects to fill.
                    // OnServer_ChangeBehaviour compares it against its own list.
                    syncBw2.WriteBits(3, (uint)myHideout.hideoutBehaviours.Count);
                    syncBw2.WriteBits(3, this.EncodeBehaviorId(id));
                    syncBw2.WriteToNetworkWriter(syncNetWriter2);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Begins placing an interior taken from the inventory or the hideout stash. On the server the
    /// piece is taken from the stash at once and the ghost starts moving. A client sends message 11
    /// and its ghost appears only when the server's message 10 comes back.
    /// </summary>
    public void Action_WantStartBuilding(HideoutInterior item, Character.TypeOfRepository source)
    {
        if (item == null)
        {
            return;
        }
        // A single-count copy is used, so the item passed in is never changed and stash removal
        // asks for exactly one piece.
        HideoutInterior hideoutInterior = (HideoutInterior)item.Clone(true);
        hideoutInterior.actualStockCount = 1;
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        // Requests are ignored while the decoration item table is animating.
        if (GUIManager.GUIDecorate.itemTable.inAnimation)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            // A hideout whose actualSpace has reached maxSpace cannot take another interior, so
            // building does not start.
            if (myHideout.actualSpace >= myHideout.maxSpace)
            {
                return;
            }
            if (SteamP2PManager.isServer)
            {
                // Only stash items leave their store at the start. Inventory items stay in the
                // inventory until Action_WantBuildItem or OnClient_BuildItem removes them when the
                // piece is built, so a cancel has nothing to give back to the inventory.
                if (source == Character.TypeOfRepository.HideoutStash)
                {
                    HideoutStash stash = myHideout.stash;
                    // RemoveItem with -1 as the slot index is used for both the server's and the
                    // handlers' stash removals. If removal fails, the method returns before any
                    // state or message changes.
                    if (stash.RemoveItem(hideoutInterior, -1))
                    {
                        stash.ActualizeSlots(true, myHideout, null, hideoutInterior);
                    }
                    else
                    {
                        return;
                    }
                }
                // Remembered so that build and cancel later know whether to take from the
                // inventory or to return the piece to the stash.
                this.building_SourceOfItem = source;
                // The ghost gets yet another clone, separate from the one taken from the stash.
                HideoutInterior hideoutInterior2 = (HideoutInterior)hideoutInterior.Clone(true);
                NetSyncManagerHideout.Player_StartMoveMyComponent(SteamP2PManager.activeManager.LocalPlayer, myHideout, hideoutInterior2, true);
                GUIManager.GUIDecorate.SetBuildingMode();
                SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter.StartMessage(MsgType.Hideout);
                syncBw.WriteBits(10, 10U);
                syncBw.WriteBits(5, myHideout.hideoutID);
                // The source needs one bit, as BITCOUNT_FORSOURCE states, so TypeOfRepository
                // values are expected to be 0 or 1.
                syncBw.WriteBits(1, (uint)source);
                // The item id takes 11 bits, so ids from 0 to 2047 can be sent. Receivers rebuild
                // the piece with HideoutInterior.GetItem from the id and stage.
                syncBw.WriteBits(11, hideoutInterior2.id);
                hideoutInterior2.WriteActualStage(ref syncBw);
                syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                syncBw.WriteToNetworkWriter(syncNetWriter);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
            }
            else
            {
                // A client records the source right away, because the build and cancel calls that
                // follow read it before any reply is needed.
                this.building_SourceOfItem = source;
                SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter2.StartMessage(MsgType.Hideout);
                syncBw2.WriteBits(10, 11U);
                syncBw2.WriteBits(5, myHideout.hideoutID);
                syncBw2.WriteBits(1, (uint)source);
                // The client sends the caller's item id and stage, not the clone's. Only the stock
                // count was changed on the clone, so both carry the same values.
                syncBw2.WriteBits(11, item.id);
                item.WriteActualStage(ref syncBw2);
                syncBw2.WriteToNetworkWriter(syncNetWriter2);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Places the held component at the point last recorded in the local player's _hit. The server
    /// builds at once and broadcasts message 12. A client sends message 13 and finishes building
    /// when the server's message 14 returns.
    /// </summary>
    public void Action_WantBuildItem()
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        if (GUIManager.GUIDecorate.itemTable.inAnimation)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            if (SteamP2PManager.isServer)
            {
                // A server whose hideout filled up since building began cancels the placement and
                // shows the hideout-full notice instead of building.
                if (myHideout.actualSpace >= myHideout.maxSpace)
                {
                    this.Action_WantCancelBuilding();
                    BigNotificationManager.ShowText("BigNotif_HO_Building_HideoutIsFull", StringsManager.Get("BigNotif_HO_Building_HideoutIsFull"));
                    return;
                }
                GUIManager.GUIDecorate.SetChoosingMode();
                // For inventory-sourced pieces the last inventory entry equal to the held
                // component is removed now. FindLastIndex returns -1 when none matches, and that
                // value is cast to uint before it is passed on.
                if (this.building_SourceOfItem == Character.TypeOfRepository.Inventory)
                {
                    Character.RemoveItemByIndex((uint)Character.Inventory.FindLastIndex(item => HideoutInterior.Equals(item as HideoutInterior, NetSyncManagerHideout.myComponent)), 1, true);
                }
                // myDataHolder gathers the player, hideout, hit and model into the placement
                // record that BuildItemToHideout uses and that is serialized for peers. It must be
                // loaded before the restart below clears myComponent.
                this.myDataHolder.Load(SteamP2PManager.activeManager.LocalPlayer, myHideout, SteamP2PManager.activeManager.LocalPlayer.data.myHideoutData._hit, NetSyncManagerHideout.myComponent.GetModel(null), true);
                myHideout.BuildItemToHideout(NetSyncManagerHideout.myComponent, this.myDataHolder);
                // The model is kept, because after BuildItemToHideout it is the built interior,
                // not a ghost.
                NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, false);
                SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter.StartMessage(MsgType.Hideout);
                syncBw.WriteBits(10, 12U);
                // Message 12 carries the whole holder, so peers can rebuild the same placement
                // with OnClient_OtherBuildItem.
                this.myDataHolder.Serialize(syncBw);
                syncBw.WriteToNetworkWriter(syncNetWriter);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
            }
            else
            {
                // A client fills myDataHolder now and keeps it. OnClient_BuildItem reuses this
                // same instance when the server replies, so it must not be loaded again in
                // between.
                this.myDataHolder.Load(SteamP2PManager.activeManager.LocalPlayer, myHideout, SteamP2PManager.activeManager.LocalPlayer.data.myHideoutData._hit, NetSyncManagerHideout.myComponent.GetModel(null), false);
                SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter2.StartMessage(MsgType.Hideout);
                syncBw2.WriteBits(10, 13U);
                this.myDataHolder.Serialize(syncBw2);
                // The source bit is appended after the holder. OnServer_BuildItem reads it only
                // when the hideout turns out to be full.
                syncBw2.WriteBits(1, (uint)this.building_SourceOfItem);
                syncBw2.WriteToNetworkWriter(syncNetWriter2);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Drops the held piece without building it. A piece taken from the stash goes back to the
    /// stash when there is room. Otherwise peers are told with message 16 to drop the player's
    /// ghost.
    /// </summary>
    public void Action_WantCancelBuilding()
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            if (SteamP2PManager.isServer)
            {
                // A fresh item is made from the held component's id before
                // Player_RestartMyComponent clears myComponent. Swapping these two lines would
                // read a null component.
                BaseItem item = ItemDatabase.GetItem(NetSyncManagerHideout.myComponent.id, 1);
                NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, true);
                GUIManager.GUIDecorate.SetNeutralMode();
                // Returning through Action_Stash_AddItem with wasUsedForBuilding true lets the
                // stash message itself tell peers to drop this player's ghost, so no separate
                // message 16 is sent in that case.
                if (this.building_SourceOfItem == Character.TypeOfRepository.HideoutStash && myHideout.stash.IsEnoughPlaceForItem(item))
                {
                    this.Action_Stash_AddItem(item, true, false, 0U);
                }
                else
                {
                    // Inventory pieces were never removed at start, and a full stash cannot take
                    // the piece back, so only the ghost is dropped.
                    SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter.StartMessage(MsgType.Hideout);
                    syncBw.WriteBits(10, 16U);
                    syncBw.WriteBits(5, myHideout.hideoutID);
                    syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                    syncBw.WriteToNetworkWriter(syncNetWriter);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                }
            }
            else
            {
                // A client keeps its ghost here. It is removed when the server's reply arrives,
                // through OnClient_Stash_AddItem for a stash return or through
                // OnClient_CancelBuilding after message 15.
                BaseItem item2 = ItemDatabase.GetItem(NetSyncManagerHideout.myComponent.id, 1);
                if (this.building_SourceOfItem == Character.TypeOfRepository.HideoutStash && myHideout.stash.IsEnoughPlaceForItem(item2))
                {
                    this.Action_Stash_AddItem(item2, true, false, 0U);
                }
                else
                {
                    SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter2.StartMessage(MsgType.Hideout);
                    // Message 15 sends just the hideout id. The server fills in the sender's net
                    // id when it broadcasts message 16.
                    syncBw2.WriteBits(10, 15U);
                    syncBw2.WriteBits(5, myHideout.hideoutID);
                    syncBw2.WriteToNetworkWriter(syncNetWriter2);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Takes a built interior out of the local hideout. The server removes it and broadcasts
    /// message 17 with the acting player. A client sends message 18 and waits.
    /// </summary>
    public void Action_WantRemoveItem(uint _codeInterior)
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            if (SteamP2PManager.isServer)
            {
                HideoutInteriorModel hmodel;
                // The interior must exist, must not be moving, and Hideout.RemoveItem must report
                // success. The && order means RemoveItem runs only on interiors that passed the
                // first two checks.
                if (myHideout.GetInteriorModel(_codeInterior, out hmodel) && !hmodel.isMoving && myHideout.RemoveItem(hmodel, true, true))
                {
                    // Also clears any component the server's own player was holding.
                    NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, false);
                    SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter.StartMessage(MsgType.Hideout);
                    syncBw.WriteBits(10, 17U);
                    syncBw.WriteBits(5, myHideout.hideoutID);
                    syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                    syncBw.WriteBits(10, _codeInterior);
                    syncBw.WriteToNetworkWriter(syncNetWriter);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                }
            }
            else
            {
                // A client checks the same first two conditions locally before asking, so requests
                // for moving or missing interiors are never sent.
                HideoutInteriorModel hideoutInteriorModel;
                if (myHideout.GetInteriorModel(_codeInterior, out hideoutInteriorModel) && !hideoutInteriorModel.isMoving)
                {
                    SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter2.StartMessage(MsgType.Hideout);
                    syncBw2.WriteBits(10, 18U);
                    syncBw2.WriteBits(5, myHideout.hideoutID);
                    syncBw2.WriteBits(10, _codeInterior);
                    syncBw2.WriteToNetworkWriter(syncNetWriter2);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Starts moving a built interior. The interior's own HideoutInterior becomes the held
    /// component in non-creative mode, and a Restplace interior loses its interaction point until
    /// the move ends.
    /// </summary>
    public void Action_WantStartRelocating(uint _codeInterior)
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            if (SteamP2PManager.isServer)
            {
                HideoutInteriorModel hmodel;
                if (myHideout.GetInteriorModel(_codeInterior, out hmodel) && !hmodel.isMoving)
                {
                    // Because the held component is the built interior itself, moving the ghost
                    // moves the real piece, and the relocation handlers later put it down or send
                    // it back.
                    NetSyncManagerHideout.Player_StartMoveMyComponent(SteamP2PManager.activeManager.LocalPlayer, myHideout, hmodel.myInterior, false);
                    GUIManager.GUIDecorate.SetRelocateMode();
                    // The interaction point is removed while the piece moves. The cancel and
                    // finish paths add it back for Restplace models with a rest setter.
                    if (hmodel.myUseType == HideoutInteriorModel.UseType.Restplace && hmodel.myInterior.ActualModel.myRestSetter != null)
                    {
                        InteractoGlobalManager.RemoveHideoutInteracto(hmodel.myRestSetter.GetInteracto());
                    }
                    SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter.StartMessage(MsgType.Hideout);
                    // Message 19 carries the interior code and the mover's net id, so every peer
                    // starts the same player's move.
                    syncBw.WriteBits(10, 19U);
                    syncBw.WriteBits(5, myHideout.hideoutID);
                    syncBw.WriteBits(10, _codeInterior);
                    syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                    syncBw.WriteToNetworkWriter(syncNetWriter);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                }
            }
            else
            {
                // A client sends message 20 only for an interior it sees as existing and still.
                HideoutInteriorModel hideoutInteriorModel;
                if (myHideout.GetInteriorModel(_codeInterior, out hideoutInteriorModel) && !hideoutInteriorModel.isMoving)
                {
                    SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter2.StartMessage(MsgType.Hideout);
                    syncBw2.WriteBits(10, 20U);
                    syncBw2.WriteBits(5, myHideout.hideoutID);
                    syncBw2.WriteBits(10, _codeInterior);
                    syncBw2.WriteToNetworkWriter(syncNetWriter2);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Puts a moving interior back where it started, using the old position, parent and rotation
    /// that its model kept. The model is restored locally on both sides before any message is sent.
    /// </summary>
    public void Action_WantCancelRelocating()
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            // Returns when nothing is held.
            if (NetSyncManagerHideout.myComponent == null)
            {
                return;
            }
            // Both sides restore the model at once, so the local view does not wait for the
            // server. OnClient_CancelRelocating therefore restores only for other players.
            NetSyncManagerHideout.myComponent.GetModel(null).StopMoveNow(NetSyncManagerHideout.myComponent.GetModel(null).oldLocalPosition, NetSyncManagerHideout.myComponent.GetModel(null).oldParent, NetSyncManagerHideout.myComponent.GetModel(null).oldRotationY, NetSyncManagerHideout.ActionBuildType.RelocatingCancel);
            if (SteamP2PManager.isServer)
            {
                // The Restplace interaction point removed when the move started is added back.
                if (NetSyncManagerHideout.myComponent.ActualModel.myUseType == HideoutInteriorModel.UseType.Restplace && NetSyncManagerHideout.myComponent.ActualModel.myRestSetter != null)
                {
                    InteractoGlobalManager.AddHideoutInteracto(myHideout, NetSyncManagerHideout.myComponent.ActualModel.myRestSetter.GetInteracto(), true);
                }
                // Runs after the Restplace check, because that check reads myComponent and the
                // restart clears it.
                NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, false);
                GUIManager.GUIDecorate.SetNeutralMode();
                SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter.StartMessage(MsgType.Hideout);
                syncBw.WriteBits(10, 22U);
                syncBw.WriteBits(5, myHideout.hideoutID);
                syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                syncBw.WriteToNetworkWriter(syncNetWriter);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
            }
            else
            {
                // The client's message 21 carries only the hideout id. The server works out who
                // sent it and answers with message 22.
                SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                syncNetWriter2.StartMessage(MsgType.Hideout);
                syncBw2.WriteBits(10, 21U);
                syncBw2.WriteBits(5, myHideout.hideoutID);
                syncBw2.WriteToNetworkWriter(syncNetWriter2);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Puts a moving interior down at the current aim. Position and parent come from
    /// HitWithInterior on the local player's last raycast hit, and the rotation comes from
    /// changeRotationY.
    /// </summary>
    public void Action_WantFinishRelocating()
    {
        Hideout myHideout = Character.myHideout;
        if (myHideout == null)
        {
            return;
        }
        lock (myHideout.threadLock)
        {
            Vector3 vector;
            uint num;
            // The rotation is read before any restart, because Player_RestartMyComponent ends the
            // player's building state.
            float changeRotationY = SteamP2PManager.activeManager.LocalPlayer.data.myHideoutData.changeRotationY;
            // The returned transform is the new parent and vector is the hit point in its local
            // space. num is the parent's code, 0 when the parent is the hideout itself.
            Transform transform = NetSyncManagerHideout.HitWithInterior(myHideout, SteamP2PManager.activeManager.LocalPlayer.GetHeadTransform(), SteamP2PManager.activeManager.LocalPlayer.data.myHideoutData._hit, out vector, out num);
            if (NetSyncManagerHideout.myComponent != null)
            {
                // Placed locally at once on both server and client. The broadcast lets peers
                // repeat the same placement from the same parent code.
                NetSyncManagerHideout.myComponent.GetModel(null).StopMoveNow(vector, transform, changeRotationY, NetSyncManagerHideout.ActionBuildType.RelocatingFinish);
                if (SteamP2PManager.isServer)
                {
                    NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, false);
                    GUIManager.GUIDecorate.SetNeutralMode();
                    SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter.StartMessage(MsgType.Hideout);
                    syncBw.WriteBits(10, 23U);
                    syncBw.WriteBits(5, myHideout.hideoutID);
                    // The position and rotation go through hideout-specific writers, and the
                    // parent code follows in 10 bits. The server adds its own net id as the mover.
                    syncBw.WriteHideoutBasedPosition(ref vector);
                    syncBw.WriteHideoutRotationY(changeRotationY);
                    syncBw.WriteBits(10, num);
                    syncBw.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                    syncBw.WriteToNetworkWriter(syncNetWriter);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                }
                else
                {
                    // Message 24 carries the same placement fields without a net id, since the
                    // server identifies the sender itself.
                    SteamNetworkWriter syncNetWriter2 = SteamP2PManager.activeManager.SyncNetWriter;
                    BitWriter syncBw2 = SteamP2PManager.activeManager.SyncBw;
                    syncNetWriter2.StartMessage(MsgType.Hideout);
                    syncBw2.WriteBits(10, 24U);
                    syncBw2.WriteBits(5, myHideout.hideoutID);
                    syncBw2.WriteHideoutBasedPosition(ref vector);
                    syncBw2.WriteHideoutRotationY(changeRotationY);
                    syncBw2.WriteBits(10, num);
                    syncBw2.WriteToNetworkWriter(syncNetWriter2);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, syncNetWriter2, EP2PSend.k_EP2PSendReliable);
                }
            }
        }
    }

    /// <summary>
    /// Maps behaviour ids 1 to 8 onto 0 to 7 for the 3-bit field. For example, id 5 is sent as 4.
    /// </summary>
    public uint EncodeBehaviorId(uint behaviorId)
    {
        return behaviorId - 1U;
    }

    /// <summary>
    /// Inverse of EncodeBehaviorId: a received 4 becomes id 5.
    /// </summary>
    public uint DecodeBehaviorId(uint behaviorId)
    {
        return behaviorId + 1U;
    }

    /// <summary>
    /// Entry point for server-to-client hideout messages. The payload is copied into the shared
    /// AsyncBr and the 10-bit HideoutMsgType id decides the handler, which reads the rest of the
    /// fields in the same order the sender wrote them.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnClientHideoutMsg(SteamNetworkMessage msg)
    {
        BitReader asyncBr = SteamP2PManager.activeManager.AsyncBr;
        asyncBr.ReadNetworkWriter(msg.reader);
        // Only ToClient ids have a case. Any other id is read and dropped without touching the
        // rest of the payload.
        switch (asyncBr.ReadBits(10))
        {
            case 1U:
                NetSyncManagerHideout.Instance.OnClient_Stash_AddItem(asyncBr);
                return;
            case 3U:
                NetSyncManagerHideout.Instance.OnClient_Stash_DeleteItem(asyncBr);
                return;
            case 9U:
                NetSyncManagerHideout.Instance.OnClient_Stash_ReturnItem(asyncBr);
                return;
            case 10U:
                NetSyncManagerHideout.Instance.OnClient_StartBuilding(asyncBr);
                return;
            case 12U:
                NetSyncManagerHideout.Instance.OnClient_OtherBuildItem(asyncBr);
                return;
            case 14U:
                NetSyncManagerHideout.Instance.OnClient_BuildItem(asyncBr);
                return;
            case 16U:
                NetSyncManagerHideout.Instance.OnClient_CancelBuilding(asyncBr);
                return;
            case 17U:
                NetSyncManagerHideout.Instance.OnClient_RemoveItem(asyncBr);
                return;
            case 19U:
                NetSyncManagerHideout.Instance.OnClient_StartRelocating(asyncBr);
                return;
            case 22U:
                NetSyncManagerHideout.Instance.OnClient_CancelRelocating(asyncBr);
                return;
            case 23U:
                NetSyncManagerHideout.Instance.OnClient_FinishRelocating(asyncBr);
                return;
            case 25U:
                NetSyncManagerHideout.Instance.OnClient_ChangeBehaviour(asyncBr);
                return;
            case 27U:
                NetSyncManagerHideout.Instance.OnClient_UpgradeInterior(asyncBr);
                return;
            default:
                return;
        }
    }

    /// <summary>
    /// Applies a behaviour the server accepted. The 3-bit index is read to keep the reader aligned,
    /// and the decoded id is appended to the hideout's list right away.
    /// </summary>
    private void OnClient_ChangeBehaviour(BitReader br)
    {
        uint _hideID = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(_hideID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            // This client appends regardless of the index. It relies on the server sending
            // accepted choices in index order.
            int num = (int)br.ReadBits(3);
            uint _newBehaviour = this.DecodeBehaviorId(br.ReadBits(3));
            hideout.hideoutBehaviours.Add(_newBehaviour);
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                // The list changes inline, while recomputing the behaviour result and the HUD and
                // GUI work are left to the queued delegate.
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    hideout.ActualizeBehaviourResult();
                    Hideout myHideout = Character.myHideout;
                    // The behaviour panels refresh only if the local player is inside the hideout
                    // that changed.
                    if (myHideout != null && myHideout.hideoutID == _hideID)
                    {
                        HUDMainManager.Instance.HO_BehaviourTree.Actualize();
                        GUIManager.GUIHideoutBehaviour.WantCloseGUI();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Puts another player's, or this player's, relocated interior down at the server-confirmed
    /// spot. The handler reads position, rotation, parent code and the mover's net id in the order
    /// OnServer_WantFinishRelocating writes them.
    /// </summary>
    private void OnClient_FinishRelocating(BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            Vector3 _position = Vector3.zero;
            // Position and rotation are read with the hideout-specific readers that match the
            // writers used on the server.
            br.ReadHideoutBasedPosition(ref _position);
            float _rotationY = br.ReadHideoutRotationY();
            uint _codeParent = br.ReadBits(10);
            SteamNetworkPlayer player = null;
            SteamNetId netId = br.ReadNetId();
            // Remembered for the queued delegate, which switches the decoration GUI back to
            // neutral only for the local mover.
            bool isLocalPlayer = netId == SteamP2PManager.activeManager.LocalPlayer.netId;
            if (isLocalPlayer)
            {
                player = SteamP2PManager.activeManager.LocalPlayer;
            }
            else
            {
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netId)
                    {
                        player = SteamP2PManager.activeManager.NonLocalPlayers[i];
                        break;
                    }
                }
            }
            if (player != null)
            {
                HideoutInterior component = player.data.myHideoutData.myComponent;
                if (component == null)
                {
                    return;
                }
                // The held component was captured first, because the restart clears it. The queued
                // placement below then works on the captured interior.
                NetSyncManagerHideout.Player_RestartMyComponent(player, false);
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        if (component != null)
                        {
                            HideoutInteriorModel parentModel;
                            Transform parent = null;
                            // Parent code 0 selects PlaceForBuiltInteriors. Any other code is
                            // looked up as a built interior, and an unknown code leaves parent
                            // null for StopMoveNow.
                            if (_codeParent == 0U)
                            {
                                parent = hideout.PlaceForBuiltInteriors.transform;
                            }
                            else if (hideout.GetInteriorModel(_codeParent, out parentModel))
                            {
                                parent = parentModel.transform;
                            }
                            component.GetModel(null).StopMoveNow(_position, parent, _rotationY, NetSyncManagerHideout.ActionBuildType.RelocatingFinish);
                            if (component.ActualModel.myUseType == HideoutInteriorModel.UseType.Restplace && component.ActualModel.myRestSetter != null)
                            {
                                InteractoGlobalManager.AddHideoutInteracto(hideout, component.ActualModel.myRestSetter.GetInteracto(), true);
                            }
                            // The local mover already placed its model in
                            // Action_WantFinishRelocating. Here it only leaves relocation mode.
                            if (isLocalPlayer)
                            {
                                GUIManager.GUIDecorate.SetNeutralMode();
                            }
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Ends a relocation without moving the piece. For the local player the model was already
    /// restored in Action_WantCancelRelocating, so only other players' models are restored here.
    /// </summary>
    private void OnClient_CancelRelocating(BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetworkPlayer player = null;
            SteamNetId netId = br.ReadNetId();
            bool isLocalPlayer = netId == SteamP2PManager.activeManager.LocalPlayer.netId;
            if (isLocalPlayer)
            {
                player = SteamP2PManager.activeManager.LocalPlayer;
            }
            else
            {
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netId)
                    {
                        player = SteamP2PManager.activeManager.NonLocalPlayers[i];
                        break;
                    }
                }
            }
            if (player != null)
            {
                HideoutInterior component = player.data.myHideoutData.myComponent;
                if (component == null)
                {
                    return;
                }
                // The restart comes before the queued delegate, so OnUpdate stops steering the
                // ghost at once. The delegate uses the component captured above.
                NetSyncManagerHideout.Player_RestartMyComponent(player, false);
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        if (component.ActualModel.myUseType == HideoutInteriorModel.UseType.Restplace && component.ActualModel.myRestSetter != null)
                        {
                            InteractoGlobalManager.AddHideoutInteracto(hideout, component.ActualModel.myRestSetter.GetInteracto(), true);
                        }
                        // For the local player only the GUI mode changes. For others StopMoveNow
                        // restores the model's old position, parent and rotation.
                        if (isLocalPlayer)
                        {
                            GUIManager.GUIDecorate.SetNeutralMode();
                        }
                        else if (component != null)
                        {
                            component.GetModel(null).StopMoveNow(component.GetModel(null).oldLocalPosition, component.GetModel(null).oldParent, component.GetModel(null).oldRotationY, NetSyncManagerHideout.ActionBuildType.RelocatingCancel);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Starts showing a player moving a built interior. Missing and already moving interiors are
    /// rejected here as on the server, before the net id is read.
    /// </summary>
    private void OnClient_StartRelocating(BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            HideoutInteriorModel hmodel;
            uint _codeInterior = br.ReadBits(10);
            // Returning before ReadNetId leaves the rest of the message unread. That is harmless,
            // because the payload is copied in fresh for each message.
            if (!hideout.GetInteriorModel(_codeInterior, out hmodel) || hmodel.isMoving)
            {
                return;
            }
            SteamNetworkPlayer player = null;
            SteamNetId netId = br.ReadNetId();
            bool isLocalPlayer = netId == SteamP2PManager.activeManager.LocalPlayer.netId;
            if (isLocalPlayer)
            {
                player = SteamP2PManager.activeManager.LocalPlayer;
            }
            else
            {
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netId)
                    {
                        player = SteamP2PManager.activeManager.NonLocalPlayers[i];
                        break;
                    }
                }
            }
            // Starting the move and removing the Restplace interaction point both happen in the
            // queued delegate. An unknown player still loses the interaction point, because that
            // part runs outside the player check.
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    if (player != null)
                    {
                        NetSyncManagerHideout.Player_StartMoveMyComponent(player, hideout, hmodel.myInterior, false);
                        if (isLocalPlayer)
                        {
                            GUIManager.GUIDecorate.SetRelocateMode();
                        }
                    }
                    // The rest setter is read from the model here, whereas the cancel and finish
                    // paths read it through ActualModel.
                    if (hmodel.myUseType == HideoutInteriorModel.UseType.Restplace && hmodel.myRestSetter != null)
                    {
                        InteractoGlobalManager.RemoveHideoutInteracto(hmodel.myRestSetter.GetInteracto());
                    }
                });
            }
        }
    }

    /// <summary>
    /// Removes a built interior the server confirmed removed. The second argument to RemoveItem is
    /// true only when the local player was the one acting.
    /// </summary>
    private void OnClient_RemoveItem(BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetId netId = br.ReadNetId();
            uint _codeInterior = br.ReadBits(10);
            bool flag = netId == SteamP2PManager.activeManager.LocalPlayer.netId;
            HideoutInteriorModel hmodel;
            // The same three conditions as on the server, so an interior that is missing or moving
            // locally is skipped without touching any player.
            if (hideout.GetInteriorModel(_codeInterior, out hmodel) && !hmodel.isMoving && hideout.RemoveItem(hmodel, flag, false))
            {
                if (flag)
                {
                    NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, false);
                }
                else
                {
                    for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                    {
                        if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netId)
                        {
                            NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.NonLocalPlayers[i], false);
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds another player's placement from the full holder in message 12. Only non-local players
    /// are searched, because the player who asked for the build gets message 14 instead.
    /// </summary>
    private void OnClient_OtherBuildItem(BitReader br)
    {
        DataBuildItemHolder data = new DataBuildItemHolder();
        data.Deserialize(br);
        Hideout hideout = NetSyncManagerHideout.Get(data.hideoutID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetworkPlayer player = null;
            // Players are matched by the net id carried inside the holder, not by the Steam
            // sender, since the message always comes from the server.
            for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
            {
                if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == data.netId)
                {
                    player = SteamP2PManager.activeManager.NonLocalPlayers[i];
                    break;
                }
            }
            if (player == null)
            {
                return;
            }
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    // The ghost that player held becomes the built interior, so the restart keeps
                    // the model.
                    hideout.BuildItemToHideout(player.data.myHideoutData.myComponent, data);
                    NetSyncManagerHideout.Player_RestartMyComponent(player, false);
                });
            }
        }
    }

    /// <summary>
    /// Drops a player's ghost after a cancelled placement, with the model destroyed. For the local
    /// player the decoration GUI also returns to neutral.
    /// </summary>
    private void OnClient_CancelBuilding(BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetworkPlayer player = null;
            SteamNetId netId = br.ReadNetId();
            // The local case queues its own delegate and returns from inside the lock, so the
            // non-local search below runs only for other players.
            if (netId == SteamP2PManager.activeManager.LocalPlayer.netId)
            {
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, true);
                        GUIManager.GUIDecorate.SetNeutralMode();
                    });
                    return;
                }
            }
            // An unknown net id leaves player null, and the queued delegate then does nothing.
            for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
            {
                if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netId)
                {
                    player = SteamP2PManager.activeManager.NonLocalPlayers[i];
                    break;
                }
            }
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    if (player != null)
                    {
                        NetSyncManagerHideout.Player_RestartMyComponent(player, true);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Completes the local player's own build after the server accepted it. The message carries
    /// only the interior code and use type that the server assigned. The rest comes from
    /// myDataHolder as Action_WantBuildItem loaded it, so that must have happened first.
    /// </summary>
    private void OnClient_BuildItem(BitReader br)
    {
        // The hideout comes from the holder loaded when the request was sent, not from the
        // message.
        Hideout hideout = NetSyncManagerHideout.Get(this.myDataHolder.hideoutID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            // The interior code (10 bits) and use type (BitCountForUseType bits) are written into
            // the same holder that the queued build reads.
            this.myDataHolder.myCodeinterior = br.ReadBits(10);
            this.myDataHolder.useTypeID = br.ReadBits(this.myDataHolder.BitCountForUseType);
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    GUIManager.GUIDecorate.SetChoosingMode();
                    // Inventory pieces leave the inventory only now, matching the server's own
                    // build path in Action_WantBuildItem.
                    if (this.building_SourceOfItem == Character.TypeOfRepository.Inventory)
                    {
                        Character.RemoveItemByIndex((uint)Character.Inventory.FindLastIndex(item => HideoutInterior.Equals(item as HideoutInterior, NetSyncManagerHideout.myComponent)), 1, true);
                    }
                    hideout.BuildItemToHideout(SteamP2PManager.activeManager.LocalPlayer.data.myHideoutData.myComponent, this.myDataHolder);
                    NetSyncManagerHideout.Player_RestartMyComponent(SteamP2PManager.activeManager.LocalPlayer, false);
                });
            }
        }
    }

    /// <summary>
    /// Applies an upgrade the server confirmed. The target stage is the local interior's stage plus
    /// one, and the second argument tells UpgradeFromHideout whether the upgrade was the local
    /// player's.
    /// </summary>
    private void OnClient_UpgradeInterior(BitReader br)
    {
        uint _hideID = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(_hideID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetId netId = br.ReadNetId();
            uint num = br.ReadBits(10);
            int actualStage = HideoutInterior.ReadActualStage(ref br);
            bool isLocalPlayer = netId == SteamP2PManager.activeManager.LocalPlayer.netId;
            HideoutInterior interior;
            hideout.builtInteriors.TryGetValue(num, out interior);
            // Checked inline against the current stage, but the upgrade itself runs later in the
            // queued delegate.
            if (interior == null || !interior.CanBeUpgraded())
            {
                return;
            }
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    // Another player's upgrade marks an open upgrade window dirty, so it can
                    // refresh.
                    if (interior.UpgradeFromHideout(hideout, isLocalPlayer, interior.actualStage + 1))
                    {
                        if (!isLocalPlayer && GUIManager.isGUIUpgradeInteriorActive)
                        {
                            GUIManager.GUIUpgradeInterior.IsDirty();
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Shows a player beginning to place a piece. For stash pieces the same piece is removed from
    /// this peer's stash copy, matching the removal the server made.
    /// </summary>
    private void OnClient_StartBuilding(BitReader br)
    {
        uint _hideID = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(_hideID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            // The fields are read in the order 1-bit source, 11-bit item id, stage, then net id,
            // which matches both senders of message 10.
            Character.TypeOfRepository typeOfRepository = (Character.TypeOfRepository)((int)br.ReadBits(1));
            uint itemID = br.ReadBits(11);
            int actualStage = HideoutInterior.ReadActualStage(ref br);
            SteamNetId netId = br.ReadNetId();
            HideoutInterior hideoutInterior = null;
            HideoutStash stash = hideout.stash;
            // A fresh instance from GetItem is used for the stash removal. The stash's RemoveItem
            // with -1 then decides which entry matches.
            if (typeOfRepository == Character.TypeOfRepository.HideoutStash)
            {
                hideoutInterior = HideoutInterior.GetItem(itemID, actualStage);
                if (hideoutInterior != null)
                {
                    stash.RemoveItem(hideoutInterior, -1);
                }
            }
            bool isLocalPlayer = false;
            SteamNetworkPlayer player = null;
            if (netId == SteamP2PManager.activeManager.LocalPlayer.netId)
            {
                player = SteamP2PManager.activeManager.LocalPlayer;
                isLocalPlayer = true;
            }
            else
            {
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    if (netId == SteamP2PManager.activeManager.NonLocalPlayers[i].netId)
                    {
                        player = SteamP2PManager.activeManager.NonLocalPlayers[i];
                        break;
                    }
                }
            }
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    if (hideoutInterior != null)
                    {
                        stash.ActualizeSlots(true, hideout, null, hideoutInterior);
                    }
                    if (player != null)
                    {
                        // The held component is another fresh GetItem instance, separate from the
                        // one removed from the stash, and creative mode is always on for new
                        // pieces.
                        NetSyncManagerHideout.Player_StartMoveMyComponent(player, hideout, HideoutInterior.GetItem(itemID, actualStage), true);
                        if (isLocalPlayer)
                        {
                            GUIManager.GUIDecorate.SetBuildingMode();
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Removes an item from this peer's stash copy at the given 10-bit slot. The slot is refreshed
    /// later in the queued delegate.
    /// </summary>
    private void OnClient_Stash_DeleteItem(BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            int _slotID = (int)br.ReadBits(10);
            HideoutStash stash = hideout.stash;
            BaseItem item = BaseItem.DeserializeItem(ref br);
            // The result is not checked: the server has already approved the removal, so the peer
            // just follows.
            stash.RemoveItem(item, _slotID);
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    stash.ActualizeSlots(true, hideout, null, item);
                });
            }
        }
    }

    /// <summary>
    /// Puts an item the server turned away, or took out of the stash for this player, into the
    /// local inventory. There is no hideout id, so it applies wherever the player is.
    /// </summary>
    private void OnClient_Stash_ReturnItem(BitReader br)
    {
        BaseItem item = BaseItem.DeserializeItem(ref br);
        bool stashIsFull = br.ReadBool();
        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
            {
                Character.AddItemToInventory(item);
                // stashIsFull is true when a stash add was refused, as in
                // OnServer_Stash_WantAddItem. It is false when the item is coming out of the
                // stash, as in OnServer_Stash_WantDeleteItem.
                if (stashIsFull)
                {
                    BigNotificationManager.ShowText("BigNotif_HO_StashIsFull", StringsManager.Get("BigNotif_HO_StashIsFull"));
                }
            });
        }
    }

    /// <summary>
    /// Adds an item to this peer's stash copy. When wasUsedForBuilding is set, it also ends the
    /// named player's placement with the ghost destroyed, since the piece went back to the stash.
    /// </summary>
    private void OnClient_Stash_AddItem(BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            HideoutStash stash = hideout.stash;
            BaseItem item = BaseItem.DeserializeItem(ref br);
            // The item is added inline, while the slot refresh runs in the queued delegate.
            stash.AddItem(item, false);
            SteamNetworkPlayer player = null;
            // The net id is present only when this flag is true, matching both senders of message
            // 1.
            bool flag = br.ReadBool();
            if (flag)
            {
                SteamNetId netId = br.ReadNetId();
                if (netId == SteamP2PManager.activeManager.LocalPlayer.netId)
                {
                    player = SteamP2PManager.activeManager.LocalPlayer;
                }
                else
                {
                    for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                    {
                        if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId == netId)
                        {
                            player = SteamP2PManager.activeManager.NonLocalPlayers[i];
                            break;
                        }
                    }
                }
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        stash.ActualizeSlots(true, hideout, item, null);
                        if (player != null)
                        {
                            NetSyncManagerHideout.Player_RestartMyComponent(player, true);
                            if (netId == SteamP2PManager.activeManager.LocalPlayer.netId)
                            {
                                GUIManager.GUIDecorate.SetNeutralMode();
                            }
                        }
                    });
                    // Returns inside the SyncOperationsQueue lock, so the plain refresh below is
                    // not also queued.
                    return;
                }
            }
            // A plain stash add only refreshes the slots, with the added item passed as the new
            // one.
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    stash.ActualizeSlots(true, hideout, item, null);
                });
            }
        }
    }

    /// <summary>
    /// Entry point for client-to-server hideout requests. msg.sender is the Steam id of the client,
    /// and handlers map it to a player through Peers. Requests from unknown senders are dropped at
    /// that step.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnServerHideoutMsg(SteamNetworkMessage msg)
    {
        BitReader asyncBr = SteamP2PManager.activeManager.AsyncBr;
        asyncBr.ReadNetworkWriter(msg.reader);
        switch (asyncBr.ReadBits(10))
        {
            case 2U:
                // C# evaluates arguments left to right, so the hideout id, the item and the
                // wasUsedForBuilding flag are read in the order Action_Stash_AddItem wrote them.
                NetSyncManagerHideout.Instance.OnServer_Stash_WantAddItem(msg.sender, asyncBr.ReadBits(5), BaseItem.DeserializeItem(ref asyncBr), asyncBr.ReadBool());
                return;
            case 4U:
                NetSyncManagerHideout.Instance.OnServer_Stash_WantDeleteItem(msg.sender, asyncBr);
                return;
            case 11U:
                NetSyncManagerHideout.Instance.OnServer_WantStartBuilding(msg.sender, asyncBr);
                return;
            case 13U:
                NetSyncManagerHideout.Instance.OnServer_BuildItem(msg.sender, asyncBr);
                return;
            case 15U:
                NetSyncManagerHideout.Instance.OnServer_CancelBuilding(msg.sender, asyncBr.ReadBits(5));
                return;
            case 18U:
                NetSyncManagerHideout.Instance.OnServer_RemoveItem(msg.sender, asyncBr);
                return;
            case 20U:
                NetSyncManagerHideout.Instance.OnServer_WantStartRelocating(msg.sender, asyncBr);
                return;
            case 21U:
                NetSyncManagerHideout.Instance.OnServer_WantCancelRelocating(msg.sender, asyncBr);
                return;
            case 24U:
                NetSyncManagerHideout.Instance.OnServer_WantFinishRelocating(msg.sender, asyncBr);
                return;
            case 26U:
                NetSyncManagerHideout.Instance.OnServer_ChangeBehaviour(msg.sender, asyncBr);
                return;
            case 28U:
                NetSyncManagerHideout.Instance.OnServer_UpgradeInterior(msg.sender, asyncBr);
                return;
            // Ids with no case, such as ToClient ids, are ignored.
            default:
                return;
        }
    }

    /// <summary>
    /// Accepts a client's behaviour choice only if it fills the next free index. With two
    /// behaviours chosen, an index of 2 passes (3 &lt;= 2 is false). A repeated request with index
    /// 2 after the count reached 3 is rejected (3 &lt;= 3).
    /// </summary>
    private void OnServer_ChangeBehaviour(CSteamID sender, BitReader br)
    {
        uint _hideID = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(_hideID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            int num = (int)br.ReadBits(3);
            // HasFreeBehaviours is checked too, so a request for the next index still fails once
            // no behaviours are free.
            if (num + 1 <= hideout.hideoutBehaviours.Count || !hideout.HasFreeBehaviours())
            {
                return;
            }
            uint num2 = br.ReadBits(3);
            uint _newBehaviour = this.DecodeBehaviorId(num2);
            hideout.hideoutBehaviours.Add(_newBehaviour);
            SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
            BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
            netWriter.StartMessage(MsgType.Hideout);
            asyncBw.WriteBits(10, 25U);
            asyncBw.WriteBits(5, hideout.hideoutID);
            asyncBw.WriteBits(3, (uint)num);
            // The received encoded id is sent on unchanged, and each client decodes it again.
            asyncBw.WriteBits(3, num2);
            asyncBw.WriteToNetworkWriter(netWriter);
            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    hideout.ActualizeBehaviourResult();
                    Hideout myHideout = Character.myHideout;
                    if (myHideout != null && myHideout.hideoutID == _hideID)
                    {
                        HUDMainManager.Instance.HO_BehaviourTree.Actualize();
                        GUIManager.GUIHideoutBehaviour.WantCloseGUI();
                    }
                });
            }
        }
    }

    /// <summary>
    /// Handles a client's upgrade request. The stage is raised inline, broadcast with the
    /// requester's net id, and UpgradeFromHideout is then queued for the server's own copy.
    /// </summary>
    private void OnServer_UpgradeInterior(CSteamID sender, BitReader br)
    {
        uint _hideID = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(_hideID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            uint num = br.ReadBits(10);
            SteamNetworkPlayer steamNetworkPlayer;
            // Requests from Steam ids not in Peers are dropped before any change.
            if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out steamNetworkPlayer))
            {
                return;
            }
            HideoutInteriorModel hideoutInteriorModel;
            if (hideout.GetInteriorModel(num, out hideoutInteriorModel) && !hideoutInteriorModel.isMoving)
            {
                HideoutInterior hideoutInterior;
                hideout.builtInteriors.TryGetValue(num, out hideoutInterior);
                if (hideoutInterior == null || !hideoutInterior.CanBeUpgraded())
                {
                    return;
                }
                // The stage is raised before WriteActualStage, so the message carries the new
                // stage. The queued UpgradeFromHideout receives that already raised stage rather
                // than stage + 1.
                hideoutInterior.actualStage++;
                SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
                BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
                netWriter.StartMessage(MsgType.Hideout);
                asyncBw.WriteBits(10, 27U);
                asyncBw.WriteBits(5, hideout.hideoutID);
                asyncBw.Write(steamNetworkPlayer.netId);
                asyncBw.WriteBits(10, num);
                hideoutInterior.WriteActualStage(ref asyncBw);
                asyncBw.WriteToNetworkWriter(netWriter);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        // false marks the upgrade as not the local player's, since the server
                        // player did not ask for it.
                        hideoutInterior.UpgradeFromHideout(hideout, false, hideoutInterior.actualStage);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Confirms a client's relocation. The server clears the sender's held component, broadcasts
    /// message 23 with the sender's net id, and queues the placement on its own copy.
    /// </summary>
    private void OnServer_WantFinishRelocating(CSteamID sender, BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            Vector3 _position = Vector3.zero;
            br.ReadHideoutBasedPosition(ref _position);
            float _rotationY = br.ReadHideoutRotationY();
            uint _codeParent = br.ReadBits(10);
            SteamNetworkPlayer senderPlayer = null;
            if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out senderPlayer))
            {
                return;
            }
            HideoutInterior component = senderPlayer.data.myHideoutData.myComponent;
            if (component == null)
            {
                return;
            }
            // The component is captured above because this restart clears it from the player's
            // data.
            NetSyncManagerHideout.Player_RestartMyComponent(senderPlayer, false);
            SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
            BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
            netWriter.StartMessage(MsgType.Hideout);
            asyncBw.WriteBits(10, 23U);
            asyncBw.WriteBits(5, num);
            asyncBw.WriteHideoutBasedPosition(ref _position);
            asyncBw.WriteHideoutRotationY(_rotationY);
            asyncBw.WriteBits(10, _codeParent);
            asyncBw.Write(senderPlayer.netId);
            asyncBw.WriteToNetworkWriter(netWriter);
            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
            // isMoving is cleared inline so that requests arriving before the queued StopMoveNow
            // already see the piece as still.
            component.ActualModel.isMoving = false;
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    if (component != null)
                    {
                        HideoutInteriorModel parentModel;
                        Transform parent = null;
                        // The same parent rule as on clients: code 0 is PlaceForBuiltInteriors,
                        // any other code is looked up as a built interior.
                        if (_codeParent == 0U)
                        {
                            parent = hideout.PlaceForBuiltInteriors.transform;
                        }
                        else if (hideout.GetInteriorModel(_codeParent, out parentModel))
                        {
                            parent = parentModel.transform;
                        }
                        component.GetModel(null).StopMoveNow(_position, parent, _rotationY, NetSyncManagerHideout.ActionBuildType.RelocatingFinish);
                        if (component.ActualModel.myUseType == HideoutInteriorModel.UseType.Restplace && component.ActualModel.myRestSetter != null)
                        {
                            InteractoGlobalManager.AddHideoutInteracto(hideout, component.ActualModel.myRestSetter.GetInteracto(), true);
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Cancels a client's relocation. Peers are told with message 22, which carries the sender's
    /// net id, and the server's own copy is restored to the old position, parent and rotation in
    /// the queued delegate.
    /// </summary>
    private void OnServer_WantCancelRelocating(CSteamID sender, BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetworkPlayer steamNetworkPlayer;
            if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out steamNetworkPlayer))
            {
                return;
            }
            HideoutInterior component = steamNetworkPlayer.data.myHideoutData.myComponent;
            if (component == null)
            {
                return;
            }
            SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
            BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
            netWriter.StartMessage(MsgType.Hideout);
            asyncBw.WriteBits(10, 22U);
            asyncBw.WriteBits(5, hideout.hideoutID);
            asyncBw.Write(steamNetworkPlayer.netId);
            asyncBw.WriteToNetworkWriter(netWriter);
            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
            // The restart comes after the broadcast. The queued delegate uses the component
            // captured before it.
            NetSyncManagerHideout.Player_RestartMyComponent(steamNetworkPlayer, false);
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    if (component != null)
                    {
                        // Restored from the oldLocalPosition, oldParent and oldRotationY values
                        // that the model kept when the move began.
                        component.GetModel(null).StopMoveNow(component.GetModel(null).oldLocalPosition, component.GetModel(null).oldParent, component.GetModel(null).oldRotationY, NetSyncManagerHideout.ActionBuildType.RelocatingCancel);
                        if (component.ActualModel.myUseType == HideoutInteriorModel.UseType.Restplace && component.ActualModel.myRestSetter != null)
                        {
                            InteractoGlobalManager.AddHideoutInteracto(hideout, component.ActualModel.myRestSetter.GetInteracto(), true);
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// Starts a client's relocation on the server. The piece must exist and be still, and the
    /// sender must be a known peer.
    /// </summary>
    private void OnServer_WantStartRelocating(CSteamID sender, BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            HideoutInteriorModel hmodel;
            uint _codeInterior = br.ReadBits(10);
            if (!hideout.GetInteriorModel(_codeInterior, out hmodel) || hmodel.isMoving)
            {
                return;
            }
            SteamNetworkPlayer senderPlayer = null;
            if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out senderPlayer))
            {
                return;
            }
            SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
            BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
            netWriter.StartMessage(MsgType.Hideout);
            asyncBw.WriteBits(10, 19U);
            asyncBw.WriteBits(5, num);
            asyncBw.WriteBits(10, _codeInterior);
            asyncBw.Write(senderPlayer.netId);
            asyncBw.WriteToNetworkWriter(netWriter);
            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
            // isMoving is set inline, so a second start request for the same interior is rejected
            // at the check above even before the queued StartMove runs.
            hmodel.isMoving = true;
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    // Interaction point removal and the move start are queued together, matching
                    // the order OnClient_StartRelocating uses.
                    if (hmodel.myUseType == HideoutInteriorModel.UseType.Restplace && hmodel.myRestSetter != null)
                    {
                        InteractoGlobalManager.RemoveHideoutInteracto(hmodel.myRestSetter.GetInteracto());
                    }
                    if (senderPlayer != null)
                    {
                        NetSyncManagerHideout.Player_StartMoveMyComponent(senderPlayer, hideout, hmodel.myInterior, false);
                    }
                });
            }
        }
    }

    /// <summary>
    /// Removes a built interior for a client. The removal happens before the sender is looked up,
    /// and the broadcast names the sender as the acting player.
    /// </summary>
    private void OnServer_RemoveItem(CSteamID sender, BitReader br)
    {
        uint num = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(num);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            uint _codeInterior = br.ReadBits(10);
            HideoutInteriorModel hideoutInteriorModel;
            // Both flags passed to RemoveItem are false, since the server's own player did not
            // act.
            if (hideout.GetInteriorModel(_codeInterior, out hideoutInteriorModel) && !hideoutInteriorModel.isMoving && hideout.RemoveItem(hideoutInteriorModel, false, false))
            {
                SteamNetworkPlayer steamNetworkPlayer = null;
                if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out steamNetworkPlayer))
                {
                    return;
                }
                // Any component the sender still held is dropped without destroying its model.
                NetSyncManagerHideout.Player_RestartMyComponent(steamNetworkPlayer, false);
                SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
                BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
                netWriter.StartMessage(MsgType.Hideout);
                asyncBw.WriteBits(10, 17U);
                asyncBw.WriteBits(5, num);
                asyncBw.Write(steamNetworkPlayer.netId);
                asyncBw.WriteBits(10, _codeInterior);
                asyncBw.WriteToNetworkWriter(netWriter);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
            }
        }
    }

    /// <summary>
    /// Drops a client's ghost after a cancelled placement. This method also serves
    /// OnServer_BuildItem when a full hideout rejects an inventory-sourced build. Re-entering the
    /// hideout lock in that case is allowed, since C# lock is reentrant on the same thread.
    /// </summary>
    private void OnServer_CancelBuilding(CSteamID sender, uint hideoutID)
    {
        Hideout hideout = NetSyncManagerHideout.Get(hideoutID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetworkPlayer senderPlayer = null;
            if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out senderPlayer))
            {
                return;
            }
            SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
            BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
            netWriter.StartMessage(MsgType.Hideout);
            // Message 16 goes to every non-local player, the sender included, so the sender's
            // OnClient_CancelBuilding also returns its GUI to neutral.
            asyncBw.WriteBits(10, 16U);
            asyncBw.WriteBits(5, hideoutID);
            asyncBw.Write(senderPlayer.netId);
            asyncBw.WriteToNetworkWriter(netWriter);
            SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                {
                    NetSyncManagerHideout.Player_RestartMyComponent(senderPlayer, true);
                });
            }
        }
    }

    /// <summary>
    /// Builds a client's placement, or turns it back when the hideout is full. The holder comes
    /// from the message, and the server assigns the interior code and use type before replying.
    /// </summary>
    private void OnServer_BuildItem(CSteamID sender, BitReader br)
    {
        DataBuildItemHolder data = new DataBuildItemHolder();
        data.Deserialize(br);
        Hideout hideout = NetSyncManagerHideout.Get(data.hideoutID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetworkPlayer steamNetworkPlayer;
            if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out steamNetworkPlayer))
            {
                return;
            }
            SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
            BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
            // The full case reads the trailing source bit that Action_WantBuildItem appended. The
            // normal case never reads it.
            if (hideout.actualSpace >= hideout.maxSpace)
            {
                Character.TypeOfRepository typeOfRepository = (Character.TypeOfRepository)((int)br.ReadBits(1));
                if (typeOfRepository == Character.TypeOfRepository.Inventory)
                {
                    // An inventory piece was never taken from the inventory, so cancelling is
                    // enough.
                    this.OnServer_CancelBuilding(sender, hideout.hideoutID);
                }
                else
                {
                    // A stash piece is sent back to the stash through the normal add path with
                    // wasUsedForBuilding true, which also ends the sender's ghost. If the stash is
                    // full too, the item goes back to the sender as message 9.
                    BaseItem myComponent = steamNetworkPlayer.data.myHideoutData.myComponent;
                    if (myComponent != null)
                    {
                        this.OnServer_Stash_WantAddItem(sender, hideout.hideoutID, myComponent, true);
                    }
                }
            }
            else
            {
                // Fills the holder's code and use type from the server's hideout, so every peer
                // builds the piece under the same code.
                data.AddUseTypeID_OnServer(hideout);
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    netWriter.StartMessage(MsgType.Hideout);
                    // The sender gets only the assigned code and use type in message 14, because
                    // it kept the rest of the holder locally.
                    if (steamNetworkPlayer != null && SteamP2PManager.activeManager.NonLocalPlayers[i] == steamNetworkPlayer)
                    {
                        asyncBw.WriteBits(10, 14U);
                        asyncBw.WriteBits(10, data.myCodeinterior);
                        asyncBw.WriteBits(data.BitCountForUseType, data.useTypeID);
                    }
                    else
                    {
                        // Every other player gets the full holder in message 12, to build the
                        // piece from scratch.
                        asyncBw.WriteBits(10, 12U);
                        data.Serialize(asyncBw);
                    }
                    asyncBw.WriteToNetworkWriter(netWriter);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers[i].ownerId, netWriter, EP2PSend.k_EP2PSendReliable);
                }
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        // The sender's held component becomes the built interior, and the restart
                        // keeps the model.
                        hideout.BuildItemToHideout(steamNetworkPlayer.data.myHideoutData.myComponent, data);
                        if (steamNetworkPlayer != null)
                        {
                            NetSyncManagerHideout.Player_RestartMyComponent(steamNetworkPlayer, false);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Starts a client's placement if the hideout has space. For stash pieces the server removes
    /// one matching piece, then tells everyone who is building what.
    /// </summary>
    private void OnServer_WantStartBuilding(CSteamID sender, BitReader br)
    {
        uint _hideID = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(_hideID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            SteamNetworkPlayer player;
            // A full hideout gets no reply, and the request is dropped.
            if (hideout.actualSpace < hideout.maxSpace)
            {
                Character.TypeOfRepository typeOfRepository = (Character.TypeOfRepository)((int)br.ReadBits(1));
                uint itemID = br.ReadBits(11);
                int actualStage = HideoutInterior.ReadActualStage(ref br);
                HideoutInterior hideoutInterior = null;
                HideoutStash stash = hideout.stash;
                if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out player))
                {
                    return;
                }
                if (typeOfRepository == Character.TypeOfRepository.HideoutStash)
                {
                    hideoutInterior = HideoutInterior.GetItem(itemID, actualStage);
                    // GetItem builds the piece from the received id and stage. A stash without a
                    // matching entry ends the request before anything is sent.
                    if (hideoutInterior == null || !stash.RemoveItem(hideoutInterior, -1))
                    {
                        return;
                    }
                }
                SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
                BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
                netWriter.StartMessage(MsgType.Hideout);
                asyncBw.WriteBits(10, 10U);
                asyncBw.WriteBits(5, hideout.hideoutID);
                asyncBw.WriteBits(1, (uint)typeOfRepository);
                asyncBw.WriteBits(11, itemID);
                // The stage is written as a plain 3-bit field, which receivers read back with
                // HideoutInterior.ReadActualStage.
                asyncBw.WriteBits(3, (uint)actualStage);
                asyncBw.Write(player.netId);
                asyncBw.WriteToNetworkWriter(netWriter);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter, EP2PSend.k_EP2PSendReliable);
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        if (hideoutInterior != null)
                        {
                            stash.ActualizeSlots(true, hideout, null, hideoutInterior);
                        }
                        if (player != null)
                        {
                            NetSyncManagerHideout.Player_StartMoveMyComponent(player, hideout, HideoutInterior.GetItem(itemID, actualStage), true);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Removes an item from the stash for a client. The sender gets the item back as message 9 to
    /// place in its inventory, and every other player gets message 3 to remove it from their stash
    /// copy.
    /// </summary>
    private void OnServer_Stash_WantDeleteItem(CSteamID sender, BitReader br)
    {
        uint _hideID = br.ReadBits(5);
        Hideout hideout = NetSyncManagerHideout.Get(_hideID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            int index = (int)br.ReadBits(10);
            HideoutStash stash = hideout.stash;
            BaseItem baseItem = BaseItem.DeserializeItem(ref br);
            // The slot must still hold a matching item, otherwise nothing is sent.
            if (stash.RemoveItem(baseItem, index))
            {
                SteamNetworkWriter syncNetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                BitWriter syncBw = SteamP2PManager.activeManager.SyncBw;
                for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                {
                    syncNetWriter.StartMessage(MsgType.Hideout);
                    // The loop picks one message per player. The sender's client already removed
                    // the item from its own stash view in Action_Stash_DeleteItem, so it only
                    // needs the item.
                    if (SteamP2PManager.activeManager.NonLocalPlayers[i].ownerId == sender)
                    {
                        syncBw.WriteBits(10, 9U);
                        BaseItem.SerializeItem(baseItem, ref syncBw, true);
                        syncBw.Write(false);
                        syncBw.WriteToNetworkWriter(syncNetWriter);
                        SteamP2PManager.activeManager.SendWriter(sender, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                    }
                    else
                    {
                        // Other players get the hideout id, the 10-bit slot and the item, matching
                        // what OnClient_Stash_DeleteItem reads.
                        syncBw.WriteBits(10, 3U);
                        syncBw.WriteBits(5, hideout.hideoutID);
                        syncBw.WriteBits(10, index);
                        BaseItem.SerializeItem(baseItem, ref syncBw, true);
                        syncBw.WriteToNetworkWriter(syncNetWriter);
                        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers[i].ownerId, syncNetWriter, EP2PSend.k_EP2PSendReliable);
                    }
                }
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        stash.ActualizeSlots(true, hideout, null, baseItem);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Adds an item to the stash for a client or, when the stash is full, sends the item back to
    /// the sender. If the item came from a cancelled placement, the sender's ghost is ended either
    /// way.
    /// </summary>
    private void OnServer_Stash_WantAddItem(CSteamID sender, uint hideoutID, BaseItem item, bool wasUsedForBuilding)
    {
        Hideout hideout = NetSyncManagerHideout.Get(hideoutID);
        if (hideout == null)
        {
            return;
        }
        lock (hideout.threadLock)
        {
            HideoutStash stash = hideout.stash;
            // A full stash sends message 9 with stashIsFull true, so the sender's inventory gets
            // the item back and the full-stash notice is shown.
            if (!stash.IsEnoughPlaceForItem(item))
            {
                SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
                BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
                netWriter.StartMessage(MsgType.Hideout);
                asyncBw.WriteBits(10, 9U);
                BaseItem.SerializeItem(item, ref asyncBw, false);
                asyncBw.Write(true);
                asyncBw.WriteToNetworkWriter(netWriter);
                SteamP2PManager.activeManager.SendWriter(sender, netWriter, EP2PSend.k_EP2PSendReliable);
                // For a returned placement piece, the other players are told with message 16 to
                // drop the sender's ghost, and the server drops its own copy in the queued
                // delegate.
                if (wasUsedForBuilding)
                {
                    SteamNetworkPlayer steamNetworkPlayer = null;
                    if (SteamP2PManager.activeManager.Peers.TryGetValue(sender, out steamNetworkPlayer))
                    {
                        netWriter.StartMessage(MsgType.Hideout);
                        asyncBw.WriteBits(10, 16U);
                        asyncBw.WriteBits(5, hideout.hideoutID);
                        asyncBw.Write(steamNetworkPlayer.netId);
                        asyncBw.WriteToNetworkWriter(netWriter);
                        // The sender is skipped, since its own cancel was handled on its side in
                        // Action_WantCancelBuilding.
                        for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                        {
                            if (SteamP2PManager.activeManager.NonLocalPlayers[i].netId != steamNetworkPlayer.netId)
                            {
                                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers[i].ownerId, netWriter, EP2PSend.k_EP2PSendReliable);
                            }
                        }
                        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                        {
                            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                            {
                                NetSyncManagerHideout.Player_RestartMyComponent(steamNetworkPlayer, true);
                            });
                        }
                    }
                }
            }
            else
            {
                SteamNetworkPlayer steamNetworkPlayer2 = null;
                // An unknown sender forces wasUsedForBuilding to false, so no net id is written
                // and no player is restarted below.
                if (!SteamP2PManager.activeManager.Peers.TryGetValue(sender, out steamNetworkPlayer2))
                {
                    wasUsedForBuilding = false;
                }
                hideout.stash.AddItem(item, false);
                SteamNetworkWriter netWriter2 = SteamP2PManager.activeManager.NetWriter;
                BitWriter asyncBw2 = SteamP2PManager.activeManager.AsyncBw;
                netWriter2.StartMessage(MsgType.Hideout);
                asyncBw2.WriteBits(10, 1U);
                asyncBw2.WriteBits(5, hideout.hideoutID);
                BaseItem.SerializeItem(item, ref asyncBw2, false);
                // Message 1 goes to everyone, the sender included. OnClient_Stash_AddItem then
                // adds the item to each stash copy and, when the flag is set, ends the sender's
                // ghost.
                asyncBw2.Write(wasUsedForBuilding);
                if (wasUsedForBuilding)
                {
                    asyncBw2.Write(steamNetworkPlayer2.netId);
                }
                asyncBw2.WriteToNetworkWriter(netWriter2);
                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers, netWriter2, EP2PSend.k_EP2PSendReliable);
                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                {
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
                    {
                        stash.ActualizeSlots(true, hideout, item, null);
                        if (wasUsedForBuilding)
                        {
                            NetSyncManagerHideout.Player_RestartMyComponent(steamNetworkPlayer2, true);
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// The Contains check keeps each player in the list at most once, even if a move is started
    /// again.
    /// </summary>
    public void AddBuildingPlayer(SteamNetworkPlayer player)
    {
        if (!this.actualBuildingPlayers.Contains(player))
        {
            this.actualBuildingPlayers.Add(player);
        }
    }

    /// <summary>
    /// Removes only the first entry with that net id and leaves the list unchanged when none
    /// matches.
    /// </summary>
    public void DeleteBuildingPlayer(SteamNetId netID)
    {
        for (int i = 0; i < this.actualBuildingPlayers.Count; i++)
        {
            if (this.actualBuildingPlayers[i].netId == netID)
            {
                this.actualBuildingPlayers.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Each frame, moves every building player's ghost to where that player's head is aiming. The
    /// local player can also turn the ghost with the DecorateRotate axis.
    /// </summary>
    public void OnUpdate()
    {
        for (int i = 0; i < this.actualBuildingPlayers.Count; i++)
        {
            SteamNetworkPlayer steamNetworkPlayer = this.actualBuildingPlayers[i];
            if (steamNetworkPlayer.data.myHideoutData.myComponent != null)
            {
                // The ray starts at the head and points along the head's forward direction.
                Transform headTransform = steamNetworkPlayer.GetHeadTransform();
                Vector3 direction = headTransform.rotation * Vector3.forward;
                Vector3 position = headTransform.position;
                Ray ray = new Ray(position, direction);
                // RaycastAll with an unlimited distance returns every hit on hideoutLayerMask. The
                // loop below then picks one hit, since RaycastAll does not sort its results.
                RaycastHit[] array = Physics.RaycastAll(ray, float.PositiveInfinity, NetSyncManagerHideout.hideoutLayerMask);
                // No hit at all hides the ghost and marks it as not buildable.
                if (array.Length == 0)
                {
                    if (steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).canBuild)
                    {
                        steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).canBuild = false;
                        steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).SetAllMeshRenderer(false);
                    }
                }
                else
                {
                    // Any hit first makes the ghost buildable and visible again. The selection
                    // below can still turn it back off.
                    if (!steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).canBuild)
                    {
                        steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).canBuild = true;
                        steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).SetAllMeshRenderer(true);
                    }
                    RaycastHit? nullable = null;
                    // Picks the highest usable hit point. Plain hideout surfaces always count,
                    // while a built interior counts only if it passes the size checks below.
                    for (int j = 0; j < array.Length; j++)
                    {
                        HideoutInteriorModel component = array[j].collider.transform.GetComponent<HideoutInteriorModel>();
                        if (component != null)
                        {
                            // A ghost may rest on a built interior only if it is decorable and
                            // both its contentBase and maxSiteSize are smaller than the
                            // interior's. A lower hit never replaces a higher one.
                            if (steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).isDecorable && steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).contentBase < component.contentBase && steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).maxSiteSize < component.maxSiteSize && (nullable == null || nullable.Value.point.y < array[j].point.y))
                            {
                                nullable = new RaycastHit?(array[j]);
                            }
                        }
                        else
                        {
                            // A surface that is not an interior replaces the current choice only
                            // when its point is strictly higher.
                            if (nullable != null)
                            {
                                if (nullable.Value.point.y >= array[j].point.y)
                                {
                                    continue;
                                }
                            }
                            nullable = new RaycastHit?(array[j]);
                        }
                    }
                    // When every hit was an interior that failed the size checks, the ghost is
                    // hidden and _hit keeps its previous value.
                    if (nullable == null)
                    {
                        if (steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).canBuild)
                        {
                            steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).canBuild = false;
                            steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).SetAllMeshRenderer(false);
                        }
                    }
                    else
                    {
                        // _hit is the point that Action_WantBuildItem and
                        // Action_WantFinishRelocating read when the player confirms.
                        steamNetworkPlayer.data.myHideoutData._hit = nullable.Value;
                    }
                    // Only a buildable ghost is moved: it goes to the hit point and turns about Y
                    // to the player's chosen angle.
                    if (steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).canBuild)
                    {
                        steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).transform.position = new Vector3(steamNetworkPlayer.data.myHideoutData._hit.point.x, steamNetworkPlayer.data.myHideoutData._hit.point.y, steamNetworkPlayer.data.myHideoutData._hit.point.z);
                        steamNetworkPlayer.data.myHideoutData.myComponent.GetModel(null).transform.eulerAngles = new Vector3(0f, steamNetworkPlayer.data.myHideoutData.changeRotationY, 0f);
                    }
                }
            }
            // Only the local player's input turns a ghost. Other players' angles arrive through
            // their own snapshot data.
            if (steamNetworkPlayer == SteamP2PManager.activeManager.LocalPlayer)
            {
                float axis = KeyManager.GetAxis("DecorateRotate", string.Empty);
                if (axis != 0f)
                {
                    // Each frame adds five degrees per unit of axis input.
                    this.ChangeRotation(steamNetworkPlayer, steamNetworkPlayer.data.myHideoutData.changeRotationY + axis * 5f);
                }
            }
        }
    }

    /// <summary>
    /// Stores a new ghost rotation on the player, the model and the outgoing client snapshot, and
    /// marks the snapshot field dirty so it is sent on.
    /// </summary>
    public void ChangeRotation(SteamNetworkPlayer player, float rotationY)
    {
        // The angle is wrapped into 0 to 360. For example, -10 stays -10 after %, then becomes
        // 350, and 725 becomes 5.
        rotationY %= 360f;
        if (rotationY < 0f)
        {
            rotationY += 360f;
        }
        player.data.myHideoutData.changeRotationY = rotationY;
        player.data.myHideoutData.myComponent.GetModel(null).RotationY = rotationY;
        player.data.clientSnapshotMsg.hideoutRotationY = rotationY;
        player.data.clientSnapshotMsg.hideoutRotationDirty = true;
    }

    /// <summary>
    /// Writes all hideouts and related props to a save stream in a fixed order. LoadHideouts reads
    /// them back in the same order, so anything added here must be mirrored there.
    /// </summary>
    public static void SaveHideouts(BinaryFormatter bf, FileStream stream)
    {
        // A leading true tells LoadHideouts that hideout data follows, and the int 0 after it is
        // read back and discarded.
        bf.Serialize(stream, true);
        // Each hideout is written as its id then its own Save data, so on load the id picks the
        // Hideout that reads the following bytes.
        bf.Serialize(stream, 0);
        bf.Serialize(stream, NetSyncManagerHideout.Instance.allHideouts.Count);
        foreach (KeyValuePair<uint, Hideout> keyValuePair in NetSyncManagerHideout.Instance.allHideouts)
        {
            bf.Serialize(stream, keyValuePair.Value.hideoutID);
            keyValuePair.Value.Save(bf, stream);
        }
        // Each prop block is preceded by a true flag, which the loader tests before calling that
        // block's loader.
        bf.Serialize(stream, true);
        NetSyncManagerFireplace.SaveFireplaces(bf, stream);
        bf.Serialize(stream, true);
        NetSyncManagerLocker.SaveLockers(bf, stream);
        bf.Serialize(stream, true);
        Props_Manager.Instance.SaveVendingMachines(bf, stream);
        // Nine trailing false flags end the stream. LoadHideouts reads all nine for saves above
        // 0.15, so the count must match.
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
        bf.Serialize(stream, false);
    }

    /// <summary>
    /// Reads the layout SaveHideouts writes. Saves with versionSave at or below 0.15 end after the
    /// fireplace block, so the locker, vending machine and trailing flags are read only for newer
    /// saves.
    /// </summary>
    public static void LoadHideouts(BinaryFormatter bf, FileStream stream, float versionSave)
    {
        // A false first flag means the stream has no hideout data, and nothing more is read.
        bool flag = (bool)bf.Deserialize(stream);
        if (flag)
        {
            // Discards the int written as 0 by SaveHideouts.
            bf.Deserialize(stream);
            int num = (int)bf.Deserialize(stream);
            for (int i = 0; i < num; i++)
            {
                uint hideoutID = (uint)bf.Deserialize(stream);
                Hideout hideout = NetSyncManagerHideout.Get(hideoutID);
                hideout.Load(bf, stream, versionSave);
            }
            bool flag2 = (bool)bf.Deserialize(stream);
            if (flag2)
            {
                NetSyncManagerFireplace.LoadFireplaces(bf, stream, versionSave);
            }
            // The version check guards the extra blocks, so older saves are not read past their
            // end.
            if (versionSave > 0.15f)
            {
                bool flag3 = (bool)bf.Deserialize(stream);
                if (flag3)
                {
                    NetSyncManagerLocker.LoadLockers(bf, stream, versionSave);
                }
                bool flag4 = (bool)bf.Deserialize(stream);
                if (flag4)
                {
                    Props_Manager.Instance.LoadVendingMachines(bf, stream);
                }
                // The nine trailing flags are read only to move the stream past them.
                bool flag5 = (bool)bf.Deserialize(stream);
                bool flag6 = (bool)bf.Deserialize(stream);
                bool flag7 = (bool)bf.Deserialize(stream);
                bool flag8 = (bool)bf.Deserialize(stream);
                bool flag9 = (bool)bf.Deserialize(stream);
                bool flag10 = (bool)bf.Deserialize(stream);
                bool flag11 = (bool)bf.Deserialize(stream);
                bool flag12 = (bool)bf.Deserialize(stream);
                bool flag13 = (bool)bf.Deserialize(stream);
            }
        }
    }

    /// <summary>
    /// Set in OnAwake. The static helpers and both message dispatchers reach the manager through
    /// it.
    /// </summary>
    public static NetSyncManagerHideout Instance = null;

    /// <summary>
    /// Width of hideout ids and of the counts in the snapshot, so values run from 0 to 31.
    /// </summary>
    public const int BITCOUNT_FORID = 5;

    /// <summary>
    /// Players currently holding a component. Player_StartMoveMyComponent adds them,
    /// Player_RestartMyComponent removes them, and OnUpdate and SerializeAllHideouts walk the list.
    /// </summary>
    public List<SteamNetworkPlayer> actualBuildingPlayers;

    /// <summary>
    /// Every hideout keyed by hideoutID, filled once in OnAwake from Props_Manager.
    /// </summary>
    public Dictionary<uint, Hideout> allHideouts;

    /// <summary>
    /// Placement record shared between Action_WantBuildItem and OnClient_BuildItem. A client's
    /// pending build depends on it staying as loaded until the server replies.
    /// </summary>
    public DataBuildItemHolder myDataHolder = new DataBuildItemHolder();

    /// <summary>
    /// Width of the HideoutMsgType id at the start of every hideout message.
    /// </summary>
    public const int BITCOUNT_FORHEAD = 10;

    public const int BITCOUNT_FORSLOTINDEX = 10;

    public const int BITCOUNT_FORCODEINTERIOR = 10;

    /// <summary>
    /// Per-field bit widths for interior counts, interactive counts and types, and behaviour counts
    /// and types. The literal widths passed to WriteBits and ReadBits elsewhere must agree with
    /// them.
    /// </summary>
    public const int BITCOUNT_FORINTERIOR_COUNT = 8;

    public const int BITCOUNT_FORINTERACTIVE_COUNT = 8;

    public const int BITCOUNT_FORINTERACTIVE_TYPE = 3;

    /// <summary>
    /// Three bits allow behaviour indices and encoded ids from 0 to 7.
    /// </summary>
    public const int BITCOUNT_FORBEHAVIOUR_COUNT = 3;

    public const int BITCOUNT_FORBEHAVIOUR_TYPE = 3;

    /// <summary>
    /// Where the piece being placed came from. Action_WantStartBuilding sets it, and build and
    /// cancel read it to decide whether to take from the inventory or return to the stash.
    /// </summary>
    public Character.TypeOfRepository building_SourceOfItem;

    /// <summary>
    /// Layers hit by the placement raycast in OnUpdate.
    /// </summary>
    public static int hideoutLayerMask;

    /// <summary>
    /// Every layer except 2 and 8, as computed in OnAwake.
    /// </summary>
    public static int ignorePlayerRaycast;

    public const int BITCOUNT_FORSOURCE = 1;

    public static bool wantSaveHO;

    /// <summary>
    /// Passed to StopMoveNow to say whether a piece is being put down at a new spot or sent back to
    /// where it started.
    /// </summary>
    public enum ActionBuildType
    {
        RelocatingFinish,

        RelocatingCancel,

        BuildingBuild
    }

    /// <summary>
    /// Message ids sent in the first 10 bits of each hideout message. ToServer ids are handled by
    /// OnServerHideoutMsg, and ToClient ids by OnClientHideoutMsg.
    /// </summary>
    public class HideoutMsgType
    {
        private const uint Stash = 0U;

        /// <summary>
        /// The paired ids of a request and its reply are distinct, so one dispatcher never handles
        /// the other side's messages.
        /// </summary>
        public const uint ToClient_Stash_AddItem = 1U;

        public const uint ToServer_Stash_WantAddItem = 2U;

        public const uint ToClient_Stash_DeleteItem = 3U;

        public const uint ToServer_Stash_WantDeleteItem = 4U;

        public const uint ToClient_Stash_OtherLockSlot = 5U;

        public const uint ToServer_Stash_LockSlot = 6U;

        public const uint ToClient_Stash_UnlockSlot = 7U;

        public const uint ToServer_Stash_UnlockSlot = 8U;

        public const uint ToClient_Stash_ReturnItem = 9U;

        /// <summary>
        /// The private group values equal the last id of the group before them: Build is 9, and the
        /// build ids start at 10.
        /// </summary>
        private const uint Build = 9U;

        public const uint ToClient_StartBuilding = 10U;

        public const uint ToServer_WantStartBuilding = 11U;

        public const uint ToClient_OtherBuildItem = 12U;

        public const uint ToServer_BuildItem = 13U;

        public const uint ToClient_BuildItem = 14U;

        public const uint ToServer_CancelBuilding = 15U;

        public const uint ToClient_CancelBuilding = 16U;

        public const uint ToClient_RemoveItem = 17U;

        public const uint ToServer_RemoveItem = 18U;

        public const uint ToClient_StartRelocating = 19U;

        public const uint ToServer_WantStartRelocating = 20U;

        public const uint ToServer_WantCancelRelocating = 21U;

        public const uint ToClient_CancelRelocating = 22U;

        public const uint ToClient_FinishRelocating = 23U;

        public const uint ToServer_WantFinishRelocating = 24U;

        private const uint Behavior = 24U;

        public const uint ToClient_ChangeBehaviour = 25U;

        public const uint ToServer_ChangeBehaviour = 26U;

        private const uint Upgrade = 26U;

        public const uint ToClient_UpgradeInterior = 27U;

        public const uint ToServer_UpgradeInterior = 28U;
    }
}
