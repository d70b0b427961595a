using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The start path through the host's own scene: main menu, host a new world, the city, back to the
// menu, and resuming the world just made.
public class StartPathTests : IDisposable
{
    readonly string assets = Path.Combine(Path.GetTempPath(), "startpath-" + Guid.NewGuid().ToString("N"));
    readonly string worldsPath = SaveLoadManager.worldsPath, charactersPath = SaveLoadManager.charactersPath;

    // A fresh Assets folder with the project's data, where the game writes its options and saves.
    public StartPathTests()
    {
        string resources = Path.Combine(Application.dataPath, "Resources");
        foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(assets, "Resources", Path.GetRelativePath(resources, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", assets);
        SaveLoadManager.worldsPath = assets + "/Save/Worlds/"; // set when the class is first used
        SaveLoadManager.charactersPath = assets + "/Save/Characters/";
    }

    public void Dispose()
    {
        if (SteamP2PManager.activeManager != null) SteamGameManager.Instance.Leave();
        DestroyScene();
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        SaveLoadManager.worldsPath = worldsPath;
        SaveLoadManager.charactersPath = charactersPath;
        Directory.Delete(assets, true);
    }

    static void DestroyScene()
    {
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).ToList())
            UnityEngine.Object.DestroyImmediate(root.gameObject);
    }

    [Fact]
    public void HostANewWorldEnterTheCityLeaveAndResumeIt()
    {
        Scene.Build();
        Program.Frames(1);
        Assert.True(GUIMenuManager.Instance.mainManager.gameObject.activeSelf);

        Program.Do("click ButtonStartGame");
        Program.Do("click ButtonHost");
        Program.Do("wait 5");
        Program.Do("click Creategame");
        Program.Do("wait 30");
        string world = Directory.GetFiles(Path.Combine(assets, "Save", "Worlds"), "*.save", SearchOption.AllDirectories).Single();
        Assert.True(SteamGameManager.Instance.InTheGame());
        Assert.False(GUIMenuManager.isActive);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>(), t => t.name == "cashText" && t.text == "20");
        Assert.True(GUIManager.Instance.hudParts.gameObject.activeSelf); // the character's city setup ran to its end
        Character.Instance.cash = 77; // saved on leaving; the menu's default character has 20
        int minutes = GameTime.gameMinutes;
        Program.Do("wait 60");
        Assert.True(GameTime.gameMinutes > minutes);

        Program.Do("key Escape");
        Program.Do("click QuitToMenu");
        Assert.False(SteamGameManager.Instance.InTheGame());
        Assert.True(GUIMenuManager.Instance.mainManager.gameObject.activeSelf);

        Program.Do("click ButtonStartGame");
        Program.Do("click ButtonHost");
        Program.Do("wait 5");
        LobbyWorld slot = GUIMenuManager.Instance.hostManager.worlds[0];
        Assert.Equal(world, slot.file.FullName);
        Program.Do("click Creategame");
        Program.Do("wait 30");
        Assert.True(SteamGameManager.Instance.InTheGame());
        Assert.True(GUIManager.Instance.hudParts.gameObject.activeSelf);
        Assert.Equal(77, Character.Instance.cash);
        Assert.Single(Directory.GetFiles(Path.Combine(assets, "Save", "Worlds"), "*.save", SearchOption.AllDirectories));
    }

    [Fact]
    public void OptionChangedInTheMenuIsWrittenAndReadAtTheNextStart()
    {
        Scene.Build();
        Program.Frames(1);
        Assert.Equal(MainManager.TemperatureType.Celsius, MainManager.config.temperatureType);
        Program.Do("click ButtonOptions");
        Program.Do("click ChangeTemperature(1)");
        Program.Do("click ButtonBack");
        Assert.Contains("\"temperatureType\": 0", File.ReadAllText(Path.Combine(assets, "Config", "options.txt")));

        DestroyScene();
        MainManager.config = null;
        Scene.Build();
        Program.Frames(1);
        Assert.Equal(MainManager.TemperatureType.Fahrenheit, MainManager.config.temperatureType);
        Assert.True(GUIMenuManager.Instance.mainManager.gameObject.activeSelf);
    }
}
