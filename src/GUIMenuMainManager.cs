/*
 * Main menu screen: each button either hands control to another screen, hiding this one, or quits.
 * Options is given this screen so its Back returns here.
 */
using UnityEngine;
using TMPro;

public class GUIMenuMainManager : BaseGUIMenuManager 
{
	public void OnClickButtonStartGame()
	{
		GUIMenuManager.Instance.startgameManager.Show();
		Hide();
	}

	public void OnClickButtonOptions()
	{
		GUIMenuManager.Instance.optionsManager.Show(this);
		Hide();
	}

	public void OnClickButtonExit()
	{
		GUIMenuManager.Instance.OnClickExitToWin();
	}

	/// <summary>
	/// Turns on the version label, logo, background and 3D menu environment, which in-game menus
	/// may have left off.
	/// </summary>
	public override void OnShow()
	{
		GUIMenuManager.Instance.tmp_Version.gameObject.SetActive(true);
		gameObject.SetActive(true);
		GUIMenuManager.Instance.img_BackgroundLogo.gameObject.SetActive(true);
		GUIMenuManager.Instance.img_Background.SetActive(true);
		GUIMenuManager.Instance.menuEnvironment.SetActive(true);
	}

	public override void Hide()
	{
		// Hide turns off only the version label and this panel, leaving the background for the
		// next menu screen.
		GUIMenuManager.Instance.tmp_Version.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public override void OnStart()
	{
	}

	protected override void Update()
	{
	}
}
