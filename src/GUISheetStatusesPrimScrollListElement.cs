/*
 * Shows one range parameter of the character as a scroll list row: its title, whole-number
 * percent, a fill slider and a stop slider. SetData finds the parameter by the type in the row's
 * GUIStatusesPrimData, caches the stage-0 and stage-1 icons and records the current stage. Update
 * then polls that parameter every frame and swaps the icon only when its stage differs from
 * lastActualStage.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUISheetStatusesPrimScrollListElement : GUISheetBaseScrollListElementOnClick {
	[Header("GUIStatusesPrimScrollListElement")]
	public TextMeshProUGUI txtName;
	public TextMeshProUGUI txtPercent;
	public Slider sliderParameter;

	[Header("CantTouchThis")]
	public ParameterRange myParameter;
	public int lastActualStage;

	public Sprite iconRare0;
	public Sprite iconRare1;

	public Slider sliderStop;
	
	/// <summary>
	/// The data must be a GUIStatusesPrimData whose type resolves to a ParameterRange with at least
	/// one status, or the lookups below fail.
	/// </summary>
	public override void SetData(GUISheetBaseScrollList scroll, IScrollData _data) {

        myParameter = Character.GetParameter((_data as GUIStatusesPrimData).type) as ParameterRange;
        this.myScroll = scroll;
		this.data = _data;
		txtName.text = myParameter.title;
		sliderParameter.maxValue = 100f;

        iconRare0 = SpriteDatabase.GetParameterIcon(myParameter.type.ToString());
        // Stage 0 uses the parameter's own icon; any other stage uses the icon of its first
        // status.
        iconRare1 = CharacterDatabase.GetStatus(myParameter.statuses[0]).icon;

		if (myParameter.actualStage == 0) {
			iconImg.sprite = iconRare0;
		} else {
			iconImg.sprite = iconRare1;
		}

		lastActualStage = myParameter.actualStage;

		BaseSetData();

        myParameter = Character.GetParameter((_data as GUIStatusesPrimData).type) as ParameterRange;
        this.myScroll = scroll;
		this.data = _data;
		txtName.text = myParameter.title;
		// The stop slider sits at 100 minus actualMax, so an actualMax of 80 puts it at 20.
		sliderStop.value = 100f - myParameter.actualMax;

	}

	private void Update() {
		if (myParameter != null) {
			if (lastActualStage != myParameter.actualStage) {
				if (myParameter.actualStage == 0) {
					iconImg.sprite = iconRare0;
				} else {
					iconImg.sprite = iconRare1;
				}
				lastActualStage = myParameter.actualStage;
			}

			// The percent is truncated for the label, so 67.9 shows as "67%" while the slider gets
			// 67.9.
			txtPercent.text = ((int)myParameter.GetPercent()) + "%";
			sliderParameter.value = myParameter.GetPercent();
			txtName.text = myParameter.title;
			sliderStop.value = 100f - myParameter.actualMax;

			// This runs after the stage check, so while Warm is at stage 1 it decides the icon
			// every frame: the freezing sprite at 0 °C or below, otherwise the stage-1 icon.
			if (myParameter.type == BaseParameter.Type.Warm && myParameter.actualStage == 1) {
				if (Character.Instance.temperatureInCelsius <= 0) {
					iconImg.sprite = SpriteDatabase.Instance.spriteSuperFreezing;
				} else {
					iconImg.sprite = iconRare1;
				}
			}
			
		}
	}

	protected override void OnSelect(bool selected) {

	}

	public override void MyUpdate() {
		
	}


}
