using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The start path through the host's own scene: main menu, host a new world, the city, back to the
// menu, and resuming the world just made.
public class StartPathTests : SceneTest
{
    [Fact]
    public void HostANewWorldEnterTheCityLeaveAndResumeIt()
    {
        Scene.Build();
        Program.Frames(1);
        Assert.True(GUIMenuManager.Instance.mainManager.gameObject.activeSelf);
        string menu = Screen();
        Assert.Contains("ButtonStartGame: Start game", menu); // the labels in the menu's palette
        Assert.DoesNotContain("cashText", menu); // no HUD under the menu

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
        Program.Do("key Escape"); // the pause menu's own Escape resumes
        Assert.False(GUIMenuManager.isActive);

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
        Assert.False(Cursor.visible); // no window open in the city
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
