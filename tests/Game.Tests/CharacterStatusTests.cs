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

    readonly float frame = Time.frameLength;

    // In the city, with frames of a third of a second (the engine's largest frame time), so that the
    // hours of hunger pass in fewer frames.
    public CharacterStatusTests()
    {
        Application.logMessageReceived += Logged;
        EnterCity(60);
        Time.frameLength = 1f / 3f;
    }

    // The exceptions on the way to death and back, and a character load that failed.
    void Logged(string condition, string stackTrace, LogType type)
    {
        if (type == LogType.Exception || condition.StartsWith("Failed to deserialize")) exceptions.Add(condition + stackTrace);
    }

    public override void Dispose()
    {
        Time.frameLength = frame;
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
        for (int i = 0; i < 45 && !Character.IsActiveStatus(CharacterStatus.Type.MoraleStage1); i++) Program.Do("wait 200"); // morale falls under 20 (in about 5600 frames): its stage-1 status comes
        Assert.True(Character.IsActiveStatus(CharacterStatus.Type.MoraleStage1));
        float health = Character.Instance.health.GetValue();
        Assert.True(health < 100f);
        Program.Do("wait 70"); // ten checks of the repeating effects (every 2 s, 7 frames), at least morale's 0.1 each
        Assert.True(Character.Instance.health.GetValue() < health - 0.99f);
    }

    [Fact]
    public void HungerEndsInDeathAWorldResumedDeadKeepsItAndRespawnLowersTheMaximaAndRefillsTheInventory()
    {
        Do("axis Vertical 1", "wait 6", "axis Vertical 0"); // a walk away from the spawn
        Assert.True(SteamP2PManager.activeManager.LocalPlayer.transform.position.magnitude > 1f);
        Program.Do("wait 9600");
        Assert.True(DeathScreenShown());
        Assert.Equal(1, Character.Instance.actualCountDeaths);
        Assert.True(SteamP2PManager.activeManager.LocalPlayer.Controller.Ragdolled);

        Do("click QuitToMenu", "wait 3", "click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30");
        Assert.True(DeathScreenShown());
        Assert.Equal(0f, Character.Instance.health.GetValue());
        Assert.Equal(1, Character.Instance.actualCountDeaths);

        Program.Do("click Respawn");
        Program.Do("wait 30");
        Transform player = SteamP2PManager.activeManager.LocalPlayer.transform;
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
}
