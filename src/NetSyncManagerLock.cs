/*
 * Synchronizes container lock state between players, with each lock reached by locker ID through
 * NetSyncManagerLocker. Unlocking can start only from Locked and moves the lock to InProgress. The
 * host generates the combination itself and broadcasts the new status. A client instead asks the
 * server, which answers with its status and, when that was Locked, a 10-bit seed for
 * GenerateCombination. Cancelling resets a lock that is not Unlocked back to Locked and propagates
 * that the same way. Every status change happens inside the locker's threadLock, and follow-up UI
 * work is queued on SyncOperationsQueue.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using UnityEngine.Networking;
public class NetSyncManagerLock : MonoBehaviour {


    /// <summary>
    /// Values for the 1-bit message head. The same numbers serve both directions because
    /// client-bound and server-bound messages go to separate handlers.
    /// </summary>
    public class LockMsgType
    {
        public const uint ToClientChangeLockStatus = 0;
        public const uint ToServerChangeLockStatus = 0;



        public const uint ToClientOpenLockStatus = 1;
        public const uint ToServerStartUnlocking = 1;


    }

    public const int BITCOUNT_FORHEAD = 1;
    /// <summary>
    /// Used for both locker IDs and lock seeds, so both must fit in 0–1023.
    /// </summary>
    public const int BITCOUNT_FORSEED = 10;
    /// <summary>
    /// Two bits carry Lock.LockStatus values 0–3.
    /// </summary>
    public const int BITCOUNT_FORSTATUS = 2;
    public static NetSyncManagerLock Instance;

    /// <summary>
    /// The lock Action_CancelUnlocking acts on; that method returns early when this is null.
    /// </summary>
    public Lock myLock;

    public void OnAwake()
    {
        Instance = this;
    }

    public void Action_StartUnlocking(Lock _lock)
    {

        lock (_lock.myLocker.threadLock)
        {
            // Only a Locked lock can start unlocking, so requests for an InProgress or Unlocked
            // lock are dropped. Because the check and the change both sit under threadLock, two
            // callers cannot both start the same lock.
            if (_lock.actualStatus != Lock.LockStatus.Locked)
            {
                return;
            }
            _lock.actualStatus = Lock.LockStatus.InProgress;
            if (SteamP2PManager.isServer)
            {
                if (!_lock.isGenerated)
                {
                    // Next(0, 1023) yields 0–1022, which fits the 10-bit seed field.
                    _lock.GenerateCombination((uint)NetSyncManagerLocker.rnd.Next(0, 1023));
                }
                GUIManager.CreateGUILock(_lock, true);

                var NetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                NetWriter.StartMessage((short)SteamP2PMessageType.ContainerLockToClient);

                BitWriter bw = SteamP2PManager.activeManager.SyncBw;
                bw.WriteBits(BITCOUNT_FORHEAD, LockMsgType.ToClientChangeLockStatus);
                bw.WriteBits(BITCOUNT_FORSEED, _lock.myLocker.lockerID);
                bw.WriteBits(BITCOUNT_FORSTATUS, (uint)_lock.actualStatus);
                bw.WriteToNetworkWriter(NetWriter);

                // Message layout is head 0, a 10-bit locker ID and a 2-bit status; clients read it
                // in OnClientChangeLockStatus.
                SteamP2PManager.activeManager.SendWriter(_lock.myLocker.inAreaPlayers, NetWriter, EP2PSend.k_EP2PSendReliable);


            }
            else
            {
                // The client has already set InProgress locally. OnClientOpenLockStatus later
                // confirms or overrides that status from the server's answer.
                GUIManager.CreateGUILock(_lock, false);
                //send a request

                var NetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                NetWriter.StartMessage((short)SteamP2PMessageType.ContainerLockToServer);

                BitWriter bw = SteamP2PManager.activeManager.SyncBw;
                bw.WriteBits(BITCOUNT_FORHEAD, LockMsgType.ToServerStartUnlocking);
                bw.WriteBits(BITCOUNT_FORSEED, _lock.myLocker.lockerID);
                bw.WriteToNetworkWriter(NetWriter);

                SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, NetWriter, EP2PSend.k_EP2PSendReliable);

            }
        }
    }

    public void Action_CancelUnlocking(bool isPermanent = false)
    {
        var __lock = myLock;
        if (__lock == null) return;
        lock (__lock.myLocker.threadLock)
        {

            // An Unlocked lock is left as it is and nothing is sent, but the GUI is still ended
            // below.
            if (__lock.actualStatus != Lock.LockStatus.Unlocked)
            {
                __lock.actualStatus = Lock.LockStatus.Locked;
                if (SteamP2PManager.isServer)
                {
                    var NetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    NetWriter.StartMessage((short)SteamP2PMessageType.ContainerLockToClient);

                    BitWriter bw = SteamP2PManager.activeManager.SyncBw;
                    bw.WriteBits(BITCOUNT_FORHEAD, LockMsgType.ToClientChangeLockStatus);
                    bw.WriteBits(BITCOUNT_FORSEED, __lock.myLocker.lockerID);
                    bw.WriteBits(BITCOUNT_FORSTATUS, (uint)__lock.actualStatus);
                    bw.WriteToNetworkWriter(NetWriter);

                    SteamP2PManager.activeManager.SendWriter(__lock.myLocker.inAreaPlayers, NetWriter, EP2PSend.k_EP2PSendReliable);


                }
                else
                {
                    var NetWriter = SteamP2PManager.activeManager.SyncNetWriter;
                    NetWriter.StartMessage((short)SteamP2PMessageType.ContainerLockToServer);

                    BitWriter bw = SteamP2PManager.activeManager.SyncBw;
                    bw.WriteBits(BITCOUNT_FORHEAD, LockMsgType.ToServerChangeLockStatus);
                    bw.WriteBits(BITCOUNT_FORSEED, __lock.myLocker.lockerID);
                    bw.WriteBits(BITCOUNT_FORSTATUS, (uint)__lock.actualStatus);
                    bw.WriteToNetworkWriter(NetWriter);

                    // The server accepts this only as a request to return to Locked, in
                    // OnServerChangeLockStatus.
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, NetWriter, EP2PSend.k_EP2PSendReliable);

                }
            }
            }
        // Runs outside threadLock, whichever status branch was taken.
        GUIManager.GUILock.EndLockGUI(isPermanent);
    }

    public void Action_Unlock(Lock _lock)
    {
        GUIManager.GUILock.CloseGUI();
        NetSyncManagerLocker.Instance.Action_WantOpenLocker(_lock.myLocker , true);
        
    }

    public void Action_Lock(Lock _lock)
    {
        NetSyncManagerLocker.Instance.Action_WantCloseLocker( true, true);
    }


    public void Action_ServerLock(Lock _lock)
    {
        _lock.RegenerateLock();
    }

    #region CLIENT_CODE
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.ThreadSafe)]
    public static void OnClientLockMsg(SteamNetworkMessage msg)
    {
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);
        uint lockMsgType = br.ReadBits(BITCOUNT_FORHEAD);
        
        // Head values matching neither case are ignored.
        switch (lockMsgType)
        {
            case LockMsgType.ToClientChangeLockStatus:
                Instance.OnClientChangeLockStatus(br);
                
                break;

            case LockMsgType.ToClientOpenLockStatus:
                Instance.OnClientOpenLockStatus(br);
                break;
        }


    }

    private void OnClientChangeLockStatus(BitReader br)
    {

        uint LockerId = br.ReadBits(BITCOUNT_FORSEED);
        var locker = NetSyncManagerLocker.Get(LockerId);
        if (locker == null)
        {
            return;
        }
        

        lock (locker.threadLock)
        {
            var __lock = locker.myLock;
            if (__lock == null)
            {
                return;
            }
            // The status is read only after the locker and lock are found. An early return leaves
            // the rest of the message unread and skips the queued interacto reset.
            __lock.actualStatus = (Lock.LockStatus)br.ReadBits(BITCOUNT_FORSTATUS);
        }

        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
            {
                InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
            });
    }

    private void OnClientOpenLockStatus(BitReader br)
    {
      
        uint LockerId = br.ReadBits(BITCOUNT_FORSEED);
        var locker = NetSyncManagerLocker.Get(LockerId);
        if (locker == null)
        {
            return;
        }
       

            lock (locker.threadLock)
            {
                var __lock = locker.myLock;
                if (__lock == null)
                {
                    return;
                }
                var actualState = (Lock.LockStatus)br.ReadBits(BITCOUNT_FORSTATUS);
                // Locked here is the server's status at the moment it accepted this player's
                // request, and only then does the message carry a seed. The client builds its
                // combination from that seed and moves to InProgress.
                if (actualState == Lock.LockStatus.Locked)
                {
                    var seed = br.ReadBits(BITCOUNT_FORSEED);
                    __lock.GenerateCombination(seed);

                    __lock.actualStatus = Lock.LockStatus.InProgress;

                    lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                        SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() => {
                            GUIManager.GUILock.ConfirmFromServer(); ;
                        });
                }
                else
                {
                    // Otherwise the request was not granted: the client adopts the server's
                    // status, clears the interacto and closes its lock GUI.
                    __lock.actualStatus = actualState;

                    lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                        SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
                        {
                            InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
                            GUIManager.GUILock.WantCloseGUI();
                        });
                }
                
            }


    }

    #endregion


    #region  SERVER_CODE
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnServerLockMsg(SteamNetworkMessage msg)
    {
        BitReader br = SteamP2PManager.activeManager.AsyncBr;
        br.ReadNetworkWriter(msg.reader);
        uint lockMsgType = br.ReadBits(BITCOUNT_FORHEAD);

        switch (lockMsgType)
        {
            case LockMsgType.ToServerStartUnlocking:
                Instance.OnServerWantOpenLock(msg.sender, br);
                break;


            case LockMsgType.ToServerChangeLockStatus:
                Instance.OnServerChangeLockStatus(msg.sender, br);
                break;
        }


    }

    private void OnServerChangeLockStatus(CSteamID sender, BitReader br)
    {

        uint LockerId = br.ReadBits(BITCOUNT_FORSEED);
        var locker = NetSyncManagerLocker.Get(LockerId);
        if (locker == null)
        {
            return;
        }

        var NetWriter = SteamP2PManager.activeManager.NetWriter;
        BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
        lock (locker.threadLock)
        {

            var __lock = locker.myLock;
            if (__lock == null)
            {
                return;
            }

            var requestedStatus = (Lock.LockStatus)br.ReadBits(BITCOUNT_FORSTATUS);
            // Only a change to Locked is accepted, and never for a lock that is already Unlocked.
            // For example, a cancel during InProgress returns the lock to Locked.
            if (requestedStatus != Lock.LockStatus.Locked || __lock.actualStatus == Lock.LockStatus.Unlocked)
            {
                return;
            }
            __lock.actualStatus = requestedStatus;
            var player = SteamP2PManager.activeManager.Peers[sender];

            List<SteamNetworkPlayer> inArea = locker.inAreaPlayers;
            // A fresh message is built for each recipient. The requesting player is skipped
            // because it already set Locked itself before sending.
            for (int i = 0; i < inArea.Count; i++)
            {
                if (inArea[i] == player) continue;
                NetWriter.StartMessage((short)SteamP2PMessageType.ContainerLockToClient);
                bw.WriteBits(BITCOUNT_FORHEAD, LockMsgType.ToClientChangeLockStatus);
                bw.WriteBits(BITCOUNT_FORSEED, LockerId);
                bw.WriteBits(BITCOUNT_FORSTATUS, (uint)__lock.actualStatus);

                bw.WriteToNetworkWriter(NetWriter);



                SteamP2PManager.activeManager.SendWriter(inArea[i].ownerId, NetWriter, EP2PSend.k_EP2PSendReliable);

            }
        }

        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
            {
                InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
            });
        }

    private void OnServerWantOpenLock(CSteamID sender, BitReader br)
    {


        uint LockerId = br.ReadBits(BITCOUNT_FORSEED);
        var locker = NetSyncManagerLocker.Get(LockerId);
        if (locker == null)
        {
            return;
        }

        lock (locker.threadLock)
        {
            var __lock = locker.myLock;
            if (__lock == null)
            {
                return;
            }
            var NetWriter = SteamP2PManager.activeManager.NetWriter;

            BitWriter bw = SteamP2PManager.activeManager.AsyncBw;
            NetWriter.StartMessage((short)SteamP2PMessageType.ContainerLockToClient);
            bw.WriteBits(BITCOUNT_FORHEAD, LockMsgType.ToClientOpenLockStatus);
            bw.WriteBits(BITCOUNT_FORSEED, locker.lockerID);
            // The status is written before it changes to InProgress below. A granted request
            // therefore goes out as Locked, which tells the client a seed follows.
            bw.WriteBits(BITCOUNT_FORSTATUS, (uint)__lock.actualStatus);
            if (__lock.actualStatus == Lock.LockStatus.Locked)
            {

                if (SteamP2PManager.activeManager.Peers.TryGetValue(sender, out var player))
                {
                    player.data.myLockLockerID = locker.lockerID;
                }
                else
                {
                    // Without a known peer, the method returns before writing or sending, so the
                    // requester gets no answer and the lock stays Locked.
                    return;
                }
                __lock.actualStatus = Lock.LockStatus.InProgress;


                // A combination that was already generated keeps its seed, so later attempts on
                // the same lock reuse it.
                if (!__lock.isGenerated)
                {
                    __lock.GenerateCombination((uint)NetSyncManagerLocker.rnd.Next(0, 1023));

                }
                bw.WriteBits(BITCOUNT_FORSEED, __lock.seed);

                lock (SteamP2PManager.activeManager.SyncOperationsQueue)
                    SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() => {
                        InteractoGlobalManager.Instance.SetInteracto(InteractoGlobalManager.Instance.actualInteractoIndex, null);
                    });

            }
            bw.WriteToNetworkWriter(NetWriter);

            // The reply goes only to the requester. When the lock was not Locked, it carries just
            // the head, the locker ID and the status.
            SteamP2PManager.activeManager.SendWriter(sender, NetWriter, EP2PSend.k_EP2PSendReliable);
        }



    }
    #endregion

}
