using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The character sheet and the small notifications, in the city of the host's own scene.
public class SheetAndNotificationTests : IDisposable
{
    readonly string assets = Path.Combine(Path.GetTempPath(), "sheet-" + Guid.NewGuid().ToString("N"));
    readonly string worldsPath = SaveLoadManager.worldsPath, charactersPath = SaveLoadManager.charactersPath;

    // A fresh Assets folder with the project's data, then the start path into the city of a new world.
    public SheetAndNotificationTests()
    {
        string resources = Path.Combine(Application.dataPath, "Resources");
        foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, "Resources", Path.GetRelativePath(resources, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", assets);
        SaveLoadManager.worldsPath = assets + "/Save/Worlds/";
        SaveLoadManager.charactersPath = assets + "/Save/Characters/";
        Scene.Build();
        Program.Frames(1);
        foreach (string line in new[] { "click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 60" }) Program.Do(line);
    }

    public void Dispose()
    {
        if (SteamP2PManager.activeManager != null) SteamGameManager.Instance.Leave();
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList())
            UnityEngine.Object.DestroyImmediate(root.gameObject);
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        SaveLoadManager.worldsPath = worldsPath;
        SaveLoadManager.charactersPath = charactersPath;
        Directory.Delete(assets, true);
    }

    static string Shown(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Where(t => t.name == name).Select(t => t.text).FirstOrDefault();
    }

    [Fact]
    public void TheSheetOpensChangesCategoryAndClosesAndOpensAgain()
    {
        Program.Do("press Inventory");
        Assert.True(GUIManager.isGUISheetActive);
        Assert.Equal("GUISheet_CategoryName_Inv", Shown("nameCategoryTxt"));
        Program.Do("click CategoryDiary");
        Assert.Equal(GUISheetBasePrimaryManager.Category.Diary, GUIManager.GUISheet.actualManager.GetPrimaryCategory());
        Assert.Equal("GUISheet_CategoryName_Diary", Shown("nameCategoryTxt"));

        Program.Do("press Cancel");
        Program.Do("wait 2");
        Assert.False(GUIManager.GUISheet.gameObject.activeSelf);
        Program.Do("press Inventory");
        Assert.True(GUIManager.GUISheet.gameObject.activeSelf);
        Assert.Equal("GUISheet_CategoryName_Inv", Shown("nameCategoryTxt"));
    }

    [Fact]
    public void CashGainedShowsANotification()
    {
        Character.Instance.numHolder.ChangeNum("cash", 5, true); // as a bin, a sale or a vending machine pays
        Program.Do("wait 1");
        GUINotification shown = NotificationManager.Instance.myGUINotifications.Single(n => n.gameObject.activeInHierarchy);
        Assert.Equal("GUINotification_Cash", shown.txtMain.text);
        Assert.Contains("5", shown.txtValue.text);
    }
}
