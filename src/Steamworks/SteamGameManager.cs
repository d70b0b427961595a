using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Steamworks
{
    /// <summary>
    /// The session: its lobby, the menus' host and join calls, and the scene state, 0 in the menu and
    /// 1 in the city, announced through OnSceneEntered when it changes. The host's lobby is private
    /// while the host screen is open and gets its type when the game starts. A game played alone is
    /// a server with one player. In the city the character is loaded after the local player is
    /// spawned, saved every SaveLoadManager.autoSaveInterval and when leaving.
    /// </summary>
    public class SteamGameManager : MonoBehaviour
    {
        /// <summary>
        /// Which lobbies the join screen lists: public ones or friends-only ones.
        /// </summary>
        public enum LobbyType
        {
            Open,
            Friends
        }

        /// <summary>
        /// Lobby data key of the lobby's ELobbyType as a number, which the join screen filters by.
        /// </summary>
        public const string LobbyTypeKey = "lobbyType";

        const float LobbyPollInterval = 0.25f;
        const float ConnectingDotsInterval = 0.5f;
        const float ConnectionTimeout = 15f;

        public static SteamGameManager Instance;

        public event Action<uint> OnSceneEntered;
        public event Action LobbyDataUpdated;

        public LobbyType lobbyType = LobbyType.Open;
        public int currentMaxPlayers = 4;
        public ELobbyType actualLobbyType = ELobbyType.k_ELobbyTypePublic;
        public List<Transform> spawnPoints = new List<Transform>();

        [SerializeField]
        GameObject localPlayerPrefab;
        [SerializeField]
        GameObject nonLocalPlayerPrefab;

        CSteamID lobbyId;
        uint scene;
        readonly List<CSteamID> lobbies = new List<CSteamID>();
        CSteamID selectedLobby;
        bool connecting;
        float connectingSince;
        float nextConnectingDots;
        float nextLobbyPoll;
        string lobbySignature;

        public CSteamID LobbyId { get { return lobbyId; } }

        public CSteamID UserId { get { return SteamUser.GetSteamID(); } }

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }

        public bool InTheGame()
        {
            return scene == 1;
        }

        void Update()
        {
            if (SteamP2PManager.activeManager != null)
            {
                SteamP2PManager.activeManager.OnUpdate();
            }
            float time = Time.time;
            if (connecting)
            {
                if (time - connectingSince >= ConnectionTimeout)
                {
                    Leave();
                    GUIMenuManager.Instance.OnConnectionTimeout();
                }
                else if (time >= nextConnectingDots)
                {
                    nextConnectingDots = time + ConnectingDotsInterval;
                    GUIMenuManager.Instance.joinManager.UpdateConnectingScreen();
                }
            }
            if (LobbyDataUpdated != null && lobbyId != CSteamID.Nil && time >= nextLobbyPoll)
            {
                nextLobbyPoll = time + LobbyPollInterval;
                string signature = LobbySignature();
                if (signature != lobbySignature)
                {
                    lobbySignature = signature;
                    LobbyDataUpdated();
                }
            }
            if (scene == 1 && time - SaveLoadManager.lastAutoSave >= SaveLoadManager.autoSaveInterval)
            {
                SaveLoadManager.lastAutoSave = time;
                SteamP2PManager.activeManager.LocalPlayer.UpdateLocalSnapshot();
                SaveLoadManager.AutoSave(SteamP2PManager.isServer);
            }
        }

        /// <summary>
        /// Owner, member limit, members and data of the lobby: a change in any raises
        /// LobbyDataUpdated.
        /// </summary>
        string LobbySignature()
        {
            StringBuilder signature = new StringBuilder();
            signature.Append(SteamMatchmaking.GetLobbyOwner(lobbyId)).Append('|').Append(SteamMatchmaking.GetLobbyMemberLimit(lobbyId));
            int members = SteamMatchmaking.GetNumLobbyMembers(lobbyId);
            for (int i = 0; i < members; i++)
            {
                signature.Append('|').Append(SteamMatchmaking.GetLobbyMemberByIndex(lobbyId, i));
            }
            int count = SteamMatchmaking.GetLobbyDataCount(lobbyId);
            for (int i = 0; i < count; i++)
            {
                string key;
                string value;
                SteamMatchmaking.GetLobbyDataByIndex(lobbyId, i, out key, 256, out value, 8192);
                signature.Append('|').Append(key).Append('=').Append(value);
            }
            return signature.ToString();
        }

        /// <summary>
        /// The host screen's lobby: a new private one named after the user, whose world slots the
        /// host screen then fills.
        /// </summary>
        public void CreateLobby()
        {
            OpenLobby();
            GUIMenuManager.Instance.hostManager.OnCreateLobby();
        }

        void OpenLobby()
        {
            if (lobbyId != CSteamID.Nil)
            {
                SteamMatchmaking.LeaveLobby(lobbyId);
            }
            lobbyId = SteamMatchmaking.CreateLobby(ELobbyType.k_ELobbyTypePrivate, currentMaxPlayers);
            lobbySignature = null;
            SteamMatchmaking.SetLobbyData(lobbyId, "name", SteamFriends.GetPersonaName());
        }

        /// <summary>
        /// Hosts the world chosen on the host screen: the lobby takes its player limit and type, and
        /// the server starts; its own player connects through the loopback and enters the city.
        /// </summary>
        public void StartGame()
        {
            if (SteamP2PManager.activeManager != null)
            {
                return;
            }
            if (lobbyId == CSteamID.Nil)
            {
                OpenLobby();
            }
            SteamMatchmaking.SetLobbyMemberLimit(lobbyId, currentMaxPlayers);
            SteamMatchmaking.SetLobbyType(lobbyId, actualLobbyType);
            SteamMatchmaking.SetLobbyData(lobbyId, LobbyTypeKey, ((int)actualLobbyType).ToString());
            SteamP2PServer server = new SteamP2PServer();
            server.Start(UserId);
            server.Connect();
        }

        /// <summary>
        /// Lists the lobbies of the chosen type, but one's own, on the join screen.
        /// </summary>
        public void RefreshLobbyList()
        {
            GUIMenuJoinManager join = GUIMenuManager.Instance.joinManager;
            join.OnRefreshing();
            selectedLobby = CSteamID.Nil;
            lobbies.Clear();
            ELobbyType wanted = lobbyType == LobbyType.Friends ? ELobbyType.k_ELobbyTypeFriendsOnly : ELobbyType.k_ELobbyTypePublic;
            int count = SteamMatchmaking.RequestLobbyList();
            for (int i = 0; i < count; i++)
            {
                CSteamID lobby = SteamMatchmaking.GetLobbyByIndex(i);
                if (lobby != lobbyId && SteamMatchmaking.GetLobbyData(lobby, LobbyTypeKey) == ((int)wanted).ToString())
                {
                    lobbies.Add(lobby);
                }
            }
            join.OnDisplayResult(new List<CSteamID>(lobbies));
        }

        /// <summary>
        /// index is the position in the last list shown; the join button becomes usable.
        /// </summary>
        public void SelectLobby(int index)
        {
            if (index < 0 || index >= lobbies.Count)
            {
                return;
            }
            selectedLobby = lobbies[index];
            GUIMenuManager.Instance.joinManager.btnJoinGame.SetInteractable(true);
        }

        /// <summary>
        /// Joins the selected lobby and connects to its owner, showing the connecting screen until
        /// the own player arrives or ConnectionTimeout passes. A lobby that can't be joined any more
        /// refreshes the list.
        /// </summary>
        public void JoinLobby()
        {
            if (selectedLobby == CSteamID.Nil || SteamP2PManager.activeManager != null)
            {
                return;
            }
            if (!SteamMatchmaking.JoinLobby(selectedLobby))
            {
                RefreshLobbyList();
                return;
            }
            lobbyId = selectedLobby;
            lobbySignature = null;
            SteamP2PClient client = new SteamP2PClient();
            client.Start(SteamMatchmaking.GetLobbyOwner(lobbyId));
            connecting = true;
            connectingSince = Time.time;
            nextConnectingDots = Time.time + ConnectingDotsInterval;
            GUIMenuManager.Instance.joinManager.ShowConnectingScreen();
        }

        /// <summary>
        /// Called once the local player is spawned: loads its character for this world and enters
        /// the city.
        /// </summary>
        public void EnterCity()
        {
            connecting = false;
            DateTime timestamp;
            if (!DateTime.TryParse(SteamMatchmaking.GetLobbyData(lobbyId, "timestamp"), out timestamp))
            {
                timestamp = DateTime.UtcNow;
            }
            // The menu closes first: a character loaded dead opens the death screen (Character.Load).
            if (GUIMenuManager.Instance != null)
            {
                GUIMenuManager.Instance.OnEnterGame();
            }
            // In the city before the character loads: its load sets the cursor (MouseController.Actualize) for the scene.
            scene = 1;
            SaveLoadManager.LoadCharacter(UserId, SteamMatchmaking.GetLobbyData(lobbyId, "worldName"), timestamp);
            if (OnSceneEntered != null)
            {
                OnSceneEntered(1);
            }
            SaveLoadManager.lastAutoSave = Time.time;
        }

        /// <summary>
        /// Ends the session and leaves the lobby. From the city the character (and, on the server,
        /// the world) is saved first, the scene goes back to 0 and the main menu shows; from the host
        /// screen the start screen shows, and a join in progress is given up.
        /// </summary>
        public void Leave()
        {
            bool wasInGame = scene == 1;
            connecting = false;
            SteamP2PManager manager = SteamP2PManager.activeManager;
            if (wasInGame)
            {
                manager.LocalPlayer.UpdateLocalSnapshot();
                SaveLoadManager.SaveCharacter();
                if (SteamP2PManager.isServer)
                {
                    SaveLoadManager.SaveWorld();
                }
                scene = 0;
                if (OnSceneEntered != null)
                {
                    OnSceneEntered(0);
                }
            }
            if (manager != null)
            {
                manager.Shutdown();
            }
            if (lobbyId != CSteamID.Nil)
            {
                SteamMatchmaking.LeaveLobby(lobbyId);
                lobbyId = CSteamID.Nil;
            }
            SaveLoadManager.Reset();

            GUIMenuManager menu = GUIMenuManager.Instance;
            if (menu == null)
            {
                return;
            }
            if (wasInGame)
            {
                GUIMenuManager.isActive = true;
                menu.gameObject.SetActive(true);
                menu.escapeManager.Hide();
                menu.deathManager.Hide();
                menu.survivedManager.Hide();
                menu.mainManager.Show();
                GUIManager.RaiseGUILayoutChangedEvent();
            }
            else if (menu.hostManager.gameObject.activeSelf)
            {
                menu.startgameManager.Show();
            }
            else if (menu.joinManager.gameObject.activeSelf)
            {
                menu.joinManager.HideConnectingScreen();
                RefreshLobbyList();
            }
        }

        public void GetSpawnPoint(out Vector3 position, out Quaternion rotation)
        {
            if (spawnPoints.Count == 0)
            {
                position = Vector3.zero;
                rotation = Quaternion.identity;
                return;
            }
            Transform point = spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Count)];
            position = point.position;
            rotation = point.rotation;
        }

        /// <summary>
        /// A new, not yet activated, player object made from the local or the other players' prefab.
        /// </summary>
        public SteamNetworkPlayer InstantiatePlayer(bool isLocal, Vector3 position, Quaternion rotation)
        {
            GameObject prefab = isLocal ? localPlayerPrefab : nonLocalPlayerPrefab;
            bool active = prefab.activeSelf;
            // Made inactive, so that nothing of it wakes before the player is set up.
            prefab.SetActive(false);
            GameObject player = Instantiate(prefab, position, rotation);
            prefab.SetActive(active);
            SteamNetworkPlayer networkPlayer = player.GetComponent<SteamNetworkPlayer>();
            if (networkPlayer == null)
            {
                networkPlayer = player.AddComponent<SteamNetworkPlayer>();
            }
            return networkPlayer;
        }

        public void RegisterStartPosition(Transform start)
        {
            spawnPoints.Add(start);
        }

        public void UnregisterStartPosition(Transform start)
        {
            spawnPoints.Remove(start);
        }
    }
}
