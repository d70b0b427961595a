using Xunit;

// The scratch card in the city of the host's own scene.
public class ScratchCardTests : SceneTest
{
    public ScratchCardTests()
    {
        EnterCity(60);
    }

    // The ticket used from a quick slot opens the card. Cancel is ignored until strokes over the card scratch both layers past 0.9; then it gives what the
    // ticket drew (its prize, else the used ticket) and closes, and the keys work again.
    [Fact]
    public void ScratchingTheCardPaysOutOnCancel()
    {
        Do("press Inventory", "wait 2", "mouse SlotInventory(Clone)#0", "wait 2", "press GUISheetSlotPressX", "wait 10", "click quickSlot_Consumable1", "wait 10",
            "press Inventory", "wait 10", "press QuickSlot4", "wait 10", "press Cancel");
        GUIDraretroRentierManager card = GUIManager.GUIDraretroRentier;
        Assert.True(card.gameObject.activeSelf);
        Do("mouse -48 -48", "hold 0");
        for (int y = -48; y <= 48; y += 16)
            foreach (int x in y % 32 == 0 ? new[] { -48, 48 } : new[] { 48, -48 }) Program.Do("mouse " + x + " " + y);
        Program.Do("release 0");
        Assert.Equal(GUIDraretroRentierManager.StatusTicket.EndScratch, card.actualStatusTicket);
        uint paid = card.winnerTicket == null ? GUIDraretroRentierManager.USED_TICKET_ID : card.winnerTicket.id;
        Program.Do("press Cancel");
        Assert.Equal(1, Character.HasItem(paid));
        Assert.False(card.gameObject.activeSelf);
        Program.Do("press Inventory");
        Assert.True(GUIManager.GUISheet.isActive);
    }
}
