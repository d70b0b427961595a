/*
 * A display-only HUD slot: every press action is empty, and it never reports itself interactive.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDQuickSlot : Slot
{
    public Sprite watterSprite;

    #region Actions

    public override void ActionAfterPressA()
    {
    }

    public override void ActionAfterPressX()
    {
    }

    public override void ActionAfterPressY()
    {
    }

    public override bool IsInteractiveWithPressA()
    {
        return false;
    }

    public override void OnButtonDown()
    {
    }
    #endregion

    public override void OnChangeItem()
    {
        // An empty slot shows watterSprite; when an item is present, the sprite is not touched
        // here.
        if (item == null)
        {
            ItemImg.sprite = watterSprite;
        }
    }

}
