/*
 * Shows a character parameter's current value and, in a separate text, a signed difference.
 */
using UnityEngine;
using TMPro;

public class GUISheetInv_CharResistance : MonoBehaviour
{
	public BaseParameter.Type parameterType;

	public BaseParameter myParmeter;

	public TextMeshProUGUI tmp_Title;

	public TextMeshProUGUI tmp_Value;

	public TextMeshProUGUI tmp_DiffValue;

	/// <summary>
	/// Zero clears the difference text, a negative value shows in red as (-3), and a positive one
	/// shows in green as (+3).
	/// </summary>
	internal void SetValue(int finalValue)
	{
		if (finalValue == 0)
		{
			tmp_DiffValue.text = string.Empty;
		}
		else
		{
			tmp_DiffValue.text = ((finalValue <= 0) ? SpriteDatabase.GetRedText("(" + finalValue + ")") : SpriteDatabase.GetGreenText("(+" + finalValue + ")"));
		}
	}

	public void Init()
	{
		myParmeter = Character.GetParameter(parameterType);
	}

	/// <summary>
	/// Needs Init first, and does nothing while the parameter or the value text is missing.
	/// </summary>
	internal void MyUpdate()
	{
		if (!(myParmeter == null) && (bool)tmp_Value)
		{
			tmp_Value.text = myParmeter.GetValue().ToString();
		}
	}
}
