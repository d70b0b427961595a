/*
 * A slot in the poop-place list. Pressing A on it starts a poop with its item through Character.
 * It counts as interactive only when its hasUsedItem flag is set. A badge shows how many of the
 * item the character holds.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIPoopplace_Slot : Slot
{
    public Image imgCross;
    public Image img_Count;
    public TextMeshProUGUI tmp_Count;

    #region Actions

    public override void OnButtonDown()
    {
        if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Poop_startPoop", WantInteractWithSlotA))
        {
            WantInteractWithSlotA();
        }
    }

    public override void ActionAfterPressA()
    {
        Character.Instance.StartPoop(item);
    }

    public override void ActionAfterPressY()
    {
    }

    public override void ActionAfterPressX()
    {
    }

    public override bool IsInteractiveWithPressA()
    {
        // id is the index given in ActualizeSlots, so it reads the matching flag.
        return GUIPoopplaceManager.hasUsedItem[id];
    }
    #endregion

    public override void OnChangeItem()
    {
        // The badge is hidden for the null entry or when the count is 0 or less.
        if (item != null)
        {
            var countOfItem = Character.HasItem(item.id);
            if (countOfItem > 0)
            {
                tmp_Count.text = countOfItem.ToString();
                img_Count.gameObject.SetActive(true);
                return;
            }
        }
        img_Count.gameObject.SetActive(false);

    }
}
