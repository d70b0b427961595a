using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The local player in the city, through the host's own scene: it hands its camera to the interact
// system, and an option changed in the city reaches its view.
public class PlayerTests : SceneTest
{
    [Fact]
    public void TheLocalPlayerHandsItsCameraAndTakesAnOptionChangedInTheCity()
    {
        EnterCity(30);
        Transform view = SteamP2PManager.activeManager.LocalPlayer.GetHeadTransform();
        Assert.Same(view, InteractoGlobalManager.Instance.myCameraTransform);
        Assert.Same(view, GUIManager.Instance.keyManager.RaycastManag.cameraTransform);

        Program.Do("key Escape");
        Program.Do("click Options");
        Program.Do("click ChangeTemperature(1)");
        Assert.Contains("\"temperatureType\": 0", File.ReadAllText(Path.Combine(assets, "Config", "options.txt")));
        Assert.Equal(MainManager.config.minimalAdaptRes / 100f, view.GetComponent<MadGoat_SSAA.MadGoatSSAA>().minMultiplier);
    }
}
