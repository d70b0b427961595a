/*
 * Pause menu shown during play. OnShow sets the FPS GUI flag and the menu-active flag and shows
 * the background with its logo. Continue, by button or the Escape key, clears them, hides this and
 * the main menu object, and raises the layout-changed event. Options hides this menu and passes it
 * to the options manager.
 */
using Steamworks;
using UnityEngine;

public class GUIMenuEscapeManager : BaseGUIMenuManager
{
	public override void Hide()
	{
		base.gameObject.SetActive(false);
	}

	public override void OnStart()
	{
	}

	public override void OnShow()
	{
		GUIManager.fpsScript.isGUIActive = true;
		GUIMenuManager.isActive = true;
		base.gameObject.SetActive(true);
		GUIMenuManager.Instance.img_BackgroundLogo.gameObject.SetActive(true);
		GUIMenuManager.Instance.img_Background.SetActive(true);
	}

	public void OnClickContinue()
	{
		GUIMenuManager.isActive = false;
		Hide();
		GUIMenuManager.Instance.gameObject.SetActive(false);
		GUIManager.fpsScript.isGUIActive = false;
		GUIManager.RaiseGUILayoutChangedEvent();
	}

	public void OnClickQuitToMenu()
	{
		SteamGameManager.Instance.Leave();
	}

	public void OnClickExitToWindows()
	{
		GUIMenuManager.Instance.OnClickExitToWin();
	}

	public void OnClickOptions()
	{
		Hide();
		// Passes this menu as the argument to the options screen.
		GUIMenuManager.Instance.optionsManager.Show(this);
	}

	protected override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnClickContinue();
		}
	}
}
