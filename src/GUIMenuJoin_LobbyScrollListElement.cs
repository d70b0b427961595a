using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using Steamworks;

/// <summary>
/// One lobby row in the join list. SetData reads the lobby's name, world, member counts and day
/// count from Steam lobby data and writes them to three labels. Hover recolors the labels, and a
/// left click asks the owning scroll list to choose this row. Selection swaps the background sprite
/// and reports the row index to SteamGameManager.
/// </summary>
public class GUIMenuJoin_LobbyScrollListElement : GUISheetBaseScrollListElement 
{
	public TextMeshProUGUI tmp_PlayerNameLobby;
	public TextMeshProUGUI tmp_Players;
	public TextMeshProUGUI tmp_DayCount;
	
	public int indexLobby;

	/// <summary>
	/// The Steam ID this row reads all its lobby data from.
	/// </summary>
	CSteamID lobbyID;

	public override void MyUpdate()
	{

	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left)
		{
			myScroll.ChooseElementOnClick(this);
		}
	}

	public override void OnPointerEnter(PointerEventData eventData)
	{
		SetColor( GUIMenuManager.Instance.element_onhover_color );
		myScroll.isOnEnter = true;
	}

	public override void OnPointerExit(PointerEventData eventData)
	{
		SetColor( GUIMenuManager.Instance.element_normal_color );
		myScroll.isOnEnter = false;
	}

	[System.Obsolete]
	public override void SetData(GUISheetBaseScrollList scroll, IScrollData data)
	{
	}

	public void SetData(GUISheetBaseScrollList scroll, CSteamID _steamIDLobby, int _indexLobby)
	{
		myScroll = scroll;
		indexLobby = _indexLobby;
		lobbyID = _steamIDLobby;
		
		
		// Builds "1. name (worldName)", with the index shown 1-based.
		tmp_PlayerNameLobby.text = (_indexLobby+1).ToString() +". "+
						(string)SteamMatchmaking.GetLobbyData(lobbyID, "name")+" ("+
						(string)SteamMatchmaking.GetLobbyData(lobbyID, "worldName")+")";
		// Anything over 76 characters is cut to 72 plus "...", so an 80-character title becomes 75
		// characters.
		tmp_PlayerNameLobby.text = tmp_PlayerNameLobby.text.Length > 76 
			?	tmp_PlayerNameLobby.text.Substring( 0, 72 ) + "..." 
			: 	tmp_PlayerNameLobby.text;
		
		// The limit is clamped to at least 1, so a lobby reporting a limit of 0 with 2 members
		// shows "2/1" rather than "2/0".
		tmp_Players.text = StringsManager.Get( "GUIMenu_JoinManager_Players" ) + " " + 
						SteamMatchmaking.GetNumLobbyMembers( lobbyID ) + "/" + 
						Mathf.Max( SteamMatchmaking.GetLobbyMemberLimit( lobbyID ), 1 );
		
		tmp_DayCount.text = StringsManager.Get( "GUIMenu_JoinManager_Day" ) + " " + SteamMatchmaking.GetLobbyData(lobbyID, "day_count" );
		
		SetColor( GUIMenuManager.Instance.element_normal_color );
	}

	public override void SetSelected(bool _isSelect)
	{
		// The flag is written to the backing field and then read back through isSelected.
		_isSelected = _isSelect;
		
		if (isSelected)
		{
			if (backgroundImg != null)
			{
				backgroundImg.sprite = selectedElementSprite;
			}
			// Only selection notifies SteamGameManager; deselection just restores the sprite.
			SteamGameManager.Instance.SelectLobby( indexLobby );
		}
		else if (backgroundImg != null)
		{
			backgroundImg.sprite = unactiveElementSprite;
		}
	}

	public void SetColor( Color col )
	{
		tmp_PlayerNameLobby.color = col;
		tmp_Players.color = col;
		tmp_DayCount.color = col;
	}
}
