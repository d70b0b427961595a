/*
 * Root of the menu UI, kept across scene loads and reachable through the static Instance. Awake
 * initialises every child button and screen, including inactive ones, hides all screens and then
 * shows the main menu. The static isActive flag tracks whether the menu owns the screen.
 * OnEnterGame clears it when play starts, and the death, escape and survived handlers set it again
 * after clearing the HUD. Each of those transitions raises GUIManager's layout-changed event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Events;
using Game.Audio;

public class GUIMenuManager : MonoBehaviour 
{
	public static string versionJustNumber = "0.16.037";
	public static string version = "Version: " + versionJustNumber;
	public static bool isActive = true;

	public Camera menuCamera;
	public GameObject menuEnvironment;

	public static GUIMenuManager Instance;

	public TextMeshProUGUI tmp_Info;
	public TextMeshProUGUI tmp_Version;
	
	[Header("Property Central Buttons")]
	public Color button_central_color_notinteractable;
	public Color button_central_color_available;
	public Color button_central_color_hover;

	[Header("Managers")]
	public GUIMenuMainManager mainManager;
	public GUIMenuOptionsManager optionsManager;
	public GUIMenuStartgameManager startgameManager;
	public GUIMenuHostManager hostManager;
	public GUIMenuJoinManager joinManager;
	public GUIMenuEscapeManager escapeManager;
	public GUIMenuDeathManager deathManager;
	public GUIMenuDialogManager dialogManager;
	public GUIMenuSurvivedManager survivedManager;

	[Header("elementJoin")]
	public Color element_onhover_color;
	public Color element_normal_color;
	public Image img_BackgroundLogo;
	public GameObject img_Background;
	public GameObject barrier;


	void Awake()
	{
		GameObject.DontDestroyOnLoad(gameObject);

		isActive = true;

		// Instance is set here in Awake, so other scripts can only rely on it after this object
		// has awoken.
		GUIMenuManager.Instance = this;
		tmp_Version.text = version + "\nEarly Access";

		menuEnvironment.SetActive(true);

		// Passing true includes inactive children, so buttons on hidden screens are initialised
		// too.
		BaseGUIMenuButton[] buttons = GetComponentsInChildren<BaseGUIMenuButton>(true);
		
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].BaseStart();
		}

		BaseGUIMenuManager[] managers = GetComponentsInChildren<BaseGUIMenuManager>(true);

		for (int i = 0; i < managers.Length; i++)
		{
			// OnStart runs before Hide, so screens subscribe to language changes and fill in their
			// texts while still hidden.
			managers[i].OnStart();
			managers[i].Hide();
		}

		mainManager.Show();
	}

	public void OnClickExitToWin()
	{
		Application.Quit();
	}

	public void OnEnterGame()
	{
		hostManager.Hide();
		joinManager.Hide();


		// Deactivating the root hides every screen at once.
		gameObject.SetActive(false);

		GUIMenuManager.isActive = false;
		
		GUIManager.RaiseGUILayoutChangedEvent();
	}


	public void OnConnectionTimeout()
	{
		dialogManager.Show( StringsManager.Get( "GUIMenu_DialogManager_ConnectionTimeout" ) );
	}
	
	public void OnCreateSurvived()
	{
		// Unlike the escape and death paths, this one also permanently closes all GUI and turns
		// chat off.
		GUIManager.PermanentCloseAll();
		HUDMainManager.Instance.goDecorateHelp_AddBehaviour.SetActive(false);
		ChatManager.ChatActive( false );
		HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.None);
		NotificationManager.Instance.HideAll();
		BigNotificationManager.Instance.HideNow();

		GUIMenuManager.isActive = true;
		
		gameObject.SetActive(true);
		survivedManager.Show();
		
		// In-game menus hide the 3D menu backdrop so the game scene stays behind them.
		menuEnvironment.SetActive( false );

		GUIManager.RaiseGUILayoutChangedEvent();
	}

	public void OnCreateEscape()
	{
		HUDInteractiveIcon.SetNone( HUDInteractiveIcon.IconType.None );
		HUDMainManager.Instance.goDecorateHelp_AddBehaviour.SetActive(false);
		NotificationManager.Instance.HideAll();
		BigNotificationManager.Instance.HideNow();

		GUIMenuManager.isActive = true;

		gameObject.SetActive(true);
		escapeManager.Show();

		menuEnvironment.SetActive(false);
		GUIManager.RaiseGUILayoutChangedEvent();
	}

	public void OnCreateDeathMenu()
	{
		HUDInteractiveIcon.SetNone(HUDInteractiveIcon.IconType.None);
		HUDMainManager.Instance.goDecorateHelp_AddBehaviour.SetActive(false);
		NotificationManager.Instance.HideAll();
		BigNotificationManager.Instance.HideNow();

		GUIMenuManager.isActive = true;

		gameObject.SetActive(true);
		deathManager.Show();

		menuEnvironment.SetActive(false);

		AudioEffects.instance.PlayUISound( AudioHashDatabase.HashDead );

		GUIManager.RaiseGUILayoutChangedEvent();
	}

	/// <summary>
	/// Shows the barrier object for 0.1 s, via the HideBarrier coroutine.
	/// </summary>
	public void StartCoroutineBarrier()
	{
		barrier.SetActive( true );

		StartCoroutine( HideBarrier() );
	}

	private IEnumerator HideBarrier()
	{
		yield return new WaitForSeconds( 0.1f );

		barrier.SetActive( false );
	}
}
