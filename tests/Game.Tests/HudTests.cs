/*
 * Plays the city scene through scripted commands, with the constructor entering the city before
 * each test. Program.Do and Do send presses, keys, clicks, mouse moves, slider drags and waits.
 * The assertions then read GUIManager, the cursor, the player's components and the written options
 * file.
 */
using System.IO;
using System.Linq;
using Steamworks;
using TeamUtility.IO;
using UnityEngine;
using Xunit;

// The HUD in the city of the host's own scene: the help bar, F10, the cursor with a window, the options in play (its bars: MovementTests).
public class HudTests : SceneTest
{
    public HudTests()
    {
        EnterCity(60);
    }

    [Fact]
    public void ClickingTheHelpBarsCancelEntryClosesTheSheet()
    {
        Program.Do("press Inventory");
        Program.Do("wait 1");
        // The cancel entry is found by its text, a space followed by the localized
        // Input_Cancel_close string, and is then clicked by its name.
        HUDHelpElement cancel = Object.FindObjectsOfType<HUDHelpElement>().First(h => h.txtAfterAction.text == " " + StringsManager.Get("Input_Cancel_close"));
        Program.Do("click " + cancel.name);
        Program.Do("wait 2");
        Assert.False(GUIManager.isGUISheetActive);
    }

    [Fact]
    public void F10ClosesEveryWindow()
    {
        Program.Do("press Inventory");
        Program.Do("key F10");
        Program.Do("wait 2");
        Assert.False(GUIManager.isGUISheetActive);
    }

    [Fact]
    public void TheCursorShowsWithAWindowAndHidesAfter()
    {
        // After a mouse move with no window open, the cursor stays hidden.
        Program.Do("mouse 1 0");
        Assert.False(Cursor.visible);
        Program.Do("press Inventory");
        Program.Do("wait 1");
        Assert.True(Cursor.visible);
        Program.Do("press Cancel");
        Program.Do("wait 2");
        Assert.False(Cursor.visible);
    }

    [Fact]
    public void AnOptionChangedInTheCityIsWrittenAndApplied()
    {
        var ssaa = SteamP2PManager.activeManager.LocalPlayer.GetComponentInChildren<MadGoat_SSAA.MadGoatSSAA>();
        Assert.Equal(0.8f, ssaa.minMultiplier); // the saved option reached the player at its spawn
        // Sliding slider_MAR to 60 writes 60 to options.txt and sets the multiplier to 0.6 while
        // still in the city. Sliding the sensitivity to 100 is expected to give the Mouse X axis
        // 0.15.
        Do("key Escape", "click Options", "slide slider_MAR 60", "slide slider_MouseSensitivity 100");
        string options = File.ReadAllText(Path.Combine(assets, "Config", "options.txt"));
        Assert.Contains("\"minimalAdaptRes\": 60", options);
        Assert.Contains("\"mouseSensitivity\": 100", options);
        Assert.Equal(0.6f, ssaa.minMultiplier);
        Assert.Equal(0.15f, InputManager.GetAxisConfiguration("KeyboardAndMouse", "Mouse X").sensitivity, 4);
    }
}
