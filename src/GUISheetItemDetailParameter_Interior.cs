/*
 * Fills one row of an interior detail panel from a behaviour change: a checkbox sprite for
 * upgradable entries, a localized behaviour title with its value, stage and loadout texts, and an
 * icon chosen by category and parameter type. A null change hides the row. The stage prefix is
 * cached in str_stage by Init and refreshed on each language change, so Init should run before
 * SetParameter.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class GUISheetItemDetailParameter_Interior : MonoBehaviour {
	
	[SerializeField]
	public Image img_CheckBox;
	[SerializeField]
	public Image img_Behaviour;
	[SerializeField]
	public TextMeshProUGUI tmp_stage;
	[SerializeField]
	public TextMeshProUGUI tmp_loadout;
	[SerializeField]
	public TextMeshProUGUI tmp_behaviour;
	
	public string str_stage;
	
	public void SetParameter (bool isUpgradable, bool isActive, int stage, HideoutInterior.HideoutBehaviourChange change) {
		if (change == null) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		if (isUpgradable) {
			img_CheckBox.sprite = isActive ? SpriteDatabase.Instance.interiorParameter_Active : SpriteDatabase.Instance.interiorParameter_Inactive;
		} else {
			img_CheckBox.sprite = SpriteDatabase.Empty;
		}
		// Lightenment shows no behaviour text. Boost and Stash append " +value", and Regenerate
		// appends " +value%", so value 5 gives " +5%"; other categories show the title alone.
		if (change.category == HideoutBehaviour.Category.Lightenment) {
			tmp_behaviour.text = string.Empty;
		} else {
			tmp_behaviour.text = StringsManager.Get("GUIBehaviour_" + change.category + "_Title");
			switch (change.category) {
				case HideoutBehaviour.Category.Boost:
					tmp_behaviour.text += " +" + change.value;
					break;
				case HideoutBehaviour.Category.Regenerate:
					tmp_behaviour.text += " +" + change.value + "%";
					break;
				case HideoutBehaviour.Category.Stash:
					tmp_behaviour.text += " +" + change.value;
					break;
			}
		}
		// Stage 2 shows the prefix followed by 2 and a loadout of "+2".
		tmp_stage.text = str_stage + stage;
		tmp_loadout.text = "+" + stage;
		img_Behaviour.sprite = SpriteDatabase.Get_BehaviourTreeIcon(change.category.ToString(), change.parameterType.ToString());
	}
	
	public void Init () {
		StringsManager_LanguageChanged();
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
	}
	
	void StringsManager_LanguageChanged ()
	{
		str_stage = StringsManager.Get("GUIHideoutInterior_Stage");
	}
}
