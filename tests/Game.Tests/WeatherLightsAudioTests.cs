/*
 * Checks weather, sky, lighting, the subway and audio in the host's city, entered anew by each
 * test's constructor. At moves the game clock to a time of the current day, and a following wait
 * lets the systems that follow the clock react before their state is asserted. The audio tests
 * count missing-sound log messages and read the sound and music volumes set by the options
 * sliders.
 */
using System.Linq;
using Game.Audio;
using UnityEngine;
using Xunit;

// The weather, the sky, the city's lights, the subway and the sounds in the host's own scene. The clock is set
// (GameTime.setTime, as a jump of the game's own clock) where waiting for the hour would take tens of thousands of frames.
public class WeatherLightsAudioTests : SceneTest
{
    public WeatherLightsAudioTests()
    {
        EnterCity(60);
    }

    static void At(int hour, int minute)
    {
        // Minutes count from 6:00 of the current day. At(8, 0) adds (8 - 6) * 60 = 120 to the
        // day's start, and At(23, 59) adds 17 * 60 + 59 = 1079. An hour before 6 gives a negative
        // offset, which lands in the previous day.
        GameTime.setTime(GameTime.getDay() * GameTime.DAY_IN_MINUTES + (hour - 6) * 60 + minute);
    }

    [Fact]
    public void SecondDaysStormRainsOnTheCharacterAndWetsTheStreet_ThenStops()
    {
        Assert.Equal(12, GameSettings.Temperature); // 54 F on the first day
        float dry = Character.Instance.wet.GetValue();
        At(23, 59);
        Program.Do("wait 70"); // past 6:00: day 2, colder
        // Day two's temperature is checked before the clock moves on into its morning.
        Assert.Equal(6, GameSettings.Temperature);
        At(8, 0);
        Program.Do("wait 90");
        Assert.Equal("Storm", UniStormWeatherSystem_C.instance.weatherString);
        Assert.Equal(1f, LuxDynamicWeather.instance.Rainfall);
        // Full rainfall, together with nonzero wetness and puddles, shows the storm reached the
        // street.
        Assert.True(LuxDynamicWeather.instance.AccumulatedWetness > 0f && LuxDynamicWeather.instance.AccumulatedPuddles > 0f);
        Assert.True(Character.Instance.wet.GetValue() < dry); // the wetness parameter falls from dry (its bar rises)
        // By 10:30 the storm is over, and two frames are enough for the weather string and the
        // rainfall to change.
        At(10, 30);
        Program.Do("wait 2");
        Assert.Equal("PartlyCloudy", UniStormWeatherSystem_C.instance.weatherString);
        Assert.Equal(0f, LuxDynamicWeather.instance.Rainfall);
    }

    // Fahrenheit in the options changes the shown unit only: the first day's 53 F is 12 C to the character's warmth.
    [Fact]
    public void FahrenheitKeepsTheCharactersTemperature()
    {
        Do("key Escape", "click Options", "click ChangeTemperature(1)", "click ButtonBack", "wait 2", "click Continue", "wait 150");
        // The setting now reads in Fahrenheit, while the character's own Celsius value stays at
        // 12.
        Assert.Equal(53, GameSettings.Temperature);
        Assert.Equal(12, Character.Instance.temperatureInCelsius);
    }

    [Fact]
    public void SkyDarkensAtNight()
    {
        // The sun shafts' local z and the ambient light are checked at their starting values
        // before the clock moves.
        Assert.Equal(-1000f, Object.FindObjectOfType<SunShaftsTransform>().transform.localPosition.z);
        Assert.True(RenderSettings.ambientIntensity > 0.3f);
        At(23, 0);
        Program.Do("wait 2");
        Assert.True(RenderSettings.ambientIntensity < 0.1f);
        Assert.True(Object.FindObjectOfType<DayNightController>().sun.intensity < 0.1f);
    }

    [Fact]
    public void StreetLightsAreOffByDayFromTheStart_OnAtNight()
    {
        Light[] lamps = Object.FindObjectOfType<StreetLighting>().GetComponentsInChildren<Light>();
        // The scene's StreetLighting holds exactly four lights, all of them off at the starting
        // daytime hour.
        Assert.Equal(4, lamps.Length);
        Assert.All(lamps, l => Assert.False(l.enabled));
        At(18, 30);
        Program.Do("wait 2");
        // Each lamp's MeshRenderer must be switched on along with its light.
        Assert.All(lamps, l => Assert.True(l.enabled && l.GetComponent<MeshRenderer>().enabled));
    }

    [Fact]
    public void EachWindowManagerLightsItsWindowsAtDuskAndPutsThemOutAtBedtime()
    {
        // Passing true includes inactive children, so windows whose objects are hidden are
        // collected too.
        MeshRenderer[] block = Object.FindObjectOfType<WindowsLightManager>().GetComponentsInChildren<MeshRenderer>(true);
        MeshRenderer[] house = Object.FindObjectOfType<WindowsLightManager2>().GetComponentsInChildren<MeshRenderer>(true);
        Assert.All(block.Concat(house), g => Assert.False(g.enabled));
        At(17, 30);
        // The windows switch over many frames, so a long wait follows each jump of the clock.
        Program.Do("wait 900");
        Assert.All(block.Concat(house), g => Assert.True(g.enabled));
        At(21, 59);
        Program.Do("wait 750");
        Assert.All(block.Concat(house), g => Assert.False(g.enabled));
    }

    [Fact]
    public void WagonCarriesThePlayerStandingInItOutOfTheStation()
    {
        SubwayWagoon wagon = Object.FindObjectOfType<SubwayManager>().subway1;
        // The player runs sideways into the station, then walks forward into the standing wagon;
        // the frame counts decide where the player ends up.
        Do("axis Horizontal 1", "axis Run 1", "wait 145", "axis Horizontal 0", "axis Run 0", "wait 10",
            "axis Vertical 1", "wait 100", "axis Vertical 0", "wait 10");
        Assert.Equal(SubwayWagoon.TypeMove.InStation, wagon.myMove);
        Assert.All(wagon.GetComponentsInChildren<SubwayWagoonDoor>(), d => Assert.False(d.isClosed));
        float x = SteamNetworkPlayerX();
        // The player must stand within the wagon's x range before it leaves.
        Assert.InRange(x, 18.5f, 21.5f);
        Program.Do("wait 700");
        // After 700 frames the player must have moved more than 3 units toward smaller x with the
        // wagon, whose move has by then returned to UnInit.
        Assert.True(SteamNetworkPlayerX() < x - 3f);
        Assert.Equal(SubwayWagoon.TypeMove.UnInit, wagon.myMove);
    }

    /// <summary>
    /// Reads the x of the first PlayerController in the scene.
    /// </summary>
    static float SteamNetworkPlayerX()
    {
        return Object.FindObjectOfType<PlayerController>().transform.position.x;
    }

    [Fact]
    public void EverySoundPlayedFindsItsItem_FootstepsAndTheInventory()
    {
        int missing = 0;
        // Counts log lines naming a missing sound hash or a KeyNotFound while walking and toggling
        // the inventory. The handler is removed in finally, so a failure leaves no handler behind.
        Application.LogCallback count = (text, stack, type) => { if (text.Contains("no sound with hash") || text.Contains("KeyNotFound")) missing++; };
        Application.logMessageReceived += count;
        try
        {
            Do("axis Vertical 1", "wait 60", "axis Vertical 0", "press Inventory", "wait 2", "press Cancel", "wait 2");
        }
        finally
        {
            Application.logMessageReceived -= count;
        }
        Assert.Equal(0, missing);
        // A null surface at the origin must still map to a sound hash the manager holds.
        Assert.True(Audio.manager.HasSound(AudioSurface.GetSurfaceHash(null, Vector3.zero, Vector3.up)));
    }

    [Fact]
    public void OptionsVolumesReachTheSounds()
    {
        Do("key Escape", "click Options", "slide slider_SoundsVolume 30", "slide slider_MusicVolume 40");
        AudioItem click = Object.FindObjectsOfType<AudioItem>().First(i => i.name == "Clicked");
        // Slider values 30 and 40 must reach the sounds as 0.3 and 0.4, compared to four decimals.
        Assert.Equal(0.3f, click.Volume, 4);
        Assert.Equal(0.4f, AudioEffects.instance.GetVolume(AudioCategory.Music), 4);
    }
}
