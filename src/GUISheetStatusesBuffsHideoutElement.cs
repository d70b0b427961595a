using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One line of the hideout buff block: a hideout behaviour with the bonus summed over its levels.
/// </summary>
public class GUISheetStatusesBuffsHideoutElement : MonoBehaviour
{
	public Image imgBehaviour;

	public TextMeshProUGUI txtTitle;

	public TextMeshProUGUI txtValue;

	[Header("CantTouchThis")]
	public HideoutBehaviour myBehaviour;

	public float myValue;

	/// <summary>
	/// A null behaviour hides the line. Boost reads "+value" and Regenerate "+value%", as in the
	/// behaviour list; the title names the boosted parameter or the regenerating buff.
	/// </summary>
	public void Set(HideoutBehaviour _behaviour, float _value)
	{
		myBehaviour = _behaviour;
		myValue = _value;
		if (myBehaviour == null)
		{
			base.gameObject.SetActive(false);
			return;
		}
		base.gameObject.SetActive(true);
		imgBehaviour.sprite = SpriteDatabase.Get_BehaviourTreeIcon(myBehaviour.category.ToString(), myBehaviour.parType.ToString());
		string title = StringsManager.Get("GUIBehaviour_" + myBehaviour.category.ToString() + "_Title");
		string value = "+" + myValue;
		switch (myBehaviour.category)
		{
		case HideoutBehaviour.Category.Boost:
			title += " " + Character.GetParameter(myBehaviour.parType).title;
			break;
		case HideoutBehaviour.Category.Regenerate:
			title += " " + Character.GetBuff(myBehaviour.buffType).title;
			value += "%";
			break;
		}
		txtTitle.text = title;
		txtValue.text = value;
	}
}
