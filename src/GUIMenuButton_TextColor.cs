/*
 * Menu button that shows state only through its text color: the hover color on enter, and the
 * normal color on exit and at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIMenuButton_TextColor : BaseGUIMenuButton
{
	public Color color_Normal;
	public Color color_OnHover;

	public override void MyOnPointerEnter()
	{
		tmp_Text.color = color_OnHover;
	}

	public override void MyOnPointerExit()
	{
		tmp_Text.color = color_Normal;
	}

	protected override void OnStart()
	{
		tmp_Text.color = color_Normal;
	}
}
