/*
 * Menu button that never reacts to hover and takes its text color from GUIMenuManager's shared
 * not-interactable color when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIMenuButton_NotInteractable : BaseGUIMenuButton
{
	public override void MyOnPointerEnter()
	{
	}

	public override void MyOnPointerExit()
	{
	}

	protected override void OnStart()
	{
		tmp_Text.color = GUIMenuManager.Instance.button_central_color_notinteractable;
	}
}
