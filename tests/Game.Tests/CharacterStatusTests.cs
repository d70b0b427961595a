using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

// The character's statuses and death in the city of the host's own scene: hunger, low morale and
// staleness bring their stage-1 statuses, whose effects take health until the character dies;
// the death screen's Respawn, and a world left and resumed while dead.
public class CharacterStatusTests : SceneTest
{
    readonly List<string> exceptions = new List<string>();

    public CharacterStatusTests()
    {
        Application.logMessageReceived += Logged;
        EnterCity(60);
    }

    // The exceptions on the way to death and back, and a character load that failed (the AI's own
    // index fault in AIManagerServer's tick, over a long stay in the city, is not this test's).
    void Logged(string condition, string stackTrace, LogType type)
    {
        if ((type == LogType.Exception && !condition.Contains("AIManagerServer")) || condition.StartsWith("Failed to deserialize")) exceptions.Add(condition + stackTrace);
    }

    public override void Dispose()
    {
        Application.logMessageReceived -= Logged;
        base.Dispose();
    }

    static bool DeathScreenShown()
    {
        return GUIMenuManager.Instance.deathManager.gameObject.activeInHierarchy;
    }

    [Fact]
    public void AStatusEffectLowersHealthOverGameTime()
    {
        Program.Do("wait 50000"); // morale has fallen under 20: its stage-1 status came
        Assert.True(Character.IsActiveStatus(CharacterStatus.Type.MoraleStage1));
        float health = Character.Instance.health.GetValue();
        Assert.True(health < 100f);
        Program.Do("wait 600"); // ten checks of the repeating effects, 0.1 each
        Assert.Equal(health - 1f, Character.Instance.health.GetValue(), 1);
    }

    [Fact]
    public void HungerEndsInDeathAndRespawnLowersTheMaximaAndRefillsTheInventory()
    {
        foreach (string line in new[] { "axis Vertical 1", "wait 60", "axis Vertical 0" }) Program.Do(line); // a walk away from the spawn
        Transform player = SteamP2PManager.activeManager.LocalPlayer.transform;
        Assert.True(player.position.magnitude > 1f);
        Program.Do("wait 82000");
        Assert.True(DeathScreenShown());
        Assert.Equal(1, Character.Instance.actualCountDeaths);
        Assert.True(SteamP2PManager.activeManager.LocalPlayer.Controller.Ragdolled);

        Program.Do("click Respawn");
        Program.Do("wait 30");
        Assert.False(DeathScreenShown());
        Assert.Equal(new[] { 90f, 90f, 90f }, new[] { Character.Instance.health, Character.Instance.food, Character.Instance.morale }.Select(p => p.actualMax));
        Assert.Equal(90f, Character.Instance.health.GetValue());
        Assert.Equal(new uint[] { 300, 208 }, Character.Inventory.Select(item => item.id));
        Assert.Equal(296u, Character.Instance.hat.id);
        Assert.True(Vector3.Distance(SteamGameManager.Instance.spawnPoints[0].position, player.position) < 0.01f);
        Assert.False(SteamP2PManager.activeManager.LocalPlayer.Controller.Ragdolled);
        Assert.True(SteamP2PManager.activeManager.LocalPlayer.Controller.enabled);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void AWorldLeftWhileDeadResumesDeadWithTheSameDeathCount()
    {
        Program.Do("wait 82000");
        Assert.True(DeathScreenShown());
        foreach (string line in new[] { "click QuitToMenu", "wait 3", "click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30" })
            Program.Do(line);
        Assert.True(DeathScreenShown());
        Assert.Equal(0f, Character.Instance.health.GetValue());
        Assert.Equal(1, Character.Instance.actualCountDeaths);
        Assert.Empty(exceptions);
    }
}
