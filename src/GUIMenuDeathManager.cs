/*
 * Death screen: showing it writes the localized "you died" text in upper case, hides the logo,
 * shows the background and marks the GUI as active. Respawn reverses these flags, also hiding the
 * menu object and its environment, and raises the layout-changed event. Quitting and exiting are
 * passed on to SteamGameManager and GUIMenuManager.
 */
using Game;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIMenuDeathManager : BaseGUIMenuManager
{
	public TextMeshProUGUI tmp_YouDied;

	public override void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public override void OnStart()
	{
	}

	public override void OnShow()
	{
		tmp_YouDied.text = StringsManager.Get("GUIMenu_DeathManager_YouDied_0").ToUpper();
		base.gameObject.SetActive(true);
		GUIMenuManager.Instance.img_BackgroundLogo.gameObject.SetActive(false);
		GUIMenuManager.Instance.img_Background.SetActive(true);
		GUIManager.fpsScript.isGUIActive = true;
		GUIMenuManager.isActive = true;
	}

	protected override void Update()
	{
	}

	public void OnClickQuitToMenu()
	{
		SteamGameManager.Instance.Leave();
	}

	public void OnClickRespawn()
	{
		// The character respawns before the menus close and the GUI flags are cleared, and
		// listeners are told last.
		Character.Respawn();
		Hide();
		GUIMenuManager.Instance.gameObject.SetActive(false);
		GUIMenuManager.Instance.menuEnvironment.SetActive(false);
		GUIManager.fpsScript.isGUIActive = false;
		GUIMenuManager.isActive = false;
		GUIManager.RaiseGUILayoutChangedEvent();
	}

	public void OnClickExitToWin()
	{
		GUIMenuManager.Instance.OnClickExitToWin();
	}
}
