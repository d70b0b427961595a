using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Steamworks;

/// <summary>
/// Options screen that edits MainManager.config and shows its values. Every control handler follows
/// the same pattern: it changes one config field, calls MainManager.ChangedOptions, and then
/// redraws all values through ActualizeGUI. Titles are refreshed separately when the language
/// changes. The screen remembers which menu opened it and returns there on Back or Escape.
/// </summary>
public class GUIMenuOptionsManager : BaseGUIMenuManager 
{
	/// <summary>
	/// Set by Show(BaseGUIMenuManager); Back has nowhere to go while this is null.
	/// </summary>
	public BaseGUIMenuManager lastMenuManager;

	[Header("Music")]
	public TextMeshProUGUI tmp_MusicVolumeTitle;
	public TextMeshProUGUI tmp_MusicVolumeValue;
	public Slider slider_MusicVolume;
	[Header("Sounds")]
	public TextMeshProUGUI tmp_SoundsVolumeTitle;
	public TextMeshProUGUI tmp_SoundsVolumeValue;
	public Slider slider_SoundsVolume;

	[Header("Language")]
	public TextMeshProUGUI tmp_LanguageTitle;
	public TextMeshProUGUI tmp_LanguageValue;

	[Header("Mouse")]
	public TextMeshProUGUI tmp_MouseReversedTitle;
	public TextMeshProUGUI tmp_MouseReversedValue;

	[Header("Quality")]
	public TextMeshProUGUI tmp_QualityTitle;
	public TextMeshProUGUI tmp_QualityValue;

	[Header("Brightness")]
	public TextMeshProUGUI tmp_GamaTitle;
	public TextMeshProUGUI tmp_GamaValue;
	public Slider slider_Gama;

	[Header("MinAdaptResol")]
	public TextMeshProUGUI tmp_MARTitle;
	public TextMeshProUGUI tmp_MARValue;
	public Slider slider_MAR;

	[Header("Temperature")]
	public TextMeshProUGUI tmp_TemperatureTitle;
	public TextMeshProUGUI tmp_TemperatureValue;

	[Header("MB")]
	public TextMeshProUGUI tmp_MBTitle;
	public TextMeshProUGUI tmp_MBValue;

	[Header("MouseSensitivity")]
	public TextMeshProUGUI tmp_MouseSensitivityTitle;
	public TextMeshProUGUI tmp_MouseSensitivityValue;
	public Slider slider_MouseSensitivity;

	[Header("QuickSlotShow")]
	public TextMeshProUGUI tmp_QSShowTitle;
	public TextMeshProUGUI tmp_QSShowValue;

	/// <summary>
	/// Callers must use this overload so Back knows where to return.
	/// </summary>
	public void Show( BaseGUIMenuManager _lastMenuManager )
	{
		lastMenuManager = _lastMenuManager;
		Show();
	}
	
	public override void Hide()
	{
		gameObject.SetActive(false);
	}

	public override void OnShow()
	{	
		// Values are filled in before the panel is activated, so stale numbers are never shown.
		ActualizeGUI();
		gameObject.SetActive(true);
	}

	public void OnClickButtonBack()
	{
		// With no caller recorded, an error is logged and the screen stays open.
		if( lastMenuManager == null )
		{
			Debug.LogError( "nemas kam se vratit z teto obrazovky lastMenuManager je NULL" );
			return;
		}
		
		lastMenuManager.Show();
		Hide();
	}

	public override void OnStart()
	{
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
		
		StringsManager_LanguageChanged();
	}

	void StringsManager_LanguageChanged ()
	{
		tmp_MusicVolumeTitle.text 		= StringsManager.Get( "GUIMenu_OptionsManager_MusicTitle" ) + ":";
		tmp_SoundsVolumeTitle.text 		= StringsManager.Get( "GUIMenu_OptionsManager_SoundsTitle" ) + ":";
		tmp_LanguageTitle.text 			= StringsManager.Get( "GUIMenu_OptionsManager_LanguageTitle" ) + ":";
		tmp_MouseReversedTitle.text 	= StringsManager.Get( "GUIMenu_OptionsManager_MouseReversedTitle" ) + ":";
		tmp_QualityTitle.text 			= StringsManager.Get( "GUIMenu_OptionsManager_QualityTitle" ) + ":";
		tmp_MARTitle.text 				= StringsManager.Get( "GUIMenu_OptionsManager_MARTitle" ) + ":";
		// The quality value is also localised, so it has to be refreshed with the titles.
		tmp_QualityValue.text 			= StringsManager.Get ( "GUIMenu_OptionsManager_QualityValue_" + MainManager.config.quality.ToString() );
		tmp_TemperatureTitle.text 		= StringsManager.Get( "GUIMenu_OptionsManager_TemperatureTitle" ) + ":";
		tmp_MBTitle.text		 		= StringsManager.Get( "GUIMenu_OptionsManager_MBTitle" ) + ":";
		tmp_QSShowTitle.text 			= StringsManager.Get( "GUIMenu_OptionsManager_QSShowTitle" ) + ":";
		tmp_MouseSensitivityTitle.text = StringsManager.Get( "GUIMenu_OptionsManager_MouseSensitivityTitle" ) + ":";
	}

	protected override void Update()
	{
		if (Input.GetKeyDown( KeyCode.Escape ))
		{
			OnClickButtonBack();
		}
	}

	/// <summary>
	/// Copies every shown config value into its label and slider. Booleans appear as "ON"/"OFF" and
	/// the adaptive resolution gets a "%" suffix, for example 75 becomes "75%".
	/// </summary>
	public void ActualizeGUI()
	{
		slider_MusicVolume.value 	= MainManager.config.musicVolume;
		tmp_MusicVolumeValue.text 	= MainManager.config.musicVolume.ToString();

		slider_SoundsVolume.value 	= MainManager.config.soundVolume;
		tmp_SoundsVolumeValue.text 	= MainManager.config.soundVolume.ToString();

		tmp_MouseReversedValue.text = MainManager.config.mouseReversed ? "ON" : "OFF";
		tmp_LanguageValue.text      = MainManager.config.language.ToLocalisedString();
		tmp_QualityValue.text 	 	= StringsManager.Get ( "GUIMenu_OptionsManager_QualityValue_" + MainManager.config.quality.ToString() );
		tmp_MARValue.text 		 	= MainManager.config.minimalAdaptRes.ToString() + "%";
		slider_MAR.value = MainManager.config.minimalAdaptRes;

		tmp_TemperatureValue.text 	= MainManager.config.temperatureType.ToString();
		tmp_MBValue.text 		 	= MainManager.config.motionBlur ? "ON" : "OFF";
		tmp_MouseSensitivityValue.text = MainManager.config.mouseSensitivity.ToString();
		slider_MouseSensitivity.value = (float)MainManager.config.mouseSensitivity;

		tmp_QSShowValue.text 		= MainManager.config.quickSlotShow ? "ON" : "OFF";
	}

	public void OnClick_ChangeLanguage( int i )
	{
		// Toggles between only two languages: Czech switches to English, and any other language
		// switches to Czech.
		if( MainManager.config.language == StringsManager.Language.Czech )
		{
			StringsManager.SetLanguage( StringsManager.Language.English );
		}
		else
		{
			StringsManager.SetLanguage( StringsManager.Language.Czech );
		}
		
		ActualizeGUI();
	}

	public void OnClick_ChangeMouseReversed( int i )
	{
		MainManager.config.mouseReversed = !MainManager.config.mouseReversed;
		MainManager.ChangedOptions();

		ActualizeGUI();
	}

	public void OnClick_ChangeQSShow( int i )
	{
		MainManager.config.quickSlotShow = !MainManager.config.quickSlotShow;
		MainManager.ChangedOptions();

		ActualizeGUI();
	}

	public void OnClick_ChangeTemperature( int i )
	{
		// Celsius becomes Fahrenheit, and any other type becomes Celsius.
		if( MainManager.config.temperatureType == MainManager.TemperatureType.Celsius )
		{
			MainManager.config.temperatureType = MainManager.TemperatureType.Fahrenheit;
		}
		else
		{
			MainManager.config.temperatureType = MainManager.TemperatureType.Celsius;
		}

		MainManager.ChangedOptions();

		ActualizeGUI();
	}

	public void OnClick_ChangeMB( int i )
	{
		MainManager.config.motionBlur = !MainManager.config.motionBlur;
		MainManager.ChangedOptions();
		
		ActualizeGUI();
	}

	public void OnChangeMusicVolume()
	{
		// The cast truncates, so a slider value of 42.9 is stored as 42.
		MainManager.config.musicVolume = ( int ) slider_MusicVolume.value;
		MainManager.ChangedOptions();

		ActualizeGUI();
	}
	
	public void OnChangeSoundsVolume()
	{
		MainManager.config.soundVolume = ( int ) slider_SoundsVolume.value;
		MainManager.ChangedOptions();
		
		ActualizeGUI();
	}

	public void OnChangeMouseSensitivity()
	{
		MainManager.config.mouseSensitivity = ( int ) slider_MouseSensitivity.value;
		MainManager.ChangedOptions();
		
		ActualizeGUI();
	}

	public void OnClick_ChangeQuality( int i )
	{
		// -1 steps quality down and wraps: ultra→high→medium→low→ultra. Any other value steps up
		// and wraps: low→medium→high→ultra→low.
		if( i == -1 )
		{
			switch( MainManager.config.quality )
			{
			case MainManager.Quality.ultra:	MainManager.config.quality = MainManager.Quality.high;		break;
			case MainManager.Quality.high:	MainManager.config.quality = MainManager.Quality.medium;	break;
			case MainManager.Quality.medium:MainManager.config.quality = MainManager.Quality.low;		break;
			case MainManager.Quality.low: 	MainManager.config.quality = MainManager.Quality.ultra;		break;
			}
		}
		else
		{
			switch( MainManager.config.quality )
			{
			case MainManager.Quality.ultra:	MainManager.config.quality = MainManager.Quality.low; 		break;
			case MainManager.Quality.low: 	MainManager.config.quality = MainManager.Quality.medium; 	break;
			case MainManager.Quality.medium:MainManager.config.quality = MainManager.Quality.high; 		break;
			case MainManager.Quality.high:	MainManager.config.quality = MainManager.Quality.ultra; 	break;
			}
		}
		
		MainManager.ChangedOptions();
		ActualizeGUI();
	}
 
	public void OnChangeGama()
	{
		int gama = (int)slider_Gama.value;

		MainManager.ChangedOptions();
		ActualizeGUI();
	}

	public void OnChangeMAR()
	{
		// The value is truncated to an int, and ActualizeGUI shows it with a percent sign.
		MainManager.config.minimalAdaptRes = (int)slider_MAR.value;
		MainManager.ChangedOptions();
		ActualizeGUI();
	}
}
