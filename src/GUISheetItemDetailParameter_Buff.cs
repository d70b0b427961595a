/*
 * Shows a buff's icon and its level as "lv" followed by the number, or shrinks the element to zero
 * scale when the level is 0.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUISheetItemDetailParameter_Buff : MonoBehaviour {
	
	[SerializeField]
	public TextMeshProUGUI tmp_Lvl;
	[SerializeField]
	public Image imgBuff;
	
	public void SetValue (CharacterBuff.BuffType _type, int _val) {
		if (_val == 0) {
			transform.localScale = Vector3.zero;
			return;
		}
		transform.localScale = Vector3.one;
		tmp_Lvl.text = "lv" + _val;
		imgBuff.sprite = SpriteDatabase.GetBuffIcon(_type.ToString());
	}
}
