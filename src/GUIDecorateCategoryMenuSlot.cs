/*
 * A clickable category tab in the decorate menu. It swaps between the selected and normal sprites
 * and text colours, and a left click asks the category menu to move to this tab. Once Init has
 * run, it shows a localized label that is refreshed on every language change.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class GUIDecorateCategoryMenuSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler
{
    [Header("Nastavit")]
    public int ID;
    public string nameKey;
    public GUIDecorateManager.FilterType fType;
    public Image imgSlot;
    public TextMeshProUGUI txtSlot;
	[SerializeField] Color activeTextColor;
	[SerializeField] Color unactiveTextColor;
    [Header("Nesahat")]
    public string showName;
	[SerializeField]
	bool isChoosed;
	[SerializeField]
	bool isHighlight;

    public void SetChoosed(bool _isChoosed)
    {
        isChoosed = _isChoosed;
        if (isChoosed)
        {
            imgSlot.sprite = SpriteDatabase.Instance.decorateMenuSlotSelected;
			txtSlot.color = activeTextColor;
        }
        else
        {
            imgSlot.sprite = SpriteDatabase.Instance.decorateMenuSlotNormal;
			txtSlot.color = unactiveTextColor;
        }
    }

    /// <summary>
    /// The sprite and colour chosen here follow isChoosed, not the new highlight value, so hovering
    /// just re-applies the look for the current chosen state.
    /// </summary>
    public void SetHighlight(bool _isHighlight)
    {
        isHighlight = _isHighlight;
        if (isChoosed)
        {
            imgSlot.sprite = SpriteDatabase.Instance.decorateMenuSlotSelected;
			txtSlot.color = activeTextColor;
        }
        else
        {
            imgSlot.sprite = SpriteDatabase.Instance.decorateMenuSlotNormal;
			txtSlot.color = unactiveTextColor;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            // The offset is relative to the menu's current index. For example, with ID 3 while
            // actualCatIndex is 1, this passes 2.
            GUIManager.GUIDecorate.categoryMenu.MoveCategory(ID - GUIManager.GUIDecorate.categoryMenu.actualCatIndex);
        }
    }

    /// <summary>
    /// The handler is called right after subscribing, so the label is filled at once rather than
    /// only on the next language change.
    /// </summary>
    internal void Init() {
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        StringsManager_LanguageChanged();
    }

    void StringsManager_LanguageChanged()
    {
        showName = StringsManager.Get(nameKey);
        txtSlot.text = showName;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        SetHighlight(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        SetHighlight(false);
    }
}
