/*
 * Singleton interaction prompt that tracks what the player is aiming at. SetType first swaps the
 * targeted object, turning interaction off on the old InteractableObject and on for the new one.
 * Only when the icon type changes does it reset all element slots, store up to three action names,
 * map them to button sprites through HelpManager and fill slots with labels from GetTextFromType.
 * SetNone clears the target and actions. ChangedInput rebuilds the sprites from the stored actions
 * when the input device changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class HUDInteractiveIcon : MonoBehaviour {

    /// <summary>
    /// ActualizePointerVisibility sorts these values into shown and hidden pointers, and
    /// GetTextFromType gives each its labels.
    /// </summary>
    public enum IconType {
        RubbishBinHideable,
        RubbishBinNonHide,
        NPC,
        None,
        Door,
        Inspect,
        Use,
        HideoutModeRelocate,
        HideoutRelocateRemoveComponent,
		HideoutBuildItem,

		NoneWithPointer,
        Lock

    }

    private Image image;

    private IconType _type;         

	/// <summary>
	/// Static so ChangedInput can rebuild button sprites from the last actions without new
	/// arguments. Index i pairs with element slot i.
	/// </summary>
	public static string[] actions = new string[3];
	public static Sprite[] buttons = new Sprite[3];

    public InteractableObject interObject;
    public GameObject interGameObject;

    /// <summary>
    /// Type last applied; SetType and SetNone skip their work when the new type equals it.
    /// </summary>
    private IconType lastType;
    public HUDInteractiveElement[] elements;

    public static HUDInteractiveIcon Instance;

    public IconType type { get { return _type; } }

    public static void SetType(IconType value, GameObject obj, string str1, string str2 = "", string str3 = "") {
        // The target and the type are handled apart. Passing the same object skips the interact
        // toggling, and passing null drops the target.
        if (obj != Instance.interGameObject) {
            if (Instance.interObject != null) {
                Instance.interObject.SetInteract(false);
            }
            Instance.interGameObject = obj;
            if (obj != null) {
                Instance.interObject = obj.GetComponent<InteractableObject>();
            } else {
                Instance.interObject = null;
            }
            if (Instance.interObject != null) {
                Instance.interObject.SetInteract(true);
            }
        }
        // When the type equals lastType, the string arguments are not stored and the prompt keeps
        // its earlier actions and labels.
        if (value != Instance.lastType) {
            for (int a = 0; a < Instance.elements.Length; a++) {
                Instance.elements[a].Reset();
            }
            Instance._type = value;
			actions[0] = str1;
			actions[1] = str2;
			actions[2] = str3;

			buttons[0] = HelpManager.GetButton(actions[0]);
			buttons[1] = HelpManager.GetButton(actions[1]);
			buttons[2] = HelpManager.GetButton(actions[2]);

            List<string> resultText = Instance.GetTextFromType(Instance._type);
            // Labels index both elements and buttons, so elements needs at least as many slots as
            // the longest label list. HideoutRelocateRemoveComponent gives three labels, paired
            // with the buttons for str1, str2 and str3.
            for (int a = 0; a < resultText.Count; a++) {
                Instance.elements[a].Set(buttons[a], resultText[a]);
            }

            Instance.lastType = Instance._type;
            Instance.ActualizePointerVisibility();
        }
    }

    public static void SetNone(IconType type) {
        // Returns quietly before Awake has set Instance, whereas SetType uses Instance directly.
        if (Instance == null) { return; }
        if (Instance.lastType != type) {
            Instance._type = type;
            if (Instance.interObject != null) {
                Instance.interObject.SetInteract(false);
                Instance.interObject = null;
                Instance.interGameObject = null;
            }
			
            // Clearing the actions makes a later ChangedInput resolve empty action names.
            actions[0] = string.Empty;
			actions[1] = string.Empty;
			actions[2] = string.Empty;
            for (int a = 0; a < Instance.elements.Length; a++) {
                Instance.elements[a].Reset();
            }
            Instance.lastType = Instance._type;
            Instance.ActualizePointerVisibility();
        }
    }

    void Awake () {
        Instance = this;
        image = gameObject.GetComponent<Image>();
        // Seeding lastType with Door makes the following SetNone(NoneWithPointer) see a change and
        // run its full reset at startup.
        lastType = IconType.Door;
        SetNone(IconType.NoneWithPointer);

        // The adapter singleton must exist by Awake; OnDestroy unsubscribes only if it still
        // exists.
        TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged += ChangedInput;
    }

    private void OnDestroy() {
        if (TeamUtility.IO.InputAdapter.Instance != null) {
            TeamUtility.IO.InputAdapter.Instance.InputDeviceChanged -= ChangedInput;
        }
    }
	
	void Update () {
	
	}

    /// <summary>
    /// Scale one shows the pointer and scale zero hides it; NoneWithPointer stays visible while
    /// None is hidden.
    /// </summary>
    private void ActualizePointerVisibility() {

        switch (type) {
            case IconType.NPC:
            case IconType.Door:
            case IconType.RubbishBinHideable:
            case IconType.RubbishBinNonHide:
            case IconType.Inspect:
            case IconType.Use:
            case IconType.HideoutRelocateRemoveComponent:
            case IconType.NoneWithPointer:
            case IconType.Lock:
                transform.localScale = Vector3.one;
                break;
            case IconType.None:
            case IconType.HideoutModeRelocate:
            case IconType.HideoutBuildItem:
                transform.localScale = Vector3.zero;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns localized labels in slot order. None and NoneWithPointer yield an empty list, so no
    /// slot is filled.
    /// </summary>
    private List<string> GetTextFromType(IconType _typ) {
        List<string> result = new List<string>();
        switch (_typ) {
            case IconType.NPC:
                result.Add(StringsManager.Get("GUIPointer_talk"));
                break;
            case IconType.Door:
                result.Add(StringsManager.Get("GUIPointer_open"));
                break;
            case IconType.Inspect:
                result.Add(StringsManager.Get("GUIPointer_use"));
                break;
            case IconType.RubbishBinHideable:
                result.Add(StringsManager.Get("GUIPointer_use"));
                break;
            case IconType.RubbishBinNonHide:
                result.Add(StringsManager.Get("GUIPointer_use"));
                break;
            case IconType.Use:
                result.Add(StringsManager.Get("GUIPointer_use"));
                break;
            case IconType.HideoutModeRelocate:
                result.Add(StringsManager.Get("GUIPointer_relocate"));
                break;
            case IconType.HideoutRelocateRemoveComponent:
                result.Add(StringsManager.Get("GUIPointer_relocate"));
                result.Add(StringsManager.Get("GUIPointer_remove"));
                result.Add(StringsManager.Get("GUIPointer_inspect"));
                break;
			case IconType.HideoutBuildItem:
				result.Add(StringsManager.Get("GUIPointer_build"));
				break;
            case IconType.Lock:
                result.Add(StringsManager.Get("GUIPointer_unlock"));
                break;
            default:
                break;
        }
        return result;
    }


	/// <summary>
	/// Re-pairs the current labels with sprites for the new device, using the actions stored by the
	/// last SetType or SetNone.
	/// </summary>
	private void ChangedInput(TeamUtility.IO.InputDevice device) {
		for (int a = 0; a < Instance.elements.Length; a++) {
			Instance.elements[a].Reset();
		}

		buttons[0] = HelpManager.GetButton(actions[0]);
		buttons[1] = HelpManager.GetButton(actions[1]);
		buttons[2] = HelpManager.GetButton(actions[2]);

		List<string> resultText = Instance.GetTextFromType(Instance._type);
		for (int a = 0; a < resultText.Count; a++) {
			Instance.elements[a].Set(buttons[a], resultText[a]);
		}
	}
}
