/*
 * Keeps fireplaces in step between the Steam P2P server and its clients. Local actions work on the
 * static myFireplace. On the server they change it at once and queue messages to the players in
 * its area; on a client they only queue a request to the server. Every Fire message starts with a
 * 3-bit type from FireMsgType and an 8-bit fireplace ID; the server handlers check the request and
 * send snapshots back, and the client handlers apply them. OnAwake must run first, because the
 * static handlers, Get and Save/Load all go through Instance.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NetSyncManagerFireplace : MonoBehaviour
{
	/// <summary>
	/// Set only in OnAwake; every static member below dereferences it.
	/// </summary>
	public static NetSyncManagerFireplace Instance;

	/// <summary>
	/// Keyed by fireplace ID and filled from Props_Manager in OnAwake; entering scene 0 removes
	/// every non-permanent entry from it.
	/// </summary>
	public Dictionary<uint, FirePlace> allFirePlaces;

	/// <summary>
	/// Reset to 1 on scene 0 and then raised to the highest permanent fireplace ID, so permanent
	/// IDs 3 and 7 give 7, and no permanent fireplace leaves it at 1.
	/// </summary>
	public uint maxFireplaceID;

	/// <summary>
	/// The fireplace the local player is acting on; every Action_ method does nothing while it is
	/// null.
	/// </summary>
	public static FirePlace myFireplace;

    /// <summary>
    /// Bit widths for the wire format: 8 for fireplace IDs, 3 for the message type, 4 for the slot
    /// index. The send and read code writes these widths as literals.
    /// </summary>
    public const int BITCOUNT_FORID = 8;
    public const int BITCOUNT_FORHEAD = 3;
    public const int BITCOUNT_FORSLOTINDEX = 4;

	/// <summary>
	/// Types 0 and 1 go from server to client and are dispatched by OnClientFireMsg; types 2 to 4
	/// go from client to server and are dispatched by OnServerFireMsg.
	/// </summary>
	public class FireMsgType
	{
		public const uint ToClientFireSnapshot = 0;
		public const uint ToClientIgnite = 1;
		public const uint ToServerAddItem = 2;
		public const uint ToServerIgnite = 3;
		public const uint ToServerDeleteItem = 4;
	}

	/// <summary>
	/// Subscribes to scene changes, then calls the handler with 0 directly so the scene-0 reset
	/// also runs at startup.
	/// </summary>
	public void OnAwake()
	{
		NetSyncManagerFireplace.Instance = this;
		this.allFirePlaces = Props_Manager.GetAllFiresDictionary();
		SteamGameManager.Instance.OnSceneEntered += this.Instance_OnSceneEntered;
		this.Instance_OnSceneEntered(0u);
	}

	/// <summary>
	/// The server ticks every known fireplace. A client ticks only the ones in its own myFireplaces
	/// list, which OnClientAddInAreaPlayer and OnClientDeleteInAreaPlayer keep up to date.
	/// </summary>
	public void OnUpdate()
	{
		if (SteamP2PManager.isServer)
		{
			foreach (KeyValuePair<uint, FirePlace> keyValuePair in this.allFirePlaces)
			{
				keyValuePair.Value.OnUpdate();
			}
		}
		else
		{
			for (int i = 0; i < SteamP2PManager.activeManager.LocalPlayer.data.myFireplaces.Count; i++)
			{
				SteamP2PManager.activeManager.LocalPlayer.data.myFireplaces[i].OnUpdate();
			}
		}
	}

	/// <summary>
	/// Any scene ID other than 0 is ignored. Keys are collected first and removed after the loop,
	/// because removing from a Dictionary while enumerating it throws InvalidOperationException.
	/// </summary>
	private void Instance_OnSceneEntered(uint sceneID)
	{
		if (sceneID == 0u)
		{
			this.maxFireplaceID = 1u;
			List<uint> list = new List<uint>();
			foreach (KeyValuePair<uint, FirePlace> keyValuePair in this.allFirePlaces)
			{
				keyValuePair.Value.isVisible = false;
				keyValuePair.Value.inArea = false;
				if (!keyValuePair.Value.isPermanent)
				{
					list.Add(keyValuePair.Key);
				}
				else
				{
					keyValuePair.Value.RestartFireplace();
					if (this.maxFireplaceID < keyValuePair.Value.firePlaceID)
					{
						this.maxFireplaceID = keyValuePair.Value.firePlaceID;
					}
				}
			}
			for (int i = 0; i < list.Count; i++)
			{
				this.allFirePlaces.Remove(list[i]);
			}
		}
	}

	/// <summary>
	/// Returns null when the ID is unknown, because TryGetValue leaves the out value at its
	/// default.
	/// </summary>
	public static FirePlace Get(uint fireID)
	{
		FirePlace result;
		NetSyncManagerFireplace.Instance.allFirePlaces.TryGetValue(fireID, out result);
		return result;
	}

	/// <summary>
	/// On the server the fireplace is only marked available. On a client, the join is handed to
	/// NetSyncManagerArea with true, and Action_DeleteInAreaPlayer passes false for a leave.
	/// </summary>
	public void Action_AddInAreaPlayer(FirePlace _fire)
	{
		if (SteamP2PManager.isServer)
		{
			_fire.isAvailable = true;
			return;
		}
		NetSyncManagerArea.Instance.AreaIsDirty(_fire, true);
	}

	public void Action_DeleteInAreaPlayer(FirePlace _fire)
	{
		if (SteamP2PManager.isServer)
		{
			_fire.isAvailable = true;
			return;
		}
		NetSyncManagerArea.Instance.AreaIsDirty(_fire, false);
	}

	/// <summary>
	/// Acts only while the fire is not burning, and checks this under the fireplace lock. The
	/// server lights it at once and sends type 1 to each in-area player. A client sends a type 3
	/// request and changes nothing locally; the fire is lit when the server's type 1 message
	/// reaches OnClientIgnite.
	/// </summary>
	public void Action_Ignite()
	{
		if (NetSyncManagerFireplace.myFireplace != null)
		{
			lock (NetSyncManagerFireplace.myFireplace.threadLock)
			{
				if (!NetSyncManagerFireplace.myFireplace.InFire)
				{
					if (SteamP2PManager.isServer)
					{
						NetSyncManagerFireplace.myFireplace.IgniteFire();
						NetSyncManagerFireplace.myFireplace.ActualizeSlots(true);
						lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
						{
							// The delegate reads myFireplace when it runs, not when it is queued,
							// so it uses whatever fireplace is current at that moment.
							SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate
							{
								SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
								BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
								for (int num6 = 0; num6 < NetSyncManagerFireplace.myFireplace.inAreaPlayers.Count; num6 = num6 + 1)
								{
									netWriter.StartMessage(MsgType.Fire);
									asyncBw.WriteBits(3, 1u);
									asyncBw.WriteBits(8, NetSyncManagerFireplace.myFireplace.firePlaceID);
									asyncBw.WriteToNetworkWriter(netWriter);
									SteamP2PManager.activeManager.SendWriter(NetSyncManagerFireplace.myFireplace.inAreaPlayers[num6].ownerId, netWriter, EP2PSend.k_EP2PSendReliable);
								}
							}
							);
						}
					}
					else
					{
						lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
						{
							SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate
							{
								SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
								BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
								netWriter.StartMessage(MsgType.Fire);
								asyncBw.WriteBits(3, 3u);
								asyncBw.WriteBits(8, NetSyncManagerFireplace.myFireplace.firePlaceID);
								asyncBw.WriteToNetworkWriter(netWriter);
								SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, netWriter, EP2PSend.k_EP2PSendReliable);
							}
							);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Writes only the 8-bit ID, with no type header and no state.
	/// </summary>
	public void InsertAreaData(FirePlace _fire, BitWriter bw)
	{
		bw.WriteBits(8, _fire.firePlaceID);
	}

	/// <summary>
	/// Acts only while the fireplace is not full. On a client the item leaves the inventory before
	/// the server answers. If the server then finds the fireplace full, OnServerAddItem sends the
	/// item back inside a snapshot, and OnClientFireplaceSnapshot puts it back in the inventory.
	/// </summary>
	public void Action_AddItem(BaseItem item, uint sourceSlotID, bool deleteItemFromInventory)
	{
		if (NetSyncManagerFireplace.myFireplace != null)
		{
			lock (NetSyncManagerFireplace.myFireplace.threadLock)
			{
				if (!NetSyncManagerFireplace.myFireplace.isFull)
				{
					if (SteamP2PManager.isServer)
					{
						NetSyncManagerFireplace.myFireplace.AddItem(item);
						NetSyncManagerFireplace.myFireplace.ActualizeSlots(true);
						if (deleteItemFromInventory)
						{
							global::Character.RemoveItemByIndex(sourceSlotID, 1, true);
						}
						lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
						{
							SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate
							{
								// The snapshot sent to each in-area player carries no item,
								// because on the server the inventory change has already happened
								// locally.
								for (int num6 = 0; num6 < NetSyncManagerFireplace.myFireplace.inAreaPlayers.Count; num6 = num6 + 1)
								{
									this.SendFireSnapshot(NetSyncManagerFireplace.myFireplace.inAreaPlayers[num6].ownerId, NetSyncManagerFireplace.myFireplace, null);
								}
							}
							);
						}
					}
					else
					{
						if (deleteItemFromInventory)
						{
							global::Character.RemoveItemByIndex(sourceSlotID, 1, true);
						}
						lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
						{
							SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate
							{
								SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
								netWriter.StartMessage(MsgType.Fire);
								BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
								asyncBw.WriteBits(3, 2u);
								asyncBw.WriteBits(8, NetSyncManagerFireplace.myFireplace.firePlaceID);
								// The item goes right after the type and ID; OnServerAddItem reads
								// it in that order.
								BaseItem.SerializeItem(item, ref asyncBw, false);
								asyncBw.WriteToNetworkWriter(netWriter);
								SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, netWriter, EP2PSend.k_EP2PSendReliable);
							}
							);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Needs a fire that is not burning, a slot index below items.Count, a non-null item and room
	/// in the inventory. The server moves the item into its own inventory at once. A client only
	/// deletes the slot locally and gets the item later, when the server's snapshot returns it.
	/// Both paths clear lockedSlots before refreshing the slots.
	/// </summary>
	public void Action_DeleteItem(uint slotID)
	{
		if (NetSyncManagerFireplace.myFireplace != null)
		{
			lock (NetSyncManagerFireplace.myFireplace.threadLock)
			{
				if (!NetSyncManagerFireplace.myFireplace.InFire)
				{
					if (SteamP2PManager.isServer)
					{
						int num = (int)slotID;
						if (NetSyncManagerFireplace.myFireplace.items.Count > num)
						{
							BaseItem baseItem = NetSyncManagerFireplace.myFireplace.items[num];
							if (baseItem != null && global::Character.IsEnoughPlaceForItem(baseItem))
							{
								global::Character.AddItemToInventory(NetSyncManagerFireplace.myFireplace.items[num]);
								NetSyncManagerFireplace.myFireplace.DeleteItem(num);
								NetSyncManagerFireplace.myFireplace.lockedSlots.Clear();
								NetSyncManagerFireplace.myFireplace.ActualizeSlots(true);
								lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
								{
									SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate
									{
										for (int index = 0; index < NetSyncManagerFireplace.myFireplace.inAreaPlayers.Count; index++)
										{
											this.SendFireSnapshot(NetSyncManagerFireplace.myFireplace.inAreaPlayers[index].ownerId, NetSyncManagerFireplace.myFireplace, null);
										}
									}
									);
								}
							}
						}
					}
					else
					{
						int num2 = (int)slotID;
						if (NetSyncManagerFireplace.myFireplace.items.Count > num2)
						{
							BaseItem baseItem2 = NetSyncManagerFireplace.myFireplace.items[num2];
							if (baseItem2 != null && global::Character.IsEnoughPlaceForItem(baseItem2))
							{
								NetSyncManagerFireplace.myFireplace.DeleteItem(num2);
								NetSyncManagerFireplace.myFireplace.lockedSlots.Clear();
								NetSyncManagerFireplace.myFireplace.ActualizeSlots(true);
								lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
								{
									SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(delegate
									{
										SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
										netWriter.StartMessage(MsgType.Fire);
										BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
										asyncBw.WriteBits(3, 4u);
										asyncBw.WriteBits(8, NetSyncManagerFireplace.myFireplace.firePlaceID);
										// A 4-bit slot and an 11-bit item ID, so only slots 0 to
										// 15 and item IDs below 2048 fit. OnServerDeleteItem reads
										// them in this order and compares the item ID to what is
										// actually in the slot.
										asyncBw.WriteBits(4, slotID);
										asyncBw.WriteBits(11, baseItem2.id);
										asyncBw.WriteToNetworkWriter(netWriter);
										SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, netWriter, EP2PSend.k_EP2PSendReliable);
									}
									);
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Changes only the local slot state and sends no network message; Action_WantUnlockSlot below
	/// works the same way.
	/// </summary>
	public void Action_WantLockSlot(uint _slotID)
	{
		if (NetSyncManagerFireplace.myFireplace != null)
		{
			lock (NetSyncManagerFireplace.myFireplace.threadLock)
			{
				NetSyncManagerFireplace.myFireplace.LockSlot(_slotID);
				NetSyncManagerFireplace.myFireplace.ActualizeSlots(true);
			}
		}
	}

	public void Action_WantUnlockSlot(uint _slotID)
	{
		if (NetSyncManagerFireplace.myFireplace != null)
		{
			lock (NetSyncManagerFireplace.myFireplace.threadLock)
			{
				NetSyncManagerFireplace.myFireplace.UnlockSlot(_slotID);
				NetSyncManagerFireplace.myFireplace.ActualizeSlots(true);
			}
		}
	}

	/// <summary>
	/// Reads the 3-bit type from the shared async reader; only types 0 and 1 are handled and any
	/// other value is ignored.
	/// </summary>
	[MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
	public static void OnClientFireMsg(SteamNetworkMessage msg)
	{
		BitReader asyncBr = SteamP2PManager.activeManager.AsyncBr;
		asyncBr.ReadNetworkWriter(msg.reader);
		switch (asyncBr.ReadBits(3))
		{
		case 0:
			NetSyncManagerFireplace.Instance.OnClientFireplaceSnapshot(asyncBr);
			break;
		case 1:
			NetSyncManagerFireplace.Instance.OnClientIgnite(asyncBr);
			break;
		}
	}

	/// <summary>
	/// Reads the format InsertFireSnapshot writes, an ID followed by the full state. Adding the
	/// fireplace to myFireplaces makes OnUpdate start ticking it on this client.
	/// </summary>
	public void OnClientAddInAreaPlayer(BitReader br)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		lock (fire.threadLock)
		{
			fire.Deserialize(ref br);
			fire.isAvailable = true;
			fire.ActualizeSlots(false);
			SteamP2PManager.activeManager.LocalPlayer.data.myFireplaces.Add(fire);
		}
	}

	/// <summary>
	/// The read order must match SendFireSnapshot: ID, 24-bit packet ID, item flag, optional item,
	/// then state. Older snapshots are dropped: with lastPacketId 10, packet 12 is applied and sets
	/// it to 12, and a later packet 11 is skipped. A returned item is still granted even when the
	/// state is skipped.
	/// </summary>
	private void OnClientFireplaceSnapshot(BitReader br)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		BaseItem item = null;
		lock (fire.threadLock)
		{
			uint num = br.ReadBits(24);
			if(br.ReadBool())
			{
				item = BaseItem.DeserializeItem(ref br);
			}
			bool fireIsDirty = false;
			if (num > fire.lastPacketId)
			{
				fire.Deserialize(ref br);
				fire.isAvailable = true;
				fire.lastPacketId = num;
				fireIsDirty = true;
			}
			// The slot refresh and the inventory change are queued on SyncOperationsQueue rather
			// than done on this handler's thread. The delegate captures fireIsDirty and item.
			lock (SteamP2PManager.activeManager.SyncOperationsQueue)
			{
				SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(delegate
				{
					if (fireIsDirty)
					{
						fire.ActualizeSlots(true);
					}
					if (item != null)
					{
						global::Character.AddItemToInventory(item);
					}
				});
			}
		}
	}

	/// <summary>
	/// Lights the fire without checking InFire, because the server only sends this message after
	/// its own check.
	/// </summary>
	private void OnClientIgnite(BitReader br)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace firePlace = NetSyncManagerFireplace.Get(firePlaceID);
		lock (firePlace.threadLock)
		{
			firePlace.IgniteFire();
			firePlace.ActualizeSlots(false);
		}
	}

	/// <summary>
	/// Removing the fireplace from myFireplaces stops OnUpdate from ticking it on this client.
	/// </summary>
	public void OnClientDeleteInAreaPlayer(BitReader br)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		lock (fire.threadLock)
		{
			fire.isAvailable = false;
			SteamP2PManager.activeManager.LocalPlayer.data.myFireplaces.Remove(fire);
		}
	}

	/// <summary>
	/// Handles types 2 to 4 and passes the sender on, so the handlers can reply to the requesting
	/// peer.
	/// </summary>
	[MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
	public static void OnServerFireMsg(SteamNetworkMessage msg)
	{
		BitReader asyncBr = SteamP2PManager.activeManager.AsyncBr;
		asyncBr.ReadNetworkWriter(msg.reader);
		switch (asyncBr.ReadBits(3))
		{
		case 2:
			NetSyncManagerFireplace.Instance.OnServerAddItem(msg.sender, asyncBr);
			break;
		case 3:
			NetSyncManagerFireplace.Instance.OnServerIgnite(msg.sender, asyncBr);
			break;
		case 4:
			NetSyncManagerFireplace.Instance.OnServerDeleteItem(msg.sender, asyncBr);
			break;
		}
	}

	/// <summary>
	/// Records the fireplace on the sender's peer data and adds the peer to its area. It then
	/// writes the ID and full state into bw, which OnClientAddInAreaPlayer reads.
	/// </summary>
	public void OnServerAddInAreaPlayer(CSteamID senderID, BitReader br, BitWriter bw)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		lock (fire.threadLock)
		{
			SteamP2PManager.activeManager.Peers[senderID].data.myFireplaces.Add(fire);
			fire.AddPlayerInArea(SteamP2PManager.activeManager.Peers[senderID]);
			this.InsertFireSnapshot(fire, bw);
		}
	}

	/// <summary>
	/// An unknown ID returns after reading only the ID. If the fireplace is full, only the sender
	/// gets a snapshot, carrying its item back. Otherwise the item is added and every in-area
	/// player, including the sender, gets a snapshot without an item.
	/// </summary>
	private void OnServerAddItem(CSteamID sender, BitReader br)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		if (fire == null)
		{
			return;
		}
		BaseItem itemToAdd = BaseItem.DeserializeItem(ref br);
		SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
		BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
		lock (fire.threadLock)
		{
			if (fire.isFull)
			{
				SendFireSnapshot(sender, fire, itemToAdd);
				return;
			}
			fire.AddItem(itemToAdd);
			fire.ActualizeSlots(false);
            for (int i = 0; i < fire.inAreaPlayers.Count; i++)
            {
                SendFireSnapshot(fire.inAreaPlayers[i].ownerId, fire);
            }
		}
	}

	/// <summary>
	/// The slot and item ID are read before the null check, and are ignored if the fireplace is
	/// unknown. Deletion needs a fire that is not burning, a slot in range and a matching item ID,
	/// which rejects requests made against an outdated view. The sender's snapshot carries the
	/// removed item so it lands in their inventory; other players get a plain snapshot.
	/// </summary>
	private void OnServerDeleteItem(CSteamID sender, BitReader br)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		int slotId = (int)br.ReadBits(4);
		uint itemId = br.ReadBits(11);
		if (fire == null)
		{
			return;
		}
		lock (fire.threadLock)
		{
			if (!fire.InFire && fire.items.Count > slotId)
			{
				BaseItem baseItem = fire.items[slotId];
				if (baseItem !=null && fire.items[slotId].id == itemId)
				{
					fire.DeleteItem(slotId);
					fire.ActualizeSlots(false);
					for (int i = 0; i < fire.inAreaPlayers.Count; i++)
					{
						if(fire.inAreaPlayers[i].ownerId == sender)
						{
							SendFireSnapshot(fire.inAreaPlayers[i].ownerId, fire, baseItem);
                        }
                        else
                        {
							SendFireSnapshot(fire.inAreaPlayers[i].ownerId, fire);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// A request for a fire that is already burning is ignored. Otherwise every in-area player,
	/// including the sender, gets a type 1 message, which OnClientIgnite acts on.
	/// </summary>
	private void OnServerIgnite(CSteamID sender, BitReader br)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		if (fire == null)
		{
			return;
		}
		lock (fire.threadLock)
		{
			if (!fire.InFire)
			{
				fire.IgniteFire();
				fire.ActualizeSlots(false);
				SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
				BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
				for (int i = 0; i < fire.inAreaPlayers.Count; i++)
				{
					netWriter.StartMessage(MsgType.Fire);
					asyncBw.WriteBits(3, 1u);
					asyncBw.WriteBits(8, fire.firePlaceID);
					asyncBw.WriteToNetworkWriter(netWriter);
					SteamP2PManager.activeManager.SendWriter(fire.inAreaPlayers[i].ownerId, netWriter, EP2PSend.k_EP2PSendReliable);
				}
			}
		}
	}

	/// <summary>
	/// Undoes OnServerAddInAreaPlayer and writes only the ID back into bw.
	/// </summary>
	public void OnServerDeleteInAreaPlayer(CSteamID senderID, BitReader br, BitWriter bw)
	{
		uint firePlaceID = br.ReadBits(8);
		FirePlace fire = NetSyncManagerFireplace.Get(firePlaceID);
		lock (fire.threadLock)
		{
			SteamP2PManager.activeManager.Peers[senderID].data.myFireplaces.Remove(fire);
			fire.DeletePlayerInArea(SteamP2PManager.activeManager.Peers[senderID].netId);
			bw.WriteBits(8, fire.firePlaceID);
		}
	}

	/// <summary>
	/// Bit layout: 3-bit type 0, 8-bit ID, 24-bit actualPacketID, a 1-bit item flag, the item if
	/// the flag is set, then the fireplace state. The packet ID lets the receiver drop snapshots
	/// older than the last one it applied.
	/// </summary>
	private void SendFireSnapshot(CSteamID receiver, FirePlace fire, BaseItem item = null)
	{
		SteamNetworkWriter netWriter = SteamP2PManager.activeManager.NetWriter;
		netWriter.StartMessage(MsgType.Fire);
		BitWriter asyncBw = SteamP2PManager.activeManager.AsyncBw;
		asyncBw.WriteBits(3, 0u);
		asyncBw.WriteBits(8, fire.firePlaceID);
		asyncBw.WriteBits(24, SteamP2PManager.actualPacketID);
		if (item == null)
		{
			asyncBw.Write(false);
		}
		else
		{
			asyncBw.Write(true);
			BaseItem.SerializeItem(item, ref asyncBw, false);
		}
		fire.Serialize(ref asyncBw, false);
		asyncBw.WriteToNetworkWriter(netWriter);
		SteamP2PManager.activeManager.SendWriter(receiver, netWriter, EP2PSend.k_EP2PSendReliable);
	}

	/// <summary>
	/// Omits the type and packet ID, because this data is embedded in the reply that bw belongs to.
	/// </summary>
	private void InsertFireSnapshot(FirePlace fire, BitWriter bw)
	{
		bw.WriteBits(8, fire.firePlaceID);
		fire.Serialize(ref bw, false);
	}

	/// <summary>
	/// Writes the count first, then for each fireplace its ID followed by its own Save data;
	/// LoadFireplaces reads them back in the same order.
	/// </summary>
	public static void SaveFireplaces(global::System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, global::System.IO.FileStream stream)
	{
		bf.Serialize(stream, NetSyncManagerFireplace.Instance.allFirePlaces.Count);
		foreach (KeyValuePair<uint, FirePlace> keyValuePair in NetSyncManagerFireplace.Instance.allFirePlaces)
		{
			bf.Serialize(stream, keyValuePair.Value.firePlaceID);
			keyValuePair.Value.Save(bf, stream);
		}
	}

	/// <summary>
	/// Each saved ID is looked up with Get, so every ID must already be in allFirePlaces when
	/// loading; Get returns null for an unknown ID.
	/// </summary>
	public static void LoadFireplaces(global::System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf, global::System.IO.FileStream stream, float version)
	{
		int num = (int)bf.Deserialize(stream);
		for (int i = 0; i < num; i++)
		{
			uint fireID = (uint)bf.Deserialize(stream);
			FirePlace fire = NetSyncManagerFireplace.Get(fireID);
			fire.Load(bf, stream, version);
		}
	}
}
