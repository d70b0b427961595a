using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The local player in the city, through the host's own scene: it hands its camera to the interact
// system, and an option changed in the city reaches its view.
public class PlayerTests : IDisposable
{
    readonly string assets = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
    readonly string worldsPath = SaveLoadManager.worldsPath, charactersPath = SaveLoadManager.charactersPath;

    public PlayerTests()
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

    [Fact]
    public void TheLocalPlayerHandsItsCameraAndTakesAnOptionChangedInTheCity()
    {
        Scene.Build();
        Program.Frames(1);
        Program.Do("click ButtonStartGame");
        Program.Do("click ButtonHost");
        Program.Do("wait 5");
        Program.Do("click Creategame");
        Program.Do("wait 30");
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
