/*
 * Main HUD: health, wet and stamina bars, a round temperature gauge, cash, the overweight icon and
 * the hideout behaviour help. Init must run before anything else. It sets Instance, initialises
 * the status icons, subscribes to language and input device changes and applies both once, and
 * fixes the gauge range to 0 to 100. MyUpdate is static and called from outside; each call copies
 * the character's current values into the widgets. SetActive toggles this HUD and the status icon
 * HUD together.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HUDMainManager : MonoBehaviour {

    public static bool isActive = true;
    /// <summary>
    /// Before Init, Instance is null and the call does nothing, not even storing isActive.
    /// </summary>
    public static void SetActive(bool _activ) {
        if (Instance == null) {
            return;
        }
        isActive = _activ;
        Instance.gameObject.SetActive(isActive);
        HUDStatusManager.Instance.gameObject.SetActive(_activ);
    }

    public Image imgOverweight;

	public ImageSlider imgHealth;
    public ImageSlider imgWet;
    public ImageSlider imgBackgroundStamina;
    public ImageSlider imgStamina;

    [SerializeField]
    private RoundSlider temperatureSlider;
    [SerializeField]
    private TextMeshProUGUI cashText;
    [SerializeField]
    public TextMeshProUGUI cashTitle;
	public TextMeshProUGUI temperatureText;

	public HUDStatusManager hudStatusManager;
	public GameObject hudParts;

	public static HUDMainManager Instance;

    public bool isInit = false;

	public void Init() {
		Instance = this;
        hudStatusManager.Init();
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        // Called once right away so the labels are correct before any language change happens.
        StringsManager_LanguageChanged();
        TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged += Instance_InputDeviceChanged;
        // The same applies to the help icon, which takes the current device at once.
        Instance_InputDeviceChanged(TeamUtility.IO.InputAdapter.inputDevice);

        temperatureSlider.minValue = 0;
        temperatureSlider.maxValue = 100;

        HO_BehaviourTree.Load();
    }

    private void OnDestroy() {
        StringsManager.LanguageChanged -= StringsManager_LanguageChanged;
        if (TeamUtility.IO.InputAdapter.Instance != null) {
            TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged -= Instance_InputDeviceChanged;
        }
    }

    private void Instance_InputDeviceChanged(TeamUtility.IO.InputDevice obj) {
        if (obj == TeamUtility.IO.InputDevice.Joystick) {
            // Joystick input shows the controller button sprite; any other device shows the PC
            // sprite.
            img_HelpAddBehaviour.sprite = SpriteDatabase.InputXBOXX;
        } else {
            img_HelpAddBehaviour.sprite = SpriteDatabase.InputPCR;
        }
    }

    private void StringsManager_LanguageChanged() {
        cashTitle.text = StringsManager.Get("GUISheet_InventoryArea_cash") + ":";
		// canChoose is read only when the language changes or at Init, so this text does not
		// follow later changes of the flag.
		tmp_HelpAddBehaviour.text = HUD_HideoutBehaviourTree.canChoose ? StringsManager.Get("GUIHelp_Behaviour_SetBehaviour") : StringsManager.Get("GUIHelp_Behaviour_SetBehaviour_AlreadySetted");
	}

	[Header("actualvalues")]
	public float lastSmellValue = -1;
	public static void MyUpdate() {

        // RoundSlider.MyUpdate clamps the value into the 0 to 100 range set in Init.
        Instance.temperatureSlider.value = Character.Instance.warm.GetValue();
        Instance.temperatureSlider.MyUpdate();
        Instance.cashText.text = Character.Instance.cash.ToString();
        Instance.temperatureText.text = GameSettings.Temperature +
            ((MainManager.config.temperatureType == MainManager.TemperatureType.Celsius) ? " °C" : " °F");

        if (Instance.lastWarmValue != Character.Instance.warm.GetValue()) {
            Instance.temperatureSlider.value = Character.Instance.warm.GetValue();
            Instance.temperatureSlider.MyUpdate();
            Instance.lastWarmValue = Instance.temperatureSlider.value;
        }

		// Parameters run 0 to 100 and the bars take a 0 to 1 fraction, so health 75 gives 0.75.
		Instance.imgHealth.SetSliderValue(Character.Instance.health.GetValue() / 100f);


        
        // Wetness is inverted: wet 30 fills the bar to 0.7.
        Instance.imgWet.SetSliderValue(1 - (Character.Instance.wet.GetValue() / 100f));

        // The behaviour slider follows the hideout loadout only while the character has a hideout.
        if (Character.myHideout != null) {
            Instance.HO_BehaviourTree.slider.value = Character.myHideout.actualLoadout;
        }

        Instance.imgBackgroundStamina.SetSliderValue(Character.Instance.freshness.GetValue() / 100f);
        Instance.imgStamina.SetSliderValue(Character.Instance.stamina.GetValue() / 100f);
        // When the character is not overweighted, the Empty sprite is shown.
        Instance.imgOverweight.sprite = Character.Instance.isOverWeighted ? SpriteDatabase.Instance.Img_Overweight_true : SpriteDatabase.Empty;
    }

    /// <summary>
    /// Warm value last pushed to the gauge by MyUpdate, starting at 0.
    /// </summary>
    public float lastWarmValue = 0;
    #region decoratetree
    [Header("decoratetree")]
    public TextMeshProUGUI tmp_HelpAddBehaviour;
    public Image img_HelpAddBehaviour;
    public GameObject goDecorateHelp_AddBehaviour;

    public HUD_HideoutBehaviourTree HO_BehaviourTree;
    #endregion
}
