/*
 * Host-game screen. OnShow subscribes to lobby data updates and asks SteamGameManager to create a
 * lobby. OnCreateLobby fills the fixed world slots from saved world files, or as new-world
 * placeholders, builds a default name and selects the most recently written save. Selecting a slot
 * or changing name, player count or lobby type writes the world into Steam lobby data and
 * refreshes the labels. LobbyDataUpdated enables the create button only when that data reads back
 * matching and isSame is false. Creating loads or makes the world and starts the game; deleting
 * asks through the dialog, whose handler calls DeleteWorld.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Game.Audio;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIMenuHostManager : BaseGUIMenuManager
{
	public LobbyWorld[] worlds;
	public BaseGUIMenuButton btnCreateGame;
	public GUIMenuButton_Central btnDeleteGame;
	/// <summary>
	/// Slot index of the selected world; OnCreateLobby sets it to -1 so that its first
	/// OnClickSwitchWorld call is never skipped as a repeat.
	/// </summary>
	private int currentIndex;
	private LobbyWorld currentWorld;
	public TextMeshProUGUI tmpLobbyType_title;
	public TextMeshProUGUI tmpLobbyType_value;
	public TextMeshProUGUI tmpLobbyMaxplayers_title;
	public TextMeshProUGUI tmpLobbyMaxplayers_Value;
	public TextMeshProUGUI tmpInput_LobbyName_title;
	public TMP_InputField tmpInput_LobbyName_value;
	public TextMeshProUGUI tmpSurvivedDays_title;
	public TextMeshProUGUI tmpSurvivedDays_Value;
	public GUIMenuButton_Image btnMaxPlayers_ArrowLeft;
	public GUIMenuButton_Image btnMaxPlayers_ArrowRight;
	public GUIMenuButton_Image btnLobbyType_ArrowLeft;
	public GUIMenuButton_Image btnLobbyType_ArrowRight;
	public TextMeshProUGUI tmpLastSaved_title;
	public TextMeshProUGUI tmpLastSaved_value;
	public string defaultLobbyName;
	/// <summary>
	/// True when the typed name is rejected (too short, equal to the new-world label, or used by
	/// another slot); it keeps the create button disabled in LobbyDataUpdated.
	/// </summary>
	public bool isSame;

	public override void OnStart()
	{
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
		// Applies the current language at once, not only on the next change.
		this.StringsManager_LanguageChanged();
		
		// Returning '\0' from ValidateInput makes the input field drop the typed character.
		this.tmpInput_LobbyName_value.onValidateInput = (TMP_InputField.OnValidateInput)Delegate.Combine(this.tmpInput_LobbyName_value.onValidateInput, new TMP_InputField.OnValidateInput((string input, int charIndex, char addedChar) => {
			return this.ValidateInput(addedChar);
		}));
		// Edits and every keystroke both run the name check, so isSame and the lobby data follow
		// the text as it is typed.
		this.tmpInput_LobbyName_value.onEndEdit.AddListener(delegate(string a) {
			this.OnInputEndEditLobbyName(this.tmpInput_LobbyName_value);
		});
		this.tmpInput_LobbyName_value.onValueChanged.AddListener(delegate(string a) {
			this.OnInputEndEditLobbyName(this.tmpInput_LobbyName_value);
		});
		this.tmpInput_LobbyName_value.onSelect.AddListener(delegate(string a) {
			this.OnInputClicked(this.tmpInput_LobbyName_value);
		});
	}
	
	private void StringsManager_LanguageChanged() {
		this.tmpLobbyType_title.text = StringsManager.Get("GUIMenu_LobbyType_title") + ": ";
		this.tmpLobbyMaxplayers_title.text = StringsManager.Get("GUIMenu_LobbyMaxplayers_title") + ": ";
		this.tmpInput_LobbyName_title.text = StringsManager.Get("GUIMenu_LobbyName_title") + ": ";
		this.tmpSurvivedDays_title.text = StringsManager.Get("GUIMenu_LobbySurviveddays_title") + ": ";
		this.tmpLastSaved_title.text = StringsManager.Get("GUIMenu_LobbyLastSaved_title") + ": ";
	}

	public LobbyWorld CurrentWorld
	{
		get
		{
			return currentWorld;
		}
	}

	/// <summary>
	/// Blocks the characters that are invalid in Windows file names, since a saved world's name is
	/// its file name (see OnCreateLobby).
	/// </summary>
	private char ValidateInput(char charToValidate)
	{
		switch (charToValidate)
		{
		case '\\':
		case '|':
		case '*':
		case '/':
		case '<':
		case '>':
		case '?':
		case '"':
		case ':':
			charToValidate = '\0';
			break;
		}
		return charToValidate;
	}

	/// <summary>
	/// Removes the same nine characters from a whole string; used on the Steam persona name before
	/// it forms the default world name.
	/// </summary>
	private void ValidateInput(StringBuilder stringToValidate)
	{
		stringToValidate.Replace("\\", string.Empty);
		stringToValidate.Replace("/", string.Empty);
		stringToValidate.Replace(":", string.Empty);
		stringToValidate.Replace("*", string.Empty);
		stringToValidate.Replace("?", string.Empty);
		stringToValidate.Replace("\"", string.Empty);
		stringToValidate.Replace("<", string.Empty);
		stringToValidate.Replace(">", string.Empty);
		stringToValidate.Replace("|", string.Empty);
	}

	private void LobbyDataUpdated()
	{
		string lobbyData = SteamMatchmaking.GetLobbyData(SteamGameManager.Instance.LobbyId, "worldName");
		int num = 0;
		// A missing or unparsable day count leaves num at 0.
		int.TryParse(SteamMatchmaking.GetLobbyData(SteamGameManager.Instance.LobbyId, "day_count"), out num);
		// Enables creating only after the lobby reports the selected world's name and day count,
		// which SetLobbyOverview wrote.
		if (lobbyData == currentWorld.lobbyName && num == currentWorld.dayCount && !isSame)
		{
			((GUIMenuButton_Central)btnCreateGame).SetInteractable(true);
		}
		else
		{
			((GUIMenuButton_Central)btnCreateGame).SetInteractable(false);
		}
	}

	protected override void Update()
	{
		// While a dialog is open, Escape belongs to the dialog (as No), so it does not also close
		// this screen.
		if (GUIMenuManager.Instance.dialogManager.gameObject.activeSelf)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnClickBack();
		}
	}

	public void OnCLickCreategame()
	{
		string lobbyData = SteamMatchmaking.GetLobbyData(SteamGameManager.Instance.LobbyId, "worldName");
		// When the user is not logged on to Steam, the lobby value is not checked and the world's
		// own name is used.
		if (!SteamUser.BLoggedOn())
		{
			lobbyData = currentWorld.lobbyName;
		}
		if (lobbyData != currentWorld.lobbyName)
		{
			Debug.LogError("Lobbyname is not equal with inputBox!");
			return;
		}
		// Names of 3 characters or fewer are refused, the same limit OnInputEndEditLobbyName
		// applies: "Abc" fails, "Abcd" passes.
		if (lobbyData.Length <= 3)
		{
			Debug.LogError("World name is too short!");
			return;
		}
		SaveLoadManager.Reset();
		if (currentWorld.file == null)
		{
			// A slot without a file is a new world; the ref arguments let CreateNewWorld update
			// the slot's owner, player count, lobby type and index.
			SaveLoadManager.CreateNewWorld(lobbyData, ref currentWorld.ownerId, ref currentWorld.maxPlayers, ref currentWorld.myLobbyType, ref currentWorld.index);
		}
		else
		{
			SaveLoadManager.LoadSavedWorld(currentWorld);
		}
		// The lobby settings are copied to SteamGameManager before StartGame.
		SteamGameManager.Instance.currentMaxPlayers = currentWorld.maxPlayers;
		SteamGameManager.Instance.actualLobbyType = currentWorld.myLobbyType;
		SteamGameManager.Instance.StartGame();
	}

	public void OnClickBack()
	{
		// Leaves the lobby first; Hide also removes the LobbyDataUpdated subscription.
		SteamGameManager.Instance.Leave();
		Hide();
	}

	public void OnClickDeleteGame()
	{
		GUIMenuManager.Instance.dialogManager.Show(StringsManager.Get("GUIMenu_DialogManager_DeleteWorld"), new DeleteWorldHandler());
	}

	public void DeleteWorld()
	{
		// World folders are named by the 1-based slot index set in OnCreateLobby.
		if (Directory.Exists(SaveLoadManager.worldsPath + currentWorld.index))
		{
			Directory.Delete(SaveLoadManager.worldsPath + currentWorld.index, true);
			// The character file name is the Base64 text of the UTF-8 bytes of world name plus
			// owner id; each file is removed together with its ".md5" companion.
			string path = Convert.ToBase64String(Encoding.UTF8.GetBytes(currentWorld.lobbyName + currentWorld.ownerId));
			string text = SaveLoadManager.charactersPath + path;
			if (File.Exists(text))
			{
				File.Delete(text);
			}
			if (File.Exists(text + ".md5"))
			{
				File.Delete(text + ".md5");
			}
			DirectoryInfo directoryInfo = new DirectoryInfo(SaveLoadManager.charactersPath);
			// Files matching the search pattern built from that name are removed with their ".md5"
			// files too; sorting by write time does not change which files are deleted.
			IOrderedEnumerable<FileInfo> orderedEnumerable = from @file in directoryInfo.GetFiles(Path.GetFileName(text) + "_b#?", SearchOption.TopDirectoryOnly)
				orderby @file.LastWriteTime descending
				select @file;
			foreach (FileInfo fileInfo in orderedEnumerable)
			{
				if (File.Exists(fileInfo.FullName))
				{
					File.Delete(fileInfo.FullName);
				}
				if (File.Exists(fileInfo.FullName + ".md5"))
				{
					File.Delete(fileInfo.FullName + ".md5");
				}
			}
		}
		else
		{
			GUIMenuManager.Instance.dialogManager.Show("World was not found.");
		}
		// Runs whether or not the folder existed, rebuilding all slots so the deleted world shows
		// as a new one.
		this.OnCreateLobby();
	}

	public void OnClickChangeMaxPlayers(int delta)
	{
		// Keeps the count in 1..4; for example, 4 plus 1 stays 4.
		currentWorld.maxPlayers = Mathf.Clamp(currentWorld.maxPlayers + delta, 1, 4);
		SetLobbyOverview();
	}

	public void OnClickChangeLobbyType(int delta)
	{
		// Delta 1 cycles Private → FriendsOnly → Public → Private, and any other delta goes the
		// other way. For example, Public with delta -1 gives FriendsOnly. Invisible, or any
		// unlisted type, becomes Public.
		ELobbyType newType = ELobbyType.k_ELobbyTypePublic;
		switch (currentWorld.myLobbyType)
		{
		case ELobbyType.k_ELobbyTypePrivate:
			newType = ((delta != 1) ? ELobbyType.k_ELobbyTypePublic : ELobbyType.k_ELobbyTypeFriendsOnly);
			break;
		case ELobbyType.k_ELobbyTypeFriendsOnly:
			newType = ((delta != 1) ? ELobbyType.k_ELobbyTypePrivate : ELobbyType.k_ELobbyTypePublic);
			break;
		case ELobbyType.k_ELobbyTypePublic:
			newType = ((delta != 1) ? ELobbyType.k_ELobbyTypeFriendsOnly : ELobbyType.k_ELobbyTypePrivate);
			break;
		case ELobbyType.k_ELobbyTypeInvisible:
			break;
		}
		currentWorld.myLobbyType = newType;
		SetLobbyOverview();
	}

	public void OnClickSwitchWorld(int index)
	{
		// Re-selecting the current slot does nothing, so a new world's typed name is not reset to
		// the default.
		if (currentIndex == index)
		{
			return;
		}
		if (currentWorld != null)
		{
			currentWorld.SetSelected(false);
		}
		currentIndex = index;
		currentWorld = worlds[currentIndex];
		currentWorld.SetSelected(true);
		if (currentWorld.file != null)
		{
			SavedWorldOverview();
		}
		else
		{
			NewWorldOverview();
		}
	}

	public void OnCreateLobby()
	{
		// The returned array has one entry per slot, and null marks an empty slot.
		FileInfo[] savedWorlds = SaveLoadManager.GetSavedWorlds(worlds.Length);
		for (int i = 0; i < worlds.Length; i++)
		{
			FileInfo fileInfo = savedWorlds[i];
			if (fileInfo == null)
			{
				LobbyWorld lobbyWorld = worlds[i];
				lobbyWorld.file = null;
				// Slot i is world i+1, which matches the folder names DeleteWorld uses.
				lobbyWorld.index = i + 1;
				lobbyWorld.tmp_Text.text = StringsManager.Get("GUIMenu_HostManager_btnNewWorld");
				lobbyWorld.myLobbyType = ELobbyType.k_ELobbyTypePublic;
				lobbyWorld.ownerId = SteamGameManager.Instance.UserId;
				lobbyWorld.dayCount = 0;
				lobbyWorld.SetInteractable(true);
				lobbyWorld.SetSelected(false);
				lobbyWorld.lobbyName = string.Empty;
				lobbyWorld.creationTime = DateTime.UtcNow;
			}
			else
			{
				LobbyWorld lobbyWorld2 = worlds[i];
				lobbyWorld2.index = i + 1;
				lobbyWorld2.file = fileInfo;
				lobbyWorld2.lobbyName = Path.GetFileNameWithoutExtension(fileInfo.Name);
				// Names over 23 characters are shortened to the first 20 plus "...", so a
				// 30-character name shows as 23 characters.
				lobbyWorld2.tmp_Text.text = ((lobbyWorld2.lobbyName.Length <= 23) ? lobbyWorld2.lobbyName : (lobbyWorld2.lobbyName.Substring(0, 20) + "..."));
				SaveLoadManager.GetWorldInformation(fileInfo, out lobbyWorld2.ownerId, out lobbyWorld2.dayCount, out lobbyWorld2.maxPlayers, out lobbyWorld2.myLobbyType);
				lobbyWorld2.SetInteractable(true);
				lobbyWorld2.SetSelected(false);
				lobbyWorld2.creationTime = fileInfo.CreationTimeUtc;
			}
		}
		StringBuilder stringBuilder = new StringBuilder(SteamFriends.GetPersonaName());
		ValidateInput(stringBuilder);
		defaultLobbyName = stringBuilder.ToString() + "'s World";
		List<int> list = new List<int>();
		for (int j = 0; j < worlds.Length; j++)
		{
			if (worlds[j].lobbyName.Contains(defaultLobbyName))
			{
				// For each slot containing the default name, the name and parentheses are removed
				// and the rest is parsed: the exact default counts as 0 and an unparsable
				// remainder is skipped. With "Bob's World" and "Bob's World (1)", the list is
				// {0,1}, so the next new world gets "Bob's World (2)".
				string text = worlds[j].lobbyName.Replace(defaultLobbyName, string.Empty);
				text = text.Replace("(", string.Empty);
				text = text.Replace(")", string.Empty);
				int result = 0;
				try
				{
					if (text != string.Empty)
					{
						result = int.Parse(text);
					}
				}
				catch
				{
					continue;
				}
				list.Add(result);
			}
		}
		if (list.Count != 0)
		{
			// If 1 through 6 are all taken, the default name is left unnumbered.
			for (int k = 1; k <= 6; k++)
			{
				if (!list.Contains(k))
				{
					defaultLobbyName = defaultLobbyName + " (" + k + ")";
					break;
				}
			}
		}
		// Starts from slot 0 when there are no saves, otherwise from the save with the latest
		// LastWriteTime; the strict comparison keeps the lower slot on a tie.
		currentIndex = -1;
		List<int> list2 = new List<int>();
		for (int l = 0; l < worlds.Length; l++)
		{
			if (worlds[l].file != null)
			{
				list2.Add(l);
			}
		}
		if (list2.Count == 0)
		{
			OnClickSwitchWorld(0);
		}
		else
		{
			DateTime lastWriteTime = worlds[list2[0]].file.LastWriteTime;
			int num = list2[0];
			for (int m = 0; m < list2.Count; m++)
			{
				if (lastWriteTime < worlds[list2[m]].file.LastWriteTime)
				{
					num = list2[m];
					lastWriteTime = worlds[list2[m]].file.LastWriteTime;
				}
			}
			OnClickSwitchWorld(num);
		}
		base.gameObject.SetActive(true);
	}

	public override void OnShow()
	{
		// Subscribes before creating the lobby, so updates for the new lobby are handled. Each
		// show adds the handler again, so Hide must remove it.
		SteamGameManager.Instance.LobbyDataUpdated += LobbyDataUpdated;
		SteamGameManager.Instance.CreateLobby();
	}

	public override void Hide()
	{
		SteamGameManager.Instance.LobbyDataUpdated -= LobbyDataUpdated;
		base.gameObject.SetActive(false);
	}

	private void SetLobbyOverview()
	{
		// worldName and day_count are the values LobbyDataUpdated and OnCLickCreategame read back;
		// the member limit follows maxPlayers.
		SteamMatchmaking.SetLobbyData(SteamGameManager.Instance.LobbyId, "worldName", currentWorld.lobbyName);
		SteamMatchmaking.SetLobbyData(SteamGameManager.Instance.LobbyId, "day_count", currentWorld.dayCount.ToString());
		SteamMatchmaking.SetLobbyData(SteamGameManager.Instance.LobbyId, "owner", currentWorld.ownerId.m_SteamID.ToString());
		SteamMatchmaking.SetLobbyData(SteamGameManager.Instance.LobbyId, "version", GUIMenuManager.version);
		SteamMatchmaking.SetLobbyData(SteamGameManager.Instance.LobbyId, "timestamp", currentWorld.creationTime.ToUniversalTime().ToString());
		SteamMatchmaking.SetLobbyMemberLimit(SteamGameManager.Instance.LobbyId, currentWorld.maxPlayers);
		this.ActualizeInfoWorldInPaper();
	}

	private void SavedWorldOverview()
	{
		btnCreateGame.tmp_Text.text = StringsManager.Get("GUIMenu_HostManager_btnResumegame");
		btnDeleteGame.SetInteractable(true);
		// A saved world's name is fixed because it is the name of its file.
		tmpInput_LobbyName_value.interactable = false;
		this.isSame = false;
		this.SetLobbyOverview();
	}

	private void NewWorldOverview()
	{
		btnCreateGame.tmp_Text.text = StringsManager.Get("GUIMenu_HostManager_btnCreategame");
		btnDeleteGame.SetInteractable(false);
		tmpInput_LobbyName_value.interactable = true;
		// Each time a new slot is selected it gets the default name and the current time.
		currentWorld.lobbyName = defaultLobbyName;
		currentWorld.creationTime = DateTime.UtcNow;
		this.isSame = false;
		this.SetLobbyOverview();
	}

	private void ActualizeInfoWorldInPaper()
	{
		// The label key ends with the enum name, for example
		// "GUIMenu_LobbyType_k_ELobbyTypePublic".
		tmpLobbyType_value.text = StringsManager.Get("GUIMenu_LobbyType_" + currentWorld.myLobbyType);
		tmpLobbyMaxplayers_Value.text = currentWorld.maxPlayers.ToString();
		this.tmpInput_LobbyName_value.text = currentWorld.lobbyName;
		// New worlds have no save file, so the survived days and last-saved labels are hidden.
		if (currentWorld.file == null)
		{
			tmpSurvivedDays_title.gameObject.SetActive(false);
			tmpSurvivedDays_Value.gameObject.SetActive(false);
			tmpLastSaved_title.gameObject.SetActive(false);
			tmpLastSaved_value.gameObject.SetActive(false);
		}
		else
		{
			this.tmpSurvivedDays_title.gameObject.SetActive(true);
			this.tmpSurvivedDays_Value.gameObject.SetActive(true);
			this.tmpSurvivedDays_Value.text = currentWorld.dayCount.ToString();
			this.tmpLastSaved_title.gameObject.SetActive(true);
			this.tmpLastSaved_value.gameObject.SetActive(true);
			this.tmpLastSaved_value.text = currentWorld.file.LastWriteTime.ToString(GameCultureInfo.CurrentCulture);
		}
		// The arrows are disabled at the limits 1 and 4 used by OnClickChangeMaxPlayers. The lobby
		// type arrows are always enabled because the type cycles.
		if (currentWorld.maxPlayers == 4)
		{
			this.btnMaxPlayers_ArrowLeft.SetInteractable(true);
			this.btnMaxPlayers_ArrowRight.SetInteractable(false);
		}
		else if (currentWorld.maxPlayers == 1)
		{
			this.btnMaxPlayers_ArrowLeft.SetInteractable(false);
			this.btnMaxPlayers_ArrowRight.SetInteractable(true);
		}
		else
		{
			this.btnMaxPlayers_ArrowLeft.SetInteractable(true);
			this.btnMaxPlayers_ArrowRight.SetInteractable(true);
		}
		this.btnLobbyType_ArrowLeft.SetInteractable(true);
		this.btnLobbyType_ArrowRight.SetInteractable(true);
	}

	public void OnInputEndEditLobbyName(TMP_InputField inField)
	{
		if (inField.text == StringsManager.Get("GUIMenu_HostManager_btnNewWorld"))
		{
			this.isSame = true;
		}
		else if (inField.text.Length <= 3)
		{
			this.isSame = true;
			((GUIMenuButton_Central)this.btnCreateGame).SetInteractable(false);
		}
		else
		{
			this.isSame = false;
			FileInfo[] savedWorlds = SaveLoadManager.GetSavedWorlds(worlds.Length);
			for (int i = 0; i < worlds.Length; i++)
			{
				// The selected slot is skipped, matched by index-1, so a name does not collide
				// with itself.
				if (!(currentWorld != null) || currentWorld.index - 1 != i)
				{
					if (worlds[i].lobbyName == inField.text)
					{
						this.isSame = true;
						break;
					}
				}
			}
		}
		// The name is stored and written to the lobby even when it is rejected; isSame is what
		// blocks creating.
		currentWorld.lobbyName = inField.text;
		SetLobbyOverview();
	}

	private void OnInputClicked(TMP_InputField inField)
	{
		AudioEffects.instance.PlayUISound(AudioHashDatabase.HashClicked);
	}

	/// <summary>
	/// Yes reaches DeleteWorld through GUIMenuManager's hostManager, because the dialog has already
	/// hidden itself; No does nothing.
	/// </summary>
	public class DeleteWorldHandler : GUIMenuDialogManager.OnQuestionHandler
	{
		public void OnNo()
		{
		}

		public void OnYes()
		{
			GUIMenuManager.Instance.hostManager.DeleteWorld();
		}
	}
}
