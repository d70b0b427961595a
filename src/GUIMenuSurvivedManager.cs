using UnityEngine;
using TMPro;
using Steamworks;

/// <summary>
/// End screen shown when the player survives. OnShow marks the GUI as active for the fps script and
/// the menu, then shows the panel with its logo and background. Quitting goes through
/// SteamGameManager.Leave, and Options is opened with this screen as the return target.
/// </summary>
public class GUIMenuSurvivedManager : BaseGUIMenuManager 
{
	public TextMeshProUGUI tmp_Survived;


	public override void Hide()
	{
		gameObject.SetActive(false);
	}

	public override void OnStart()
	{
	}

	public override void OnShow()
	{
		tmp_Survived.text = StringsManager.Get("GUIMenu_SurvivedManager_Survived");
		
		// Tells the fps script that a GUI is open.
		GUIManager.fpsScript.isGUIActive = true;
		
		GUIMenuManager.isActive = true;
		
		gameObject.SetActive(true);

		GUIMenuManager.Instance.img_BackgroundLogo.gameObject.SetActive(true);
		GUIMenuManager.Instance.img_Background.SetActive(true);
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
		// The screen hides before Options opens, and this screen is passed so Back from Options
		// returns here.
		Hide();
		GUIMenuManager.Instance.optionsManager.Show( this );
	}

	protected override void Update()
	{
		
	}
}
