/*
 * One reply option row in the conversation list. SetOption stores the option, sets its text and
 * measures its height after a short delay, while the selection state drives the text and
 * background colours. A confirm press while selected, or a left click, picks the option in the
 * active conversation when its clickable condition holds. Hovering makes this row the list's
 * active element.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIConversationScrollListOptionsElement : GUISheetBaseScrollListElement
{
  public TextMeshProUGUI txtOptionText;
  public LayoutElement layoutElement_Text;
  public RectTransform txtRectTransform;
  public ConversationNodeOption myOption;
  public Color selectedColor;
  public Color defaultColor;
  public Color unactiveColor;
  public float heightOfElement;
  public RectTransform rectTransform;
  public Image imgOptionBackground;

  public override void SetSelected(bool _isSelect)
  {
    this._isSelected = _isSelect;
    this.SetColor();
  }

  public void SetColor()
  {
    if (isSelected)
      txtOptionText.color = selectedColor;
    else
      txtOptionText.color = defaultColor;
    // A selected row gets a fully opaque white background, and other rows a fully transparent one.
    if (this.isSelected)
      this.imgOptionBackground.color = new Color(1f, 1f, 1f, 1f);
    else
      this.imgOptionBackground.color = new Color(1f, 1f, 1f, 0.0f);
  }

  public void SetOption(ConversationNodeOption _data)
  {
    myOption = _data;
    this.txtOptionText.SetText(ConversationManager.GetText(this.myOption.nodeID, this.myOption.text));
    if (this.rectTransform == null)
      this.rectTransform = this.GetComponent<RectTransform>();
    // Heights are read 0.1 seconds later rather than now, so heightOfElement and the text's
    // preferred height keep their old values until then.
    this.StartCoroutine(SetHeight());
    this.SetSelected(false);
    this.SetColor();
    this.transform.localScale = Vector3.one;
  }

  public override void SetData(GUISheetBaseScrollList scroll, IScrollData data)
  {
  }
  
  private System.Collections.IEnumerator SetHeight()
  {
    yield return new WaitForSeconds(0.1f);
    layoutElement_Text.preferredHeight = this.txtRectTransform.rect.height;
    this.heightOfElement = this.rectTransform.rect.height;
  }

  public override void MyUpdate()
  {
    // Acts only while this row is selected and the conversation has focus. ActionAfterPressA is
    // also handed to KeyManager as the help callback.
    if (isSelected && GUIManager.GUIConversation.isFocused && KeyManager.GetButtonDown("GUIConversationChoseOption", "", new HelpManager.ActionOnClickHelp(ActionAfterPressA)))
      ActionAfterPressA();
  }

  public void ActionAfterPressA()
  {
    // Options that fail MeetsClickableCondition ignore the press.
    if (myOption.MeetsClickableCondition())
      GUIManager.GUIConversation.activeConversation.SelectOption(myOption,myOption.index);
  }

  public override void OnPointerEnter(PointerEventData eventData)
  {
    // Hovering selects this row through the list's click path and enables wheel scrolling.
    GUIManager.GUIConversation.reactionManager.optionManager.ChooseElementOnClick((GUISheetBaseScrollListElement) this);
    GUIManager.GUIConversation.reactionManager.optionManager.isOnEnter = true;
  }

  public override void OnPointerClick(PointerEventData eventData)
  {
    if (eventData.button != PointerEventData.InputButton.Left)
      return;
    ActionAfterPressA();
  }

  public override void OnPointerExit(PointerEventData eventData)
  {
    GUIManager.GUIConversation.reactionManager.optionManager.isOnEnter = false;
  }
}
