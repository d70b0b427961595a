/*
 * Displays one ranged character parameter as an icon and a whole-number percent. OnStart must run
 * before OnUpdate: it looks up the parameter and builds the icon table, indexed by the parameter's
 * stage. OnUpdate then rewrites the text and sprite only when they change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUISheetInv_CharParameter : MonoBehaviour
{
	public Image img;

	public BaseParameter.Type parType;

	public TextMeshProUGUI tmp_textPercent;

	public ParameterRange parameter;

	public Sprite[] icons;

	public int lastActualStage;

	public int lastPercent;

	public int newPercent;

	internal void OnStart()
	{
		img = GetComponentInChildren<Image>(true);
		tmp_textPercent = GetComponentInChildren<TextMeshProUGUI>(true);
		parameter = (ParameterRange)Character.GetParameter(parType);
		// Slot 0 holds the parameter's own icon and one slot per status follows. Only the first
		// two statuses get icons, and actualStage indexes this array.
		icons = new Sprite[parameter.statuses.Count + 1];
		icons[0] = SpriteDatabase.GetParameterIcon(parameter.type.ToString());
		icons[1] = CharacterDatabase.GetStatus(parameter.statuses[0]).icon;
		if (icons.Length == 3)
		{
			icons[2] = CharacterDatabase.GetStatus(parameter.statuses[1]).icon;
		}
		img.sprite = icons[parameter.actualStage];
		lastActualStage = parameter.actualStage;
		// The cast truncates, so 49.9 shows as 49%.
		lastPercent = (int)parameter.GetPercent();
		tmp_textPercent.text = lastPercent + "%";
	}

	internal void OnUpdate()
	{
		newPercent = (int)parameter.GetPercent();
		if (lastPercent != newPercent)
		{
			lastPercent = newPercent;
			tmp_textPercent.text = lastPercent + "%";
		}
		if (lastActualStage != parameter.actualStage)
		{
			lastActualStage = parameter.actualStage;
			img.sprite = icons[lastActualStage];
		}
		// The Warm icon at stage 1 is rechecked every frame. At 0 degrees Celsius or below it
		// shows the super-freezing sprite; above that it shows the stage icon.
		if (parameter.type == BaseParameter.Type.Warm && lastActualStage == 1)
		{
			if (Character.Instance.temperatureInCelsius <= 0)
			{
				img.sprite = SpriteDatabase.Instance.spriteSuperFreezing;
			}
			else
			{
				img.sprite = icons[lastActualStage];
			}
		}
	}
}
