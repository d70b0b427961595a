/*
 * Drives the lobby browser screen for joining a Steam game. It switches the lobby filter between
 * friends-only and public, asks SteamGameManager to refresh or join, and shows the returned
 * lobbies in scrollList. OnRefreshing and OnDisplayResult bracket one refresh: the first locks the
 * buttons and empties the list, the second fills it. While a join is in progress, a connecting
 * overlay replaces the list and buttons. On that overlay Escape leaves the lobby, while on the
 * normal screen it goes back.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Steamworks;

public class GUIMenuJoinManager : BaseGUIMenuManager 
{
	public GameObject go_Connecting;
	public GameObject go_Paper;

	public TextMeshProUGUI tmp_Connecting;
	public TextMeshProUGUI tmp_FilterValue;
	public TextMeshProUGUI tmp_FilterTitle;

	public GUIMenuButton_Central btnBack;
	public GUIMenuButton_Central btnJoinGame;
	public GUIMenuButton_Central btnRefresh;

	public GUIMenuJoin_LobbyScrollList scrollList;



	/// <summary>
	/// Refill step of a refresh. Only Refresh is re-enabled here, so Join stays non-interactable
	/// until something else turns it back on.
	/// </summary>
	internal void OnDisplayResult( List<CSteamID> m_Lobbies )
	{
		scrollList.Load( m_Lobbies );
		btnRefresh.SetInteractable( true );
	}

	public override void OnShow()
	{
		scrollList.isSelected = true;
		// The type is forced to Friends just before the toggle below, so the screen always opens
		// on the public filter and starts a fresh lobby query.
		gameObject.SetActive(true);
		HideConnectingScreen();
		Steamworks.SteamGameManager.Instance.lobbyType = Steamworks.SteamGameManager.LobbyType.Friends;
		OnCLickChangeLobbyType();
	}

	public override void Hide()
	{
		gameObject.SetActive(false);
		HideConnectingScreen();
	}

	/// <summary>
	/// Clearing before OnDisplayResult matters because the list's Load appends elements rather than
	/// replacing them.
	/// </summary>
	internal void OnRefreshing()
	{
		btnRefresh.SetInteractable( false );
		btnJoinGame.SetInteractable( false );
		scrollList.Clear();
	}

	/// <summary>
	/// Flips between Open and Friends and refreshes the list under the new filter. Any other lobby
	/// type is left unchanged and gives an empty filter label, but the refresh still runs.
	/// </summary>
	public void OnCLickChangeLobbyType()
	{
		string typeName = string.Empty;

		switch( Steamworks.SteamGameManager.Instance.lobbyType )
		{
		case Steamworks.SteamGameManager.LobbyType.Open:
			Steamworks.SteamGameManager.Instance.lobbyType = Steamworks.SteamGameManager.LobbyType.Friends;
			typeName = StringsManager.Get( "GUIMenu_LobbyType_" + ELobbyType.k_ELobbyTypeFriendsOnly );
			break;

		case Steamworks.SteamGameManager.LobbyType.Friends:
			Steamworks.SteamGameManager.Instance.lobbyType = Steamworks.SteamGameManager.LobbyType.Open;
			typeName = StringsManager.Get( "GUIMenu_LobbyType_" + ELobbyType.k_ELobbyTypePublic );
			break;
		}

		SteamGameManager.Instance.RefreshLobbyList();
		tmp_FilterValue.text = typeName;
	}

	public void OnCLickRefresh()
	{
		Steamworks.SteamGameManager.Instance.RefreshLobbyList();
	}

	public void OnCLickBack()
	{
		GUIMenuManager.Instance.startgameManager.Show();
		Hide();
	}

	public void OnCLickJoinGame()
	{
		Steamworks.SteamGameManager.Instance.JoinLobby();
	}

	public override void OnStart()
	{
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
		
		StringsManager_LanguageChanged();
	}

	void StringsManager_LanguageChanged ()
	{
		tmp_FilterTitle.text = StringsManager.Get( "GUIMenu_JoinManager_Filter" );
	}

	/// <summary>
	/// Resets the text to exactly "Connecting" so UpdateConnectingScreen can count dots from a
	/// known length.
	/// </summary>
	public void ShowConnectingScreen()
	{
		tmp_Connecting.text = "Connecting";
		btnBack.gameObject.SetActive( false );
		btnRefresh.gameObject.SetActive( false );
		btnJoinGame.gameObject.SetActive( false );
		go_Connecting.SetActive( true );
		go_Paper.SetActive( false );
	}

	public void HideConnectingScreen()
	{
		go_Connecting.SetActive( false );
		go_Paper.SetActive( true );
		btnBack.gameObject.SetActive( true );
		btnRefresh.gameObject.SetActive( true );
		btnJoinGame.gameObject.SetActive( true );
	}

	/// <summary>
	/// Cycles 0 to 3 trailing dots. "Connecting" (10 chars) has 'i' at index 7, so a dot is added.
	/// "Connecting..." (13 chars) has '.' at index 10, so it resets. The text needs at least 3
	/// characters, which ShowConnectingScreen ensures.
	/// </summary>
	public void UpdateConnectingScreen()
	{
		if( tmp_Connecting.text[tmp_Connecting.text.Length - 3] == '.' )
		{
			tmp_Connecting.text = "Connecting";
		}
		else
		{
			tmp_Connecting.text += ".";
		}
	}

	protected override void Update () 
	{
		// While a dialog is open, Escape belongs to the dialog and this screen ignores it.
		if( GUIMenuManager.Instance.dialogManager.gameObject.activeSelf )
		{
			return;
		}

		if( go_Connecting.activeSelf )
		{
			if( Input.GetKeyDown(KeyCode.Escape) )
			{
				Steamworks.SteamGameManager.Instance.Leave();
			}
		}
		else
		{
			if( Input.GetKeyDown(KeyCode.Escape) )
			{
				OnCLickBack();
			}
		}
	}
}
