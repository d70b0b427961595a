/*
 * Keeps a short on-screen chat log and sends lines between Steam peers. ChatActive opens and
 * closes the input. Pressing Enter puts the line in the log and queues a network send: the host
 * sends to every remote player, and a client sends to the host, which relays it to the others.
 * Incoming lines pass through the sync operations queue into the same log. Update fades each line
 * after its delay and switches the component off once every line is invisible.
 */
using Steamworks;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatManager : MonoBehaviour 
{
    public static ChatManager Instance;
    bool isActive;
    public static bool IsActive { get { return Instance.isActive; } }

    [SerializeField]
    GameObject input;
    [SerializeField]
    TMP_InputField inputField;

    [Serializable]
    class ChatTextField
    {
        public TextMeshProUGUI tmpValue;
        public float fadeOutTime;
        /// <summary>
        /// Seconds a new line stays fully visible before fading starts.
        /// </summary>
        public const float fadeOutDelay = 25f;
    }
    [SerializeField]
    ChatTextField[] textFields;

    void Awake()
    {
        Instance = this;
        // onEndEdit also fires when the field loses focus, so the line is sent only if Enter was
        // pressed this frame. Either way the input closes.
        inputField.onEndEdit.AddListener((string val) =>{
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                SayNewMessage();
            }
            ChatActive(false);
        });
    }
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) && input.activeInHierarchy)
        {
            ChatActive(false);
        }
        float t = Time.time;
        bool notifyEnd = false;
        for (int i = 0; i < textFields.Length; i++)
        {
            var field = textFields[i];
            // After its delay a line loses 0.6 alpha per second, so a fully opaque line vanishes
            // about 1.7 seconds later.
            if (t >= field.fadeOutTime)
                field.tmpValue.color = new Color(0.831f, 0.709f, 0.603f, Mathf.Clamp01(field.tmpValue.color.a - 0.6f * Time.deltaTime));
            if (field.tmpValue.color.a > 0.0f)
                notifyEnd = true;
        }
        // Once every line is invisible the component disables itself to stop per-frame work. Both
        // message paths set enabled back to true.
        if (!notifyEnd)
            enabled = false;
    }
    public static void ChatActive(bool value)
    {
        if (Instance == null)
            return;

        // Closing always goes through. Opening needs no other GUI up (or the rest place in sleep)
        // and the decorate GUI off; otherwise the call does nothing.
        if (!value)
        {
            Instance.input.SetActive(false);
            Instance.inputField.text = string.Empty;
            Instance.isActive = false;
        }
        else if (!GUIManager.isGUIActive || GUIManager.GUIRestplace.myRestStatus == GUIRestplaceManager.RestStatus.InSleep)
        {
            if(GUIManager.isGUIDecorateActive == false)
            {
                Instance.input.SetActive(true);
                Instance.inputField.ActivateInputField();
                Instance.isActive = true;
            }
        }
    }

    void SayNewMessage()
    {
        if (inputField.text == string.Empty)
        {
            return;
        }

        // Shifts each line down one slot, working from the end so nothing is overwritten before it
        // is copied, and drops the last slot's content. With three fields, slot 1 moves to 2, then
        // slot 0 moves to 1, which frees slot 0.
        for (int i = textFields.Length - 2; i >= 0; i--)
        {
            textFields[i + 1].tmpValue.text = textFields[i].tmpValue.text;
            textFields[i + 1].tmpValue.color = textFields[i].tmpValue.color;
            textFields[i + 1].fadeOutTime = textFields[i].fadeOutTime;
        }
        ChatTextField f = textFields[0];
        // The local echo uses the player's own Steam persona name.
        f.tmpValue.text = SteamFriends.GetPersonaName() + ": " + inputField.text;
        f.tmpValue.color = new Color(0.831f, 0.709f, 0.603f);
        f.fadeOutTime = Time.time + ChatTextField.fadeOutDelay;

        SendNewMessage(inputField.text);
        enabled = true;
    }
    void ReceivedNewMessage(CSteamID sender, string text)
    {
        for (int i = textFields.Length - 2; i >= 0; i--)
        {
            textFields[i + 1].tmpValue.text = textFields[i].tmpValue.text;
            textFields[i + 1].tmpValue.color = textFields[i].tmpValue.color;
            textFields[i + 1].fadeOutTime = textFields[i].fadeOutTime;
        }
        ChatTextField f = textFields[0];
        f.tmpValue.text = SteamFriends.GetFriendPersonaName(sender) + ": " + text;
        f.tmpValue.color = new Color(0.831f, 0.709f, 0.603f);
        f.fadeOutTime = Time.time + ChatTextField.fadeOutDelay;
        enabled = true;
    }


    #region Network stuff

    void SendNewMessage(string text)
    {
        // The send runs later from the async operations queue. The queue object is locked while
        // enqueueing, as every enqueue in this class does.
        lock (SteamP2PManager.activeManager.AsyncOperationsQueue)
        {
            SteamP2PManager.activeManager.AsyncOperationsQueue.Enqueue(() =>
            {
                if (SteamP2PManager.isServer)
                {
                    for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
                    {
                        SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                        // Host messages put the local player's net id before the text, in the
                        // order OnClientChatMsg reads them. The writer is restarted for each
                        // recipient.
                        writer.StartMessage((short)ServerToClientMessage.ChatMessage);
                        writer.Write(SteamP2PManager.activeManager.LocalPlayer.netId);
                        writer.Write(text);
                        SteamP2PManager.activeManager.SendWriter(SteamP2PManager.activeManager.NonLocalPlayers[i].ownerId, writer, EP2PSend.k_EP2PSendReliable);
                    }
                }
                else
                {
                    SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
                    // Client messages carry only the text, because the host recovers the sender
                    // from the packet's Steam id.
                    writer.StartMessage((short)ClientToServerMessage.ChatMessage);
                    writer.Write(text);
                    SteamP2PManager.activeManager.SendWriter(SteamP2PManager.serverID, writer, EP2PSend.k_EP2PSendReliable);
                }
            });
        }
    }

    /// <summary>
    /// Runs on the host for a client's line. It shows the line through the sync queue, then relays
    /// it to each other remote player with the sender's net id attached so they can look up the
    /// name.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnServerChatMsg(SteamNetworkMessage msg)
    {
        SteamNetworkReader reader = msg.reader;

        string text = reader.ReadString();

        lock (SteamP2PManager.activeManager.SyncOperationsQueue)
        {
            SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
            {
                Instance.ReceivedNewMessage(msg.sender, text);
            });
        }

        SteamNetId senderId = SteamP2PManager.activeManager.Peers[msg.sender].netId;
        for (int i = 0; i < SteamP2PManager.activeManager.NonLocalPlayers.Count; i++)
        {
            CSteamID id = SteamP2PManager.activeManager.NonLocalPlayers[i].ownerId;
            // The sender is skipped because it has already shown its own line.
            if (id == msg.sender)
                continue;
            SteamNetworkWriter writer = SteamP2PManager.activeManager.NetWriter;
            writer.StartMessage((short)ServerToClientMessage.ChatMessage);
            writer.Write(senderId);
            writer.Write(text);
            SteamP2PManager.activeManager.SendWriter(id, writer, EP2PSend.k_EP2PSendReliable);
        }
    }
    /// <summary>
    /// Runs on a client for a relayed line. If the net id matches no known player, the message is
    /// dropped silently.
    /// </summary>
    [MessageHandler(MessageHandlerAttribute.SafetyLevel.PartialySafe)]
    public static void OnClientChatMsg(SteamNetworkMessage msg)
    {
        SteamNetworkReader reader = msg.reader;
        SteamNetId senderId = reader.ReadNetId();
        string text = reader.ReadString();
        SteamNetworkPlayer senderPlayer = SteamP2PManager.activeManager.GetPlayerValue(senderId);
        if (senderPlayer != null)
        {
            CSteamID msgSender = senderPlayer.ownerId;
            lock (SteamP2PManager.activeManager.SyncOperationsQueue)
            {
                SteamP2PManager.activeManager.SyncOperationsQueue.Enqueue(() =>
                {
                    Instance.ReceivedNewMessage(msgSender, text);
                });
            }
        }
    }

    #endregion
}
