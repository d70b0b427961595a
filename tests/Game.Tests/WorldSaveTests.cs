using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using Steamworks;
using UnityEngine;
using Xunit;

// The world's save keeps the bins and fireplaces (the vending machine: PlacesTests); quitting to the menu and resuming
// the listed world restores them.
public class WorldSaveTests : SceneTest
{
    public WorldSaveTests()
    {
        EnterCity(60);
    }

    // A lit fireplace with the ticket in it and a bin opened with a slot uncovered: after quitting to the menu (which resets
    // them) and resuming, both are as they were.
    [Fact]
    public void ResumingRestoresABinAndAFireplace()
    {
        FirePlace fire = Props_Manager.GetAllFires()[0];
        Do("look Fireplace", "press Interact", "mouse 10 10", "click SlotInventory(Clone)", "press GUISheetSlotPressA", "wait 2", "press GUIDialogConfirm", "wait 2", "press GUISheetSlotPressX", "press Cancel", "wait 5");
        Assert.True(fire.InFire);
        Do("look Bin", "axis Vertical 1", "wait 60", "axis Vertical 0", "wait 10", "look Bin", "press Interact", "wait 2");
        Assert.True(GUIManager.isGUIRubBinActive);
        RubbishBin bin = NetSyncManagerLocker.myRubbin;
        Do("axis RubbinChooseHorizontal0 1", "wait 2", "axis RubbinChooseHorizontal0 0", "wait 2", "press Cancel", "wait 5");
        bool[] hidden = bin.hideMap.ToArray();
        var items = bin.ItemsPosition.Select(i => i?.id).ToArray();
        Do("key Escape", "click QuitToMenu", "wait 3", "click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30");
        Assert.True(fire.InFire);
        Assert.Equal(1, fire.countItems);
        Assert.True(bin.isGenerated);
        Assert.Equal(hidden, bin.hideMap);
        Assert.Equal(items, bin.ItemsPosition.Select(i => i?.id).ToArray());
    }

    // A world file left empty (a save cut off): the Host screen's list of worlds leaves it as it is.
    [Fact]
    public void ListingLeavesAnUnreadableWorldFileAlone()
    {
        Do("key Escape", "click QuitToMenu", "wait 3");
        string world = Directory.GetFiles(SaveLoadManager.worldsPath, "*.save", SearchOption.AllDirectories).Single();
        File.WriteAllText(world, "");
        Do("click ButtonStartGame", "click ButtonHost", "wait 5");
        Assert.Equal(0, new FileInfo(world).Length);
    }

    // The autosave (every 600 s) writes a backup `_b#0` of the character; a main save that no longer matches its .md5 is
    // passed over on resuming, and the character comes back from the backup (where the player stood), not fresh at the spawn.
    [Fact]
    public void ResumingADamagedCharacterSaveLoadsTheBackup()
    {
        Do("axis Vertical 1", "wait 60", "axis Vertical 0", "wait 10");
        Time.frameLength = 1f / 3f; // 600 s in 1800 frames
        try { Do("wait 1850"); } finally { Time.frameLength = 1f / 30f; }
        Vector3 at = SteamP2PManager.activeManager.LocalPlayer.transform.position;
        string chars = SaveLoadManager.charactersPath;
        Assert.True(System.Threading.SpinWait.SpinUntil(() => Directory.GetFiles(chars, "*_b#0.md5").Any(), 5000));
        Do("key Escape", "click QuitToMenu", "wait 3");
        File.AppendAllText(Directory.GetFiles(chars).Single(f => !Path.GetFileName(f).Contains('.') && !f.Contains("_b#")), "x");
        Do("click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30");
        Assert.InRange(Vector3.Distance(at, SteamP2PManager.activeManager.LocalPlayer.transform.position), 0f, 0.1f);
    }

    // The character save rewritten as a version with one skill fewer writes it (its .md5 matching): resuming passes over the
    // skill records and loads all after them, the inventory too, not a fresh character.
    [Fact]
    public void ResumingACharacterSavedWithOneSkillFewerLoadsTheRest()
    {
        int items = Character.Inventory.Sum(i => i.actualStockCount);
        Do("key Escape", "click QuitToMenu", "wait 3");
        string save = Directory.GetFiles(SaveLoadManager.charactersPath).Single(f => !Path.GetFileName(f).Contains('.') && !f.Contains("_b#"));
#pragma warning disable SYSLIB0011
        var bf = new BinaryFormatter();
        var objects = new List<object>();
        using (var stream = File.OpenRead(save)) while (stream.Position < stream.Length) objects.Add(bf.Deserialize(stream));
        int skills = (int)objects[3]; // after the version, the position and the rotation
        objects[3] = skills - 1;
        objects.RemoveRange(4 + 4 * (skills - 1), 4);
        using (var stream = File.Create(save)) foreach (object o in objects) bf.Serialize(stream, o);
#pragma warning restore SYSLIB0011
        File.WriteAllText(save + ".md5", Convert.ToBase64String(MD5.HashData(File.ReadAllBytes(save))) + "\n");
        Do("click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30");
        Assert.Equal(items, Character.Inventory.Sum(i => i.actualStockCount));
    }
}
