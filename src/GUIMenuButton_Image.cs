/*
 * Menu button that shows its state with sprites: one sprite when disabled, one when hovered and
 * one when normal. Pointer exit, pointer enter and SetInteractable each pick the sprite from the
 * current isInteractable value.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIMenuButton_Image : BaseGUIMenuButton
{
	public Sprite sprNotInteractable;
	public Sprite sprOnHover;
	public Sprite sprNormal;
	public Image myImg;

	public override void MyOnPointerExit()
	{
		if (isInteractable)
		{
			myImg.sprite = sprNormal;
		}
		else
		{
			myImg.sprite = sprNotInteractable;
		}
	}

	public override void MyOnPointerEnter()
	{
		if (isInteractable)
		{
			myImg.sprite = sprOnHover;
		}
		else
		{
			myImg.sprite = sprNotInteractable;
		}
	}

	protected override void OnStart()
	{
		// Replaces any Image assigned in the Inspector with the Image on this same object.
		myImg = GetComponent<Image>();
	}

	public void SetInteractable(bool v)
	{
		isInteractable = v;
		if (isInteractable)
		{
			myImg.sprite = sprNormal;
		}
		else
		{
			myImg.sprite = sprNotInteractable;
		}
	}
}
