using System.Linq;
using UnityEngine;
using Xunit;

// The statuses sheet's four pages and the notifications, in the city of the host's own scene.
public class StatusSheetTests : SceneTest
{
    public StatusSheetTests()
    {
        EnterCity(60);
    }

    static GUISheetBaseSecondaryManager Page()
    {
        return ((GUISheetPrimaryManagerWithSecManagers)GUIManager.GUISheet.actualManager).actualSecondaryManager;
    }

    // The names on the shown page's rows.
    static string[] Rows()
    {
        return Page().GetComponentsInChildren<TMPro.TMP_Text>().Where(t => t.name == "txtName" && t.text != "").Select(t => t.text).ToArray();
    }

    [Fact]
    public void TheFourPagesSwitchByClickAndByTheSecondaryAxisAndShowTheirRows()
    {
        Program.Do("press Inventory");
        Program.Do("click CategoryStatuses");
        Assert.IsType<GUISheetStatusesMain>(Page());
        Assert.Equal(new[] { "Health", "Freshness", "Food", "Morale", "Warm", "Wet" }.Select(p => StringsManager.Get("GUIParameters_" + p + "_title")), Rows());

        Program.Do("click secondary3"); // the scroller's next entry
        Program.Do("wait 1");
        Assert.IsType<GUISheetStatusesSecond>(Page());
        Assert.Equal(new[] { "Smell", "Illness", "Toxicity", "Alcohol", "Greatneed" }.Select(p => StringsManager.Get("GUIParameters_" + p + "_title")), Rows());

        Do("axis GUIChooseSecondaryCategory 1", "wait 1", "axis GUIChooseSecondaryCategory 0", "wait 1");
        Assert.IsType<GUISheetStatusesAdiction>(Page());
        Assert.True(Page().gameObject.activeInHierarchy);
        Assert.Empty(Rows()); // no addiction has started

        Program.Do("click secondary3");
        Program.Do("wait 1");
        Assert.IsType<GUISheetStatusesBuffs>(Page());
        Assert.Equal(System.Enum.GetNames(typeof(CharacterBuff.BuffType)).Where(b => b != "NOTHING").Select(b => StringsManager.Get("GUIBuffs_" + b + "_title")), Rows());

        Do("axis GUIChooseSecondaryCategory 1", "wait 1", "axis GUIChooseSecondaryCategory 0", "wait 1");
        Assert.IsType<GUISheetStatusesMain>(Page()); // round again to the first page
    }

    [Fact]
    public void NotificationsQueueAndHide()
    {
        // Cash as a bin, a sale or a vending machine pays it: two gains merge in one row, a loss takes the next.
        Character.Instance.numHolder.ChangeNum("cash", 5, true);
        Character.Instance.numHolder.ChangeNum("cash", 3, true);
        Character.Instance.numHolder.ChangeNum("cash", -2, true);
        Program.Do("wait 1");
        GUINotification[] shown = NotificationManager.Instance.myGUINotifications.Where(n => n.gameObject.activeInHierarchy).ToArray();
        Assert.Equal(new[] { "+ 8", "- 2" }, shown.Select(n => n.txtValue.text.Substring(0, 3)));
        // They go together, three seconds after the last one came.
        Program.Do("wait 95");
        Assert.DoesNotContain(NotificationManager.Instance.myGUINotifications, n => n.gameObject.activeInHierarchy);
        Assert.Equal(0, NotificationManager.Instance.countShowNotif);

        // The big one: the map key without a map; pressed again while shown, it is not queued twice.
        Program.Do("press Map");
        Program.Do("press Map");
        TMPro.TMP_Text big = BigNotificationManager.Instance.tmp_Text;
        Assert.Equal(StringsManager.Get("BigNotif_youMustHaveAMap"), big.text);
        Assert.Equal(1f, big.color.a);
        Assert.Empty(BigNotificationManager.qeueStrings);
        Program.Do("wait 150");
        Assert.Equal(0f, big.color.a);
    }
}
