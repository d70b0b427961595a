/*
 * Scrollable list of conversation reply options, driven each frame through MyUpdate. Load fills
 * pooled option elements from the given data and shows the first option's detail. Controller and
 * wheel input then move the active index or the first visible row, and ActualizeHeightMask works
 * out how many rows fit in the mask and shifts the grid to match. isOnEnter is set by this list,
 * its elements and the mask area, and it gates wheel scrolling. isInMove pauses controller moves
 * while a repeat delay runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System.Collections;

public class GUIConversationScrollListOptions :
  IGUISheetSelectableArea,
  IPointerEnterHandler,
  IPointerExitHandler
{
  public int countOfElements;
  public RectTransform maskArea;
  public GUIConversationScrollListOptionsElement[] defaultElements;
  public GUIConversationOptionDetail optionDetail;

  /// <summary>
  /// Largest mask height. Rows join the visible window only while their summed height stays within
  /// it.
  /// </summary>
  public const int MAXHEIGHTMASK = 354;

  public List<int> scroll_ViewedRows;
  public int scroll_StartRowIndex;
  /// <summary>
  /// Number of rows that fit in the mask from scroll_StartRowIndex, computed by
  /// ActualizeHeightMask.
  /// </summary>
  public int scroll_Diameter;
  public GUIConversationArrow scroll_DownArrow;
  public GUIConversationArrow scroll_UpArrow;
  [HideInInspector]
  public bool isSelected;
  public Text txtEmpty;
  public VerticalLayoutGroup elementGrid;
  public Transform slotPrefab;
  public int defaultSlotIndex;

  [Header("ActualValues")]
  public List<GUISheetBaseScrollListElement> elements;
  public GUISheetBaseScrollListElement activeElement;
  public int activeElementIndex;
  public bool isOnEnter;
  /// <summary>
  /// Counts consecutive moves while the stick is held. It is the exponent of the repeat delay and
  /// resets when the stick is centred.
  /// </summary>
  public int stepHolding;
  public bool isInMove;

  internal void Hide()
  {
    gameObject.SetActive(false);
    this.Deselect();
  }

  public void OnChooseElement()
  {
    // Shows the detail for the active element's option; every scroll or selection change calls
    // this.
    optionDetail.ShowDetailOption(((GUIConversationScrollListOptionsElement) activeElement).myOption);
  }

  public void Init()
  {
    // Includes inactive children, so the whole pool is found even while its elements are hidden.
    defaultElements = gameObject.GetComponentsInChildren<GUIConversationScrollListOptionsElement>(true);
  }

  public void Load(IScrollData[] infs)
  {
    isInMove = false;
    elements.Clear();
    var slotData = new RectTransform[infs.Length];
    gameObject.SetActive(true);
    for (int index = 0; index < defaultElements.Length; ++index)
    {
      if (index < infs.Length)
      {
        defaultElements[index].gameObject.SetActive(true);
        defaultElements[index].SetOption((ConversationNodeOption) infs[index]);
        this.elements.Add((GUISheetBaseScrollListElement) defaultElements[index]);
        slotData[index] = defaultElements[index].rectTransform;
      }
      else
        defaultElements[index].gameObject.SetActive(false);
    }
    scroll_StartRowIndex = 0;
    // infs must not be empty, because elements[0] throws on an empty list.
    this.activeElement = elements[0];
    this.OnChooseElement();
  }

  public void ActualizeHeightMask()
  {
    float num1 = 0.0f;
    scroll_Diameter = 0;
    if (scroll_StartRowIndex < 0)
      scroll_StartRowIndex = 0;
    // Rows are counted from the first visible one while their heights plus spacing fit. For
    // example, heights of 100 with spacing 10 give 110, 220 and 330; a fourth row would reach 440
    // > 354, so three rows fit and the mask is 330 tall.
    for (int index = this.scroll_StartRowIndex; index < this.elements.Count; ++index)
    {
      // defaultElements and elements share indexes, because Load adds the pooled elements in order
      // from index 0.
      float num2 = num1 + this.defaultElements[index].rectTransform.rect.height + this.elementGrid.spacing;
      if ((double) num2 <= MAXHEIGHTMASK)
      {
        num1 = num2;
        ++scroll_Diameter;
      }
      else
        break;
    }
    // The arrows show whether rows are hidden above or below the window, and the scroll methods
    // move only when the matching arrow is active.
    this.scroll_UpArrow.gameObject.SetActive(this.scroll_StartRowIndex > 0);
    this.scroll_DownArrow.gameObject.SetActive(this.scroll_StartRowIndex + this.scroll_Diameter < this.elements.Count);
    maskArea.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, num1);
    var num3 = 0.0f;
    // The grid moves up by the heights of all rows above the first visible one; for example, two
    // rows of 110 lift it by 220.
    for (int index = 0; index < this.scroll_StartRowIndex; ++index)
      num3 += this.defaultElements[index].rectTransform.rect.height + ((HorizontalOrVerticalLayoutGroup) this.elementGrid).spacing;
    elementGrid.transform.localPosition = new Vector3(this.elementGrid.transform.localPosition.x, num3);
  }

  /// <summary>
  /// A sign of 1 scrolls up one row and -1 scrolls down one row; any other value does nothing.
  /// </summary>
  public void ChangeStartIndex(int sign)
  {
    if (sign == 1)
    {
      if (!this.scroll_UpArrow.gameObject.activeSelf)
        return;
      this.scroll_StartRowIndex -= sign;
      this.OnChooseElement();
    }
    else
    {
      if (sign != -1 || !this.scroll_DownArrow.gameObject.activeSelf)
        return;
        this.scroll_StartRowIndex -= sign;
      this.OnChooseElement();
    }
  }

  public override void Select(int _index)
  {
    this.isSelected = true;
    this.gameObject.SetActive(true);
    // Starts one below the requested index so that ChooseElement(1) lands on it; for example,
    // Select(0) gives -1 + 1 = 0.
    this.activeElementIndex = _index - 1;
    this.ChooseElement(1);
  }

  public override void Deselect()
  {
    this.isSelected = false;
  }

  public void OnPointerEnter(PointerEventData eventData)
  {
    this.isOnEnter = true;
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    this.isOnEnter = false;
  }

  protected void FixedUpdateMove()
  {
    if (this.isSelected)
    {
      if (!this.IsEmpty())
      {
        if (this.isInMove)
          return;
        // A positive axis moves to the previous option and a negative axis to the next one. Values
        // within the sensitivity reset the held-step count.
        float multipleAxis = KeyManager.GetMultipleAxis("GUIScrollListVertical", 2);
        this.txtEmpty.text = string.Empty;
        if ((double) Mathf.Abs(multipleAxis) < (double) GUIManager.MovingSensitivity)
        {
          this.stepHolding = 0;
        }
        else
        {
          if ((double) multipleAxis > (double) GUIManager.MovingSensitivity)
          {
            this.ChoosePreviousElement();
          }
          else
          {
            if ((double) multipleAxis >= -(double) GUIManager.MovingSensitivity)
              return;
            this.ChooseNextElement();
          }
        }
      }
      else
        this.txtEmpty.text = StringsManager.Get("GUISheet_ScrollList_empty");
    }
    else
      this.txtEmpty.text = string.Empty;
  }

  protected void UpdateScroll()
  {
    if (!this.isOnEnter)
      return;
    // The cast truncates, so only a full wheel step of 1 or -1 scrolls; for example, 0.5 becomes 0
    // and is ignored.
    var actualValue = (int) KeyManager.GetAxis("GUISheetScrollWheel");
    if (actualValue == 1)
    {
      if (!this.scroll_UpArrow.gameObject.activeSelf)
        return;
      this.scroll_StartRowIndex -= actualValue;
      this.OnChooseElement();
    }
    else
    {
      if (actualValue != -1 || !this.scroll_DownArrow.gameObject.activeSelf)
        return;
      this.scroll_StartRowIndex -= actualValue;
      this.OnChooseElement();
    }
  }

  protected void ActiveElementUpdate()
  {
    if (!this.isSelected || !(activeElement != null))
      return;
    activeElement.MyUpdate();
  }

  public void MyUpdate()
  {
    // Order matters here. The wheel and navigation change the start row and active index first,
    // then the active element reads its own press, and the mask is measured last so this frame's
    // changes are laid out.
    UpdateScroll();
    this.FixedUpdateMove();
    this.ActiveElementUpdate();
    this.ActualizeHeightMask();
  }

  protected void ChooseNextElement()
  {
    this.ChooseElement(1);
    ++this.stepHolding;
    // The delay is DefaultMoveDelay raised to the held-step count, so a base below 1 shortens it
    // on each repeat; for example, 0.5 gives 0.5, 0.25 and 0.125. Once the delay is no longer than
    // one frame, no wait starts and the selection moves every frame.
    var waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, (float) this.stepHolding);
    if ((double) waitTime <= (double) Time.deltaTime)
      return;
    this.StartCoroutine(this.WaitForDelay(waitTime));
  }

  protected void ChoosePreviousElement()
  {
    this.ChooseElement(-1);
    ++this.stepHolding;
    var waitTime = Mathf.Pow(GUIManager.DefaultMoveDelay, (float) this.stepHolding);
    if ((double) waitTime <= (double) Time.deltaTime)
      return;
    this.StartCoroutine(this.WaitForDelay(waitTime));
  }

  public bool ChooseElement(int sign)
  {
    // Zero is rejected; any other value moves the index by sign, clamped to the list.
    if (sign == 0)
      return false;
    this.ClampValues(this.activeElementIndex, sign);
    this.ChooseElement();
    return true;
  }

  protected void ChooseElement()
  {
    if (this.activeElement != null)
      this.activeElement.SetSelected(false);
     this.activeElement = this.elements[this.activeElementIndex];
    this.activeElement.SetSelected(true);
    // Shifts the window one row to follow the active element. scroll_Diameter comes from the last
    // ActualizeHeightMask call, and a value of zero skips the downward shift.
    if (this.activeElementIndex < this.scroll_StartRowIndex)
      --this.scroll_StartRowIndex;
    else if (this.scroll_Diameter > 0 && this.activeElementIndex >= this.scroll_StartRowIndex + this.scroll_Diameter)
      ++this.scroll_StartRowIndex;
    this.OnChooseElement();
  }

  public void ChooseElementOnClick(GUISheetBaseScrollListElement element)
  {
    // IndexOf gives -1 for an element not in the list, and the clamp turns that into 0.
    this.activeElementIndex = this.elements.IndexOf(element);
    this.ClampValues(this.activeElementIndex, 0);
    this.ChooseElement();
  }

  public void ClampValues(int oldIndex, int delta)
  {
    var num = oldIndex + delta;
    // For example, index 4 with delta 1 in a 5-element list stays at 4.
    this.activeElementIndex = Mathf.Clamp(num, 0, this.elements.Count - 1);
  }

  public bool IsEmpty()
  {
    return this.elements.Count == 0;
  }

  protected IEnumerator WaitForDelay(float waitTime)
  {
    // While true, FixedUpdateMove ignores input until the wait ends.
    this.isInMove = true;
    yield return new WaitForSeconds(waitTime);
    this.isInMove = false;
  }

  public override bool GetSelected()
  {
    return this.isSelected;
  }

  public override int GetSelectedIndex()
  {
    return this.activeElementIndex;
  }

  /// <summary>
  /// This list has no neighbouring selectable area in any direction.
  /// </summary>
  public override IGUISheetSelectableArea OnSelectDown()
  {
    return null;
  }

  public override IGUISheetSelectableArea OnSelectUp()
  {
    return null;
  }

  public override IGUISheetSelectableArea OnSelectLeft()
  {
    return null;
  }

  public override IGUISheetSelectableArea OnSelectRight()
  {
    return null;
  }

  public override bool CanPointExit()
  {
    return false;
  }
}
