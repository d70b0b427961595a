using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The texts and rows that describe one item: icon, title, description, weight and price, the
/// buffs of a consumable and the stage rows of a hideout interior. Rows that do not apply are
/// hidden. Texts follow language changes.
/// </summary>
public class GUISheetItemDetailContent : MonoBehaviour
{
	public Image imgIcon;

	public TextMeshProUGUI txtTitle;

	public TextMeshProUGUI txtDescription;

	public TextMeshProUGUI txtWeight;

	public TextMeshProUGUI txtPrice;

	[Header("CantTouchThis")]
	public GUISheetItemDetailParameter_Buff[] buffParameters;

	public GUISheetItemDetailParameter_Interior[] interiorParameters;

	public BaseItem myItem;

	public bool isShowingItem;

	/// <summary>
	/// Collects the parameter rows (inactive ones included) and subscribes to language changes.
	/// With _hide the content starts hidden.
	/// </summary>
	public void OnAwake(bool _hide)
	{
		buffParameters = GetComponentsInChildren<GUISheetItemDetailParameter_Buff>(true);
		interiorParameters = GetComponentsInChildren<GUISheetItemDetailParameter_Interior>(true);
		for (int i = 0; i < interiorParameters.Length; i++)
		{
			interiorParameters[i].Init();
		}
		StringsManager.LanguageChanged -= StringsManager_LanguageChanged;
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
		if (_hide)
		{
			Hide();
		}
	}

	private void StringsManager_LanguageChanged()
	{
		if (isShowingItem)
		{
			ShowItem(myItem);
		}
	}

	/// <summary>
	/// Shows the content with _item; null shows it empty.
	/// </summary>
	public void ShowItem(BaseItem _item)
	{
		myItem = _item;
		isShowingItem = true;
		base.gameObject.SetActive(true);
		if (myItem == null)
		{
			Clear();
			return;
		}
		imgIcon.sprite = (myItem.largeIcon != null) ? myItem.largeIcon : myItem.icon;
		txtTitle.text = myItem.title;
		txtDescription.text = myItem.description;
		// Weight and price are for the whole stack. For example, 3 items of 0.5 kg show 1.5.
		int count = myItem.isStockable ? Mathf.Max(myItem.actualStockCount, 1) : 1;
		txtWeight.text = (myItem.weight * count).ToString("#0.0");
		txtPrice.text = (myItem.price * count).ToString();
		ShowBuffs(myItem as Consumable);
		ShowInteriorStages(myItem as HideoutInterior);
	}

	/// <summary>
	/// Shows a title and description that belong to no item.
	/// </summary>
	public void ShowText(string _title, string _description)
	{
		Clear();
		isShowingItem = false;
		base.gameObject.SetActive(true);
		txtTitle.text = _title;
		txtDescription.text = _description;
	}

	public void Hide()
	{
		isShowingItem = false;
		myItem = null;
		base.gameObject.SetActive(false);
	}

	private void Clear()
	{
		imgIcon.sprite = SpriteDatabase.Empty;
		txtTitle.text = string.Empty;
		txtDescription.text = string.Empty;
		txtWeight.text = string.Empty;
		txtPrice.text = string.Empty;
		ShowBuffs(null);
		ShowInteriorStages(null);
	}

	/// <summary>
	/// One row per buff the consumable gives, at the level that applies to the character (the
	/// addicted level when addicted to it). Level 0 rows hide themselves.
	/// </summary>
	private void ShowBuffs(Consumable _consumable)
	{
		for (int i = 0; i < buffParameters.Length; i++)
		{
			if (_consumable != null && _consumable.buffChanges != null && i < _consumable.buffChanges.Count)
			{
				Consumable.BuffChange buffChange = _consumable.buffChanges[i];
				int level = Character.IsAddictOnItem(_consumable.typeAddiction) ? buffChange.percentAddicted : buffChange.percent;
				buffParameters[i].SetValue(buffChange.influencedBuffType, level);
			}
			else
			{
				buffParameters[i].SetValue(CharacterBuff.BuffType.NOTHING, 0);
			}
		}
	}

	/// <summary>
	/// One row per stage of the interior, numbered from 1. Stages up to the current one are
	/// active.
	/// </summary>
	private void ShowInteriorStages(HideoutInterior _interior)
	{
		for (int i = 0; i < interiorParameters.Length; i++)
		{
			if (_interior != null && _interior.behaviourChanges != null && i < _interior.behaviourChanges.Count)
			{
				interiorParameters[i].SetParameter(_interior.isUpgradable, i <= _interior.actualStage, i + 1, _interior.behaviourChanges[i]);
			}
			else
			{
				interiorParameters[i].SetParameter(false, false, 0, null);
			}
		}
	}
}
