/*
 * Scroll list row for a secondary parameter with three stages: each stage has its own icon, and
 * marker sliders show where the stage borders fall. SetData finds the parameter by the row's type,
 * caches the icons and places the markers from borderStatuses. Update polls the parameter each
 * frame for its percent and any stage change.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUISheetStatusesSecondScrollListElement : GUISheetBaseScrollListElementOnClick {
	[Header("GUIStatusesSecondScrollListElement")]
	public TextMeshProUGUI txtName;
	public TextMeshProUGUI txtPercent;
	[Header("CantTouchThis")]
	public ParameterRange myParameter;

	public Sprite iconRare0;
	public Sprite iconRare1;
	public Sprite iconRare2;

	public int lastActualStage;
	public Slider slider;
	public Slider sliderStop1;
	public Slider sliderStop2;
	public Slider sliderGreen;
	public Slider sliderOrange;
	public Slider sliderRed;

	/// <summary>
	/// The parameter needs at least two statuses, one for stage 1 and one for stage 2.
	/// </summary>
	public override void SetData(GUISheetBaseScrollList scroll, IScrollData _data) {

        myParameter = Character.GetParameter((_data as GUIStatusesPrimData).type) as ParameterRange;
        this.myScroll = scroll;
		this.data = _data;
		txtName.text = myParameter.title;
        iconRare0 = SpriteDatabase.GetParameterIcon(myParameter.type.ToString());
        iconRare1 = CharacterDatabase.GetStatus(myParameter.statuses[0]).icon;
        iconRare2 = CharacterDatabase.GetStatus(myParameter.statuses[1]).icon;

		// A stage outside 0 to 2 leaves the current icon unchanged.
		if (myParameter.actualStage == 0) {
			iconImg.sprite = iconRare0;
		} else if (myParameter.actualStage == 1) {
			iconImg.sprite = iconRare1;
		} else if (myParameter.actualStage == 2) {
			iconImg.sprite = iconRare2;
		}

		lastActualStage = myParameter.actualStage;

		// Markers come from the two border values. With x = 40 and y = 70, the stops sit at 38 and
		// 68, green fills to 39, orange to 69 and red to 100.
		sliderStop1.value = myParameter.borderStatuses.x-2;
		sliderStop2.value = myParameter.borderStatuses.y-2;
		sliderGreen.value = myParameter.borderStatuses.x-1;
		sliderOrange.value = myParameter.borderStatuses.y-1;
		sliderRed.value = 100;

		BaseSetData();
	}

	private void Update() {
		if (myParameter != null) {
			if (lastActualStage != myParameter.actualStage) {
				if (myParameter.actualStage == 0) {
					iconImg.sprite = iconRare0;
				} else if (myParameter.actualStage == 1) {
					iconImg.sprite = iconRare1;
				} else if (myParameter.actualStage == 2) {
					iconImg.sprite = iconRare2;
				}
				lastActualStage = myParameter.actualStage;
			}

			// GetPercent is read once and used for both the label and the slider.
			float value = myParameter.GetPercent();

			txtPercent.text = ((int)value) + "%";
			slider.value = value;
			txtName.text = myParameter.title;
			
		}
	}

	protected override void OnSelect(bool selected) {

	}

	public override void MyUpdate() {
		
	}

}
