/*
 * Keeps game-wide state alive across scene loads: the options held in config and the item
 * database. Options are stored as indented JSON in Config/options.txt under the data folder. Awake
 * loads them, then runs Initialize either at once or from later scene loads to reload options, set
 * the language and load the item data. ChangedOptions clamps the values, applies them to audio,
 * input, graphics and the HUD, and always saves, so every options change passes through it.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.IO;
using System.Xml.Serialization;
using System.Text;

using Polenter.Serialization;
using Polenter.Serialization.Core;
using Polenter.Serialization.Advanced;

using System.Collections.Generic;
using Steamworks;
using TeamUtility.IO;

/// <summary>
/// Singleton which manager properties which will persist during game time.
/// Manage the default database
/// </summary>
public class MainManager : MonoBehaviour {
	/// <summary>
	/// The order matters: ChangedOptions turns ultra (0) into quality level 3 and low (3) into
	/// level 0.
	/// </summary>
	public enum Quality {
		ultra,high,medium,low
	}

	public enum TemperatureType {
		Fahrenheit,Celsius,
	}

	[System.Serializable]
	public class OptionsConfigurationData {
		public int soundVolume = 100;
		public int musicVolume = 100;
		public bool mouseReversed = false;
		public int mouseSensitivity = 50;
		public bool tutorialWasFound = false;
		public List<uint> foundedHO = new List<uint>();
		public bool decreasedHealth = false;
		public StringsManager.Language language = StringsManager.Language.NA;
		public int minimalAdaptRes = 80;
		public TemperatureType temperatureType = TemperatureType.Celsius;
		public Quality quality = Quality.ultra;
		public bool motionBlur = true;
		public bool quickSlotShow = true;
	}

	

	public static MainManager Instance;
	private ItemManagerData itemManagerData;
	public static ItemManagerData ItemManagerData {
		get {
			return Instance.itemManagerData;
		}
	}

	public static OptionsConfigurationData config;
	
	private void Awake() {
		// A second copy removes only this component, not its GameObject.
		if (Instance != null) {
			Destroy(this);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		config = new OptionsConfigurationData();
		Load();
		if (SteamGameManager.Instance != null) {
			Initialize();
		} else {
			// The handler is never unsubscribed, so Initialize runs again on every later scene
			// load whose name is not Loading.
			SceneManager.sceneLoaded += MainSceneLoaded;
		}
	}

	private void Initialize() {
		Load();
		StringsManager.SetLanguage();
		LoadItemManagerData();
	}

	private void MainSceneLoaded(Scene arg0, LoadSceneMode arg1) {
		if (arg0.name != "Loading") {
			Initialize();
		}
	}

	public static void LoadItemManagerData() {
		var settings = new SharpSerializerXmlSettings();
		settings.AdvancedSettings.RootName = "HoboItemManager version";
		settings.AdvancedSettings.TypeNameConverter = new ItemManagerDataTypeNameConverter();
		var serializer = new SharpSerializer(settings);
		// An item database file on disk wins. Otherwise the XML is read from the items bundle when
		// one is loaded, or else from Resources, and a failure there is only logged.
		if (File.Exists(GameConfiguration.pathConfig.file_ItemDatabase)) {
			Instance.itemManagerData = (ItemManagerData)serializer.Deserialize(GameConfiguration.pathConfig.file_ItemDatabase);
		} else {
			try {
				MemoryStream stream = null;
				TextAsset txtAss;
				if (NetSyncManagerBundles.Instance != null && NetSyncManagerBundles.Instance.ItemsBundle != null) {
					txtAss = NetSyncManagerBundles.Instance.ItemsBundle.LoadAsset<TextAsset>("Assets/Resources/ItemManager/itemDatabase.xml");
				} else {
					txtAss = Resources.Load<TextAsset>("ItemManager/itemDatabase");
				}
				stream = new MemoryStream(Encoding.UTF8.GetBytes(txtAss.text));
				Instance.itemManagerData = (ItemManagerData)serializer.Deserialize(stream);
			} catch {
				Debug.LogError("Soubor itemdatabase se proste posrala se spatne deserializoval pri cteni z bundlu");
			}
		}
		// The item, recipe and spawn-table databases are built from whatever itemManagerData holds
		// after loading.
		ItemDatabase.InitItems(ItemManagerData.items);
		RecipeDatabase.InitRecipes(ItemManagerData.recipes);
		SpawnItemTableManager.InitTables();
	}



	public static string GetConfigFolder()
	{
		return Application.dataPath + "/Config/";
	}

	public static string GetConfigFilePath(string fileName)
	{
		string path = GetConfigFolder();
		return path + fileName + ".txt";
	}

	public static string GetConfigFilePath(string fileName, bool fromResources)
	{
		// A Resources path is relative and has no extension, because Resources.Load takes paths
		// without one; options resolves to Config/options, and otherwise to the data folder's
		// Config/options.txt.
		string path = fromResources? "Config/" : Application.dataPath + "/Config/";
		return path + fileName + ((!fromResources)? ".txt" : string.Empty);
	}

	public void Load()
	{
		if (System.IO.File.Exists(GetFileWithPath())) {
			LoadOptions(GetFileWithPath());
		} else {
			config = new OptionsConfigurationData();
			SaveOptions();
		}
		// ChangedOptions runs even after loading, so loaded values are clamped and saved back
		// right away.
		ChangedOptions();
	}

	public static void ChangedOptions() {
		if (config.language == StringsManager.Language.NA) {
			config.language = StringsManager.Language.English;
		}

		config.soundVolume = Mathf.Clamp(config.soundVolume, 0, 100);
		config.musicVolume = Mathf.Clamp(config.musicVolume, 0, 100);
		if (Game.Audio.AudioEffects.instance != null) {
			Game.Audio.AudioEffects.instance.SetSfxVolume(config.soundVolume);
			Game.Audio.AudioEffects.instance.SetMusicVolume(config.musicVolume);
		}
		if (config.mouseReversed) {
			TeamUtility.IO.InputAdapter.reversedY = -1;
		} else {
			TeamUtility.IO.InputAdapter.reversedY = 1;
		}
		config.minimalAdaptRes = Mathf.Clamp(config.minimalAdaptRes, 50, 100);
		// Motion blur and the resolution floor apply only once a local player exists;
		// minimalAdaptRes 80 becomes a minimum multiplier of 0.8.
		if (SteamP2PManager.activeManager != null && SteamP2PManager.activeManager.LocalPlayer != null) {
			PlayerController playerController = SteamP2PManager.activeManager.LocalPlayer.Controller;
			playerController.PostFX.profile.motionBlur.enabled = config.motionBlur;
			MadGoat_SSAA.MadGoatSSAA ssaaScript = playerController.GetPivotTransform().GetComponentInChildren<MadGoat_SSAA.MadGoatSSAA>();
			ssaaScript.minMultiplier = config.minimalAdaptRes / 100f;
		}
		QualitySettings.SetQualityLevel(3-(int)config.quality, true);

		config.mouseSensitivity = Mathf.Clamp(config.mouseSensitivity, 0, 100);
		if (InputManager.Instance != null) {
			// Sensitivity maps linearly from 0.05 to 0.15; the default of 50 gives 0.001*50+0.05 =
			// 0.1.
			InputManager.GetAxisConfiguration("KeyboardAndMouse", "Mouse X").sensitivity = 0.001f * config.mouseSensitivity + 0.05f;
			InputManager.GetAxisConfiguration("KeyboardAndMouse", "Mouse Y").sensitivity = 0.001f * config.mouseSensitivity + 0.05f;
			if (GUIManager.Instance != null) {
				if (config.quickSlotShow) {
					GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Weapon.gameObject.SetActive(true);
					GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable1.gameObject.SetActive(true);
					GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable2.gameObject.SetActive(true);
				} else {
					GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Weapon.gameObject.SetActive(false);
					GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable1.gameObject.SetActive(false);
					GUIManager.Instance.hudQuickSlotManager.hudQuickSlot_Usable2.gameObject.SetActive(false);
				}
			}
		}

		SaveOptions();
	}
	
	public static string GetFileWithPath() {
		return GetConfigFilePath("options");
	}

	public void LoadOptions(string path) {
		string s = File.ReadAllText(path);
		string inputJSON = s;
        
        
		try {
			config = JsonUtility.FromJson<OptionsConfigurationData>(inputJSON);
		} catch {
			// Unreadable JSON is replaced by defaults, which are written back to the options file.
			config = null;
		}
		if (config == null) {
			config = new OptionsConfigurationData();
            
			File.WriteAllText(GetFileWithPath(), JsonUtility.ToJson(config, true));
			return;
		}
        
		string newDefaultData = JsonUtility.ToJson(new OptionsConfigurationData());
		string split = ",";
		// Counting comma-separated parts compares the stored file's field count with the current
		// defaults, and a different count rewrites the file from the parsed config.
		int oldValues = inputJSON.Split(split.ToCharArray()).Length;
		int newValues = newDefaultData.Split(split.ToCharArray()).Length;
        
		config = JsonUtility.FromJson<OptionsConfigurationData>(inputJSON);
        
		if (oldValues != newValues) {
			File.WriteAllText(GetFileWithPath(), JsonUtility.ToJson(config, true));
		}
	}

	/// <summary>
	/// The folder is created when missing, and any old file is deleted before the new JSON is
	/// written.
	/// </summary>
	private static void SaveOptions () {
		if (!Directory.Exists(GetConfigFolder()))
		{
			Directory.CreateDirectory(GetConfigFolder());
		}
		if (File.Exists(GetFileWithPath()))
		{
			File.Delete(GetFileWithPath());
		}
		File.WriteAllText(GetFileWithPath(), JsonUtility.ToJson(config, true));
	}
	
}
