using System.Linq;
using Xunit;

public class SlotsTests : SceneTest
{
    // I3: a click on the hat's gear slot takes the hat off into the inventory.
    [Fact]
    public void ClickOnGearSlotUnequips()
    {
        EnterCity(60);
        Program.Do("press Inventory");
        Program.Do("wait 2");
        Program.Do("click Hat");
        Program.Do("wait 10");
        Assert.Null(Character.Instance.hat);
        Assert.Contains(Character.Inventory, i => i.id == 296);
    }
}
