/*
 * Drives the host's own scene through Program.Do input lines and checks the character sheet and
 * the cash notification by reading engine state and the text of named TMP labels. Each test gets a
 * fresh instance whose constructor enters the city first.
 */
using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The character sheet and the small notifications, in the city of the host's own scene.
public class SheetAndNotificationTests : SceneTest
{
    public SheetAndNotificationTests()
    {
        EnterCity(60);
    }

    /// <summary>
    /// Returns the text of the first TMP label with this object name, or null when there is none.
    /// FindObjectsOfType returns only active objects, so a hidden label also reads as null.
    /// </summary>
    static string Shown(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => t.name == name).Select(t => t.text).FirstOrDefault();
    }

    [Fact]
    public void TheSheetOpensChangesCategoryAndClosesAndOpensAgain()
    {
        Program.Do("press Inventory");
        Assert.True(GUIManager.isGUISheetActive);
        Assert.Equal(StringsManager.Get("GUISheet_CategoryName_Inv"), Shown("nameCategoryTxt"));
        Program.Do("click CategoryDiary");
        Assert.Equal(GUISheetBasePrimaryManager.Category.Diary, GUIManager.GUISheet.actualManager.GetPrimaryCategory());
        Assert.Equal(StringsManager.Get("GUISheet_CategoryName_Diary"), Shown("nameCategoryTxt"));

        // The wait lets the sheet's closing finish before its active flag is checked. Reopening
        // then shows the Inventory category again, not the Diary that was selected before closing.
        Program.Do("press Cancel");
        Program.Do("wait 2");
        Assert.False(GUIManager.GUISheet.gameObject.activeSelf);
        Program.Do("press Inventory");
        Assert.True(GUIManager.GUISheet.gameObject.activeSelf);
        Assert.Equal(StringsManager.Get("GUISheet_CategoryName_Inv"), Shown("nameCategoryTxt"));
    }

    [Fact]
    public void CashGainedShowsANotification()
    {
        Character.Instance.numHolder.ChangeNum("cash", 5, true); // as a bin, a sale or a vending machine pays
        Program.Do("wait 1");
        // Single also asserts that exactly one notification is visible, so an extra or a missing
        // one fails here.
        GUINotification shown = NotificationManager.Instance.myGUINotifications.Single(n => n.gameObject.activeInHierarchy);
        Assert.Equal(StringsManager.Get("GUINotification_Cash"), shown.txtMain.text);
        Assert.Contains("5", shown.txtValue.text);
    }
}
