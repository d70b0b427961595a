/*
 * Category strip for the decorate screen, cycled with a trigger axis while its item table is
 * shown. MoveCategory wraps at both ends, marks the new slot as chosen and tells GUIDecorate to
 * apply the category.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIDecorateCategoryMenu : MonoBehaviour
{
  public List<GUIDecorateCategoryMenuSlot> slots;
  [Header("CantTouchThis")]
  public int actualCatIndex;
  public GUIDecorateCategoryMenuSlot actualSlot;
  public bool isMoved;

  public void SetActive(bool _isActive)
  {
    gameObject.SetActive(_isActive);
  }

  public void LoadMenu()
  {
    // slots must not be empty; the first slot becomes current without being marked as chosen.
    for (int i = 0; i < slots.Count; ++i)
      slots[i].Init();
    actualCatIndex = 0;
    actualSlot = slots[0];
  }

  private void SetDefaultAnchoredPosition()
  {
    var component = GetComponent<RectTransform>();
    component.anchoredPosition = new Vector2(-130f, component.anchoredPosition.y);
  }

  public void MoveCategory(int sign)
  {
    if (sign == 0)
      return;
    int num;
    // Wraps around at the ends: with 4 slots, +1 from index 3 goes to 0, and -1 from index 0 goes
    // to 3.
    if (sign > 0 && actualCatIndex == slots.Count - 1)
      num = 0;
    else if (sign < 0 && actualCatIndex == 0)
      num = slots.Count - 1;
    else
      num = actualCatIndex + sign;
    if (actualSlot != null)
    {
      actualSlot.SetChoosed(false);
    }
    actualCatIndex = num;
    actualSlot = slots[actualCatIndex];
    actualSlot.SetChoosed(true);
    GUIManager.GUIDecorate.SetCategory();
  }

  void Update()
  {
    if (!GUIManager.GUIDecorate.itemTable.isShowed)
      return;
    var value = TeamUtility.IO.InputManager.GetAxis("GUIChooseSecondaryCategory");

    // isMoved allows one move per push, because it is cleared only after the axis falls back below
    // the sensitivity.
    if (this.isMoved)
    {
      if (Mathf.Abs(value) >= GUIManager.GUISheet.secondaryMenuNormal.triggerMovingSensitivity)
        return;
      this.isMoved = false;
    }
    else
    {
      if ((double) value > GUIManager.GUISheet.secondaryMenuNormal.triggerMovingSensitivity)
      {
        this.WantNextCategory();
        this.isMoved = true;
      }
      if ((double) value < -(double) GUIManager.GUISheet.secondaryMenuNormal.triggerMovingSensitivity)
      {
        this.WantPreviousCategory();
        this.isMoved = true;
      }
    }
  }

  public void WantNextCategory()
  {
    MoveCategory(1);
  }

  public void WantPreviousCategory()
  {
    MoveCategory(-1);
  }
}
