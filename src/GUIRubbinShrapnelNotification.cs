/*
 * Shows a short coloured text pop-up over a slot for a shrapnel hit. After two seconds it hides
 * itself and returns its pool index to GUIRubBinManager.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class GUIRubbinShrapnelNotification : MonoBehaviour
{
	public Animator anim;

	public TextMeshProUGUI tmp_Text;

	public int slotIndex;

	internal void Show(Vector3 _position, int actualIndex, RubbishBin.TypeShrapnel typeShrapnel, bool _isBig)
	{
		base.transform.position = _position;
		slotIndex = actualIndex;
		// The colour comes from the manager's inspector fields, and _isBig picks the stronger
		// wording.
		switch (typeShrapnel)
		{
		case RubbishBin.TypeShrapnel.Smell:
			tmp_Text.color = GUIManager.GUIRubBin.shrapnelCol_Smell;
			tmp_Text.text = ((!_isBig) ? "get smelled" : "get BIG smell");
			break;
		case RubbishBin.TypeShrapnel.Durability:
			tmp_Text.color = GUIManager.GUIRubBin.shrapnelCol_Durability;
			tmp_Text.text = ((!_isBig) ? "damaged" : "BIG damaged");
			break;
		case RubbishBin.TypeShrapnel.Health:
			tmp_Text.color = GUIManager.GUIRubBin.shrapnelCol_Health;
			tmp_Text.text = ((!_isBig) ? "injured" : "BIG injured");
			break;
		}
		tmp_Text.transform.localPosition = Vector2.zero;
		base.gameObject.SetActive(value: true);
		// Started only when active in the hierarchy; otherwise OnHide never runs and this index is
		// not returned to the free list.
		if (base.gameObject.activeInHierarchy)
		{
			anim.SetTrigger("show");
			StartCoroutine(OnHide());
		}
	}

	public IEnumerator OnHide()
	{
		yield return new WaitForSeconds(2f);
		base.gameObject.SetActive(value: false);
		GUIManager.GUIRubBin.OnShowAnimationEnd(slotIndex);
	}
}
