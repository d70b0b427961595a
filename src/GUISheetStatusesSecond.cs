/*
 * Secondary status sheet: a scroll list of secondary parameters on the left and a detail panel for
 * the selected one on the right. Load wraps each type from Character.GetSecondaryPameterTypes in a
 * GUIStatusesPrimData and hands the array to the list. LoadRightSite fills the static texts for
 * the chosen row and sets the panel to the healthy state. Update compares the parameter's stage
 * with lastStage each frame and rewrites the status texts only when the stage changes.
 */
using UnityEngine;
using TMPro;

public class GUISheetStatusesSecond : GUISheetBaseSecondaryManager {

	public GUISheetBaseScrollList scrollListParameters;

	[Header("GlobalTxts")]
	public TextMeshProUGUI txtStatusName;
	public TextMeshProUGUI txtStatusResurectionName;

	[Header("ParameterDependencyTxts")]
	public TextMeshProUGUI txtParameterName;
	public TextMeshProUGUI txtParameterDescription;
	public TextMeshProUGUI txtStatusTitle;
	public TextMeshProUGUI txtStatusEffectsDescription;
	public TextMeshProUGUI txtStatusResurectionDescription;

    /// <summary>
    /// Parameter shown on the right panel, null until a row is loaded.
    /// </summary>
    private ParameterRange actualParameter;
    /// <summary>
    /// Stage the right-panel texts currently reflect.
    /// </summary>
    private ParameterRange.Stage lastStage;

	public override GUISheetBaseSecondaryManager.Category GetSecondaryCategory() {
		return Category.StatusesSecond;
	}


	public override void Hide() {
		gameObject.SetActive(false);
	}

	public override void Load() {
		// One list entry per secondary parameter type, in the order the character returns them.
		BaseParameter.Type[] types = Character.GetSecondaryPameterTypes();
		GUIStatusesPrimData[] data = new GUIStatusesPrimData[types.Length];
		for (int a = 0; a < types.Length; a++) {
			data[a] = new GUIStatusesPrimData();
			data[a].type = types[a];
		}
		scrollListParameters.Load(data);
	}

	public override void LoadRightSite(IScrollData _data) {
        txtStatusName.text = StringsManager.Get("GUISheet_Statuses_statusName");
        txtStatusResurectionName.text = StringsManager.Get("GUISheet_Statuses_statusInstruction");

        actualParameter = Character.GetParameter((_data as GUIStatusesPrimData).type) as ParameterRange;
        txtParameterName.text = actualParameter.title;
		txtParameterDescription.text = actualParameter.description;

        // The panel always starts with the green "all right" texts. If the parameter is already
        // past Basic, the next Update sees the mismatch and replaces them with the status texts.
        lastStage = ParameterRange.Stage.Basic;
        txtStatusTitle.text = SpriteDatabase.GetGreenText(StringsManager.Get("GUISheet_Statuses_mainAllright"));
        txtStatusEffectsDescription.text = string.Empty;
        txtStatusResurectionDescription.text = actualParameter.instructionDescription;
    }

	public override void Show() {
		gameObject.SetActive(true);
		// Showing the sheet moves selection focus to the parameter list.
		GUISheetSelectableManager.ChangeSelectedArea(scrollListParameters);
	}

    private void Update() {
        if (actualParameter != null && actualParameter.GetStage() != lastStage) {
            lastStage = actualParameter.GetStage();
            if (actualParameter.GetStage() == ParameterRange.Stage.Basic) {
                txtStatusTitle.text = SpriteDatabase.GetGreenText(StringsManager.Get("GUISheet_Statuses_mainAllright"));
                txtStatusEffectsDescription.text = string.Empty;
                txtStatusResurectionDescription.text = actualParameter.instructionDescription;
            } else {
                // Any stage other than Basic has a status, whose title is shown in red together
                // with its effects and instruction.
                CharacterStatus status = actualParameter.GetStatus();
                txtStatusTitle.text = SpriteDatabase.GetRedText(status.title);
                txtStatusEffectsDescription.text = status.effectsDescription;
                txtStatusResurectionDescription.text = status.instruction;
            }
        }
    }
}
