/*
 * Walks the sheet's categories by clicking their buttons, opens the diary's tutorial with Help,
 * and hovers an inventory slot to check the sheet's item detail panel. Shown returns the primary
 * category of the manager that is currently active, and fails first if that manager is hidden. The
 * help test also checks that finding the tutorial is written to the options file under the test's
 * assets folder.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The sheet's categories and its own item detail panel, in the city of the host's own scene.
public class SheetPagesTests : SceneTest
{
    public SheetPagesTests()
    {
        EnterCity(60);
    }

    /// <summary>
    /// Asserting activeInHierarchy first keeps a category left on a hidden manager from passing as
    /// shown.
    /// </summary>
    static GUISheetBasePrimaryManager.Category Shown()
    {
        GUISheet sheet = GUIManager.GUISheet;
        Assert.True(sheet.actualManager.gameObject.activeInHierarchy);
        return sheet.actualManager.GetPrimaryCategory();
    }

    [Fact]
    public void EachCategoryShowsItsPageAndHelpOpensTheDiary()
    {
        Program.Do("press Inventory");
        Assert.Equal(GUISheetBasePrimaryManager.Category.Inv, Shown());
        // Each name is both the suffix of its Category button and the enum's ToString, so one
        // string drives the click and the check. Inv comes after Diary so the loop returns to the
        // opening page once on the way.
        foreach (string category in new[] { "Statuses", "Char", "Diary", "Inv", "Crafting" })
        {
            Program.Do("click Category" + category);
            Assert.Equal(category, Shown().ToString());
        }
        Program.Do("press Cancel");
        Program.Do("wait 1");
        Assert.False(GUIManager.isGUISheetActive);

        // Help opens the sheet straight on the diary with its tutorial page, and marks the
        // tutorial as found both in the config and in options.txt.
        Program.Do("press Help");
        Assert.Equal(GUISheetBasePrimaryManager.Category.Diary, Shown());
        Assert.IsType<GUISheetDiaryTutor>(GUIManager.GUISheet.diaryManager.actualSecondaryManager);
        Assert.True(MainManager.config.tutorialWasFound);
        Assert.Contains("\"tutorialWasFound\": true", File.ReadAllText(Path.Combine(assets, "Config", "options.txt")));
        // With the sheet already open, Inventory acts as a toggle and closes it.
        Program.Do("press Inventory");
        Program.Do("wait 1");
        Assert.False(GUIManager.isGUISheetActive);
    }

    [Fact]
    public void TheItemUnderThePointerShowsInTheSheetsDetail()
    {
        Program.Do("press Inventory");
        Program.Do("mouse Jacket"); // first over the gear panel, then onto the inventory's slot
        Program.Do("mouse SlotInventory(Clone)");
        GUISheetItemDetailContent content = GUIManager.Instance.itemDetailContent;
        Assert.Same(GUIManager.GUISheet.itemDetail, GUISheetItemDetail.Instance);
        Assert.True(content.transform.IsChildOf(GUIManager.GUISheet.itemDetail.transform));
        Assert.True(content.txtTitle.gameObject.activeInHierarchy);
        Assert.Equal(StringsManager.GetItemText("Item_300_title"), content.txtTitle.text);
        Assert.Equal(StringsManager.GetItemText("Item_300_description"), content.txtDescription.text);
        // Weight and price are compared as the exact formatted strings the panel writes, not as
        // numbers.
        Assert.Equal("0.0", content.txtWeight.text);
        Assert.Equal("2", content.txtPrice.text);
    }
}
