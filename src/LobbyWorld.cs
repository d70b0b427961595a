/*
 * A selectable menu entry for a world, carrying its index, day count, player limit, name, lobby
 * type, file, owner and creation time. BaseStart must run before SetInteractable or the pointer
 * handlers, because it fetches the text component they recolor. SetInteractable picks the hover
 * and idle colors. The pointer handlers switch between those colors, and a hover also plays a
 * rollover sound. SetSelected only shows or hides the selection image.
 */
using Game.Audio;

using Steamworks;

using System;
using System.IO;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class LobbyWorld : BaseGUIMenuButton
{
	public int index;

	public int dayCount = 1;

	public int maxPlayers = 4;

	public string lobbyName = string.Empty;

	public Image imgSelected;

	public ELobbyType myLobbyType;

	public FileInfo file;

	public CSteamID ownerId;

	public DateTime creationTime;

	private Color onHoverColor;

	private Color onAvailableColor;

	public void BaseStart()
	{
		tmp_Text = GetComponent<TextMeshProUGUI>();
		tmp_Text.color = GUIMenuManager.Instance.button_central_color_notinteractable;
	}

	public void SetInteractable(bool _isInter)
	{
		isInteractable = _isInter;
		if (isInteractable)
		{
			onHoverColor = GUIMenuManager.Instance.button_central_color_hover;
			onAvailableColor = GUIMenuManager.Instance.button_central_color_available;
			tmp_Text.color = onAvailableColor;
		}
		else
		{
			// Both colors are set to the same non-interactable color, so a hover changes nothing
			// visible.
			onHoverColor = GUIMenuManager.Instance.button_central_color_notinteractable;
			onAvailableColor = GUIMenuManager.Instance.button_central_color_notinteractable;
			tmp_Text.color = onHoverColor;
		}
	}

	public override void MyOnPointerEnter()
	{
		AudioEffects.instance.PlayUISound(AudioHashDatabase.HashRollover);
		tmp_Text.color = onHoverColor;
	}

	public override void MyOnPointerExit()
	{
		tmp_Text.color = onAvailableColor;
	}

	protected override void OnStart()
	{
	}

	internal void SetSelected(bool v)
	{
		imgSelected.gameObject.SetActive(v);
	}
}
