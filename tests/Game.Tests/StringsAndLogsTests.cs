/*
 * Checks the texts shown on screen in English and after switching to Czech in the options, the
 * host menu's last-saved date, the LeftAlt log overlay and the log4net output. The screen asserts
 * read the dump from Screen as lines of a label name, a colon and the label's text. The log4net
 * test moves Resources into a fresh game folder beside a copied log4net.xml, points
 * UNITY_DATA_PATH at it, and resets Dev's static flag so the file is read again, capturing stderr
 * meanwhile.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Strings and logs: the screens' texts in English and Czech, the culture's dates, the log overlay and log4net.
public class StringsAndLogsTests : SceneTest
{
    [Fact]
    public void TheHudAndTheSheetShowTextsNotKeys()
    {
        EnterCity(30);
        // Slot #0 is the first inventory slot clone, which the asserts below expect to hold the
        // scratch ticket.
        Do("press Inventory", "wait 2", "mouse SlotInventory(Clone)#0");
        string screen = Screen();
        Assert.Contains("txtCashTitle: Cash", screen);
        Assert.Contains("nameCategoryTxt: Inventory", screen);
        Assert.Contains("txtTitle: Scratch ticket", screen);
        // Fails if any shown text after a colon still holds a string-key prefix such as Item_
        // followed by a digit, which would mean a key was shown untranslated.
        Assert.DoesNotMatch(@": .*\b(GUI\w*_|Input_|Status_|Item_\d|Recipe_)", screen);
    }

    [Fact]
    public void TheOptionsSwitchTheScreensAndTheConversationsToCzech()
    {
        EnterCity(30);
        Do("press Inventory", "wait 2", "click Jacket", "wait 10", "press Cancel", "wait 3");
        // The slot index is looked up by item id 300 after the switch, so the hovered slot is the
        // one whose title must read in Czech wherever it sits in the inventory.
        Do("key Escape", "click Options", "wait 2", "click ChangeLanguage(1)", "click ButtonBack", "wait 2", "click Continue", "wait 2", "press Inventory", "wait 2",
            "mouse SlotInventory(Clone)#" + Character.Inventory.FindIndex(item => item.id == 300));
        string screen = Screen();
        Assert.Contains("txtCashTitle: Peníze", screen);
        Assert.Contains("nameCategoryTxt: Inventář", screen);
        Assert.Contains("txtTitle: Stírací los", screen);
        // Besides the screens, the titles of items already held and the conversations' translation
        // language must follow the switch.
        Assert.Equal("Obnošená bunda", Character.Inventory.Single(item => item.id == 297).title);
        Assert.Equal(StringsManager.Language.Czech, ConversationManager.goldenTranslations.language);
    }

    [Fact]
    public void TheLastSaveDateFollowsTheSystemCulture()
    {
        EnterCity(30);
        Do("key Escape", "click QuitToMenu", "wait 3", "click ButtonStartGame", "click ButtonHost", "wait 5");
        string saved = UnityEngine.Object.FindObjectOfType<GUIMenuHostManager>().tmpLastSaved_value.text;
        // The stand-in's system language is English: en-US.
        DateTime at = DateTime.ParseExact(saved, "M/d/yyyy h:mm:ss tt", CultureInfo.InvariantCulture);
        // The parsed time must lie within the last five minutes, so a date written in another
        // culture either fails to parse or lands outside the range.
        Assert.InRange((DateTime.Now - at).TotalMinutes, 0, 5);
    }

    [Fact]
    public void LeftAltShowsTheLogOverlay()
    {
        EnterCity(5);
        Program.Do("key LeftAlt");
        // Carriage returns are dropped so the match holds whichever newline the overlay writes.
        Assert.Contains("[OnGUI]\n  Welcome!", Screen().Replace("\r", ""));
        Program.Do("key LeftAlt");
        Assert.DoesNotContain("[OnGUI]", Screen());
    }

    [Fact]
    public void Log4netWritesDevAndTheEngineExceptionsAsItsFileSays()
    {
        // The project's log4net.xml beside this test's Assets folder.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        // game becomes the data root's parent: Assets/Resources and log4net.xml then sit side by
        // side, the layout the configuration is looked for in.
        string config = Path.Combine(Application.dataPath, "..", "log4net.xml"), game = Path.Combine(assets, "game");
        Directory.CreateDirectory(Path.Combine(game, "Assets"));
        Directory.Move(Path.Combine(assets, "Resources"), Path.Combine(game, "Assets", "Resources"));
        File.Copy(config, Path.Combine(game, "log4net.xml"));
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(game, "Assets"));
        // Dev reads the file on its first call in the process: an earlier test's found none.
        typeof(Dev).GetField("isInitialized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        // Stderr is swapped for a StringWriter and restored in finally, so a failure while
        // entering the city cannot leave the process writing into the capture.
        TextWriter stderr = System.Console.Error;
        var log = new StringWriter();
        System.Console.SetError(log);
        try
        {
            EnterCity(5);
            Dev.Info("no reaction left"); // as a conversation that runs out of reactions calls it
            Debug.LogException(new InvalidOperationException("engine failure"));
        }
        finally { System.Console.SetError(stderr); }
        // Both lines must appear in the captured stderr: the Dev call under the logger named
        // logger at INFO, and the engine exception under UnityException at ERROR.
        Assert.Contains("log4net INFO logger: Message: no reaction left", log.ToString());
        Assert.Contains("log4net ERROR UnityException: Message: System.InvalidOperationException: engine failure", log.ToString());
    }
}
