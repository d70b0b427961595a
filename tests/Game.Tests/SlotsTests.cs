using System.Linq;
using Xunit;

// The inventory sheet's gear and quick slots, with the player's default inventory: the hat 296 worn,
// the item 300 and the pins 208 in the inventory (slot #0 is the first item of the inventory table).
public class SlotsTests : SceneTest
{
    // A click on the hat's gear slot takes the hat off; dragging it back onto the slot wears it again; the jacket
    // dragged off its slot onto the inventory is taken off.
    [Fact]
    public void GearSlotUnequipsAndEquips()
    {
        EnterCity(60);
        float warm = Character.GetParameter(BaseParameter.Type.WarmResistance).GetValue();
        Do("press Inventory", "wait 2", "click Hat", "wait 10");
        Assert.Null(Character.Instance.hat);
        Assert.Contains(Character.Inventory, i => i.id == 296);
        Assert.True(Character.GetParameter(BaseParameter.Type.WarmResistance).GetValue() < warm);
        Do("drag SlotInventory(Clone)#0 Hat", "wait 10");
        Assert.Equal(296u, Character.Instance.hat.id);
        Assert.Equal(warm, Character.GetParameter(BaseParameter.Type.WarmResistance).GetValue());
        Do("drag Jacket SlotInventory(Clone)#0", "wait 10");
        Assert.Null(Character.Instance.jacket);
        Assert.Contains(Character.Inventory, i => i.id == 297);
    }

    // Dragging an item onto a quick slot assigns it; Y on the item removes it.
    [Fact]
    public void DragOntoQuickSlotAndRemove()
    {
        EnterCity(60);
        Do("press Inventory", "wait 2", "drag SlotInventory(Clone)#0 quickSlot_Consumable0", "wait 10");
        Assert.Equal(300u, Character.Instance.quickSlot_Consumable[0].mySlot.item.id);
        Do("mouse SlotInventory(Clone)#0", "press GUISheetSlotPressY", "wait 10");
        Assert.DoesNotContain(Character.Inventory, i => i.id == 300);
        Assert.Null(Character.Instance.quickSlot_Consumable[0].mySlot);
    }

    // X on an item, then a quick slot, assigns it; dragged onto another quick slot it moves there; in the city
    // QuickSlot4 uses it.
    [Fact]
    public void ChooseQuickSlotThenUse()
    {
        EnterCity(60);
        Do("press Inventory", "wait 2", "mouse SlotInventory(Clone)#0", "wait 2", "press GUISheetSlotPressX", "wait 10", "click quickSlot_Consumable1", "wait 10");
        Assert.Equal(300u, Character.Instance.quickSlot_Consumable[1].mySlot.item.id);
        Do("drag quickSlot_Consumable1 quickSlot_Consumable3", "wait 10");
        Assert.Null(Character.Instance.quickSlot_Consumable[1].mySlot);
        Assert.Equal(300u, Character.Instance.quickSlot_Consumable[3].mySlot.item.id);
        Do("press Inventory", "wait 10", "press QuickSlot4", "wait 10");
        Assert.DoesNotContain(Character.Inventory, i => i.id == 300);
    }
}
