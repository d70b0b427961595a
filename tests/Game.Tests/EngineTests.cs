/*
 * Runs the engine one frame at a time through PlayerLoop.RunFrame and checks what game components
 * see from it. It covers trigger contact adding and removing a component, and a delay measured
 * against Time.time. It also checks that Instantiate copies fields while pointing the clone's
 * references at its own children. Every test destroys what it made with DestroyImmediate in
 * finally, so nothing outlives a failing assertion.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in as the game's own components rely on it: triggers, coroutines that wait,
// scene references filled before Awake, and Instantiate.
public class EngineTests
{
    /// <summary>
    /// Advances n whole frames; triggers, coroutines and deferred destroys only make progress
    /// inside these calls.
    /// </summary>
    static void Frames(int n) { for (int i = 0; i < n; i++) PlayerLoop.RunFrame(); }

    [Fact]
    public void EscalatorTriggerGivesThePlayerARideWhileInsideAndTakesItAwayOnLeaving()
    {
        var escalator = new GameObject("Escalator");
        var player = new GameObject("Player") { tag = "Player" };
        try
        {
            escalator.AddComponent<BoxCollider>().isTrigger = true;
            escalator.AddComponent<EscalatorActivator>().GlobalDirection = 2;
            player.AddComponent<BoxCollider>();
            // At x = 5 the player's box is clear of the escalator trigger, so a frame passes with
            // no ride added.
            player.transform.position = new Vector3(5f, 0f, 0f);
            Frames(1);
            Assert.Null(player.GetComponent<PlayerEscalator>());

            player.transform.position = new Vector3(0.2f, 0f, 0f);
            Frames(1);
            Assert.NotNull(player.GetComponent<PlayerEscalator>());
            // Two more frames spent inside must not add a second PlayerEscalator.
            Frames(2);
            Assert.Single(player.GetComponents<PlayerEscalator>());

            // Moving out again and running one frame removes the component.
            player.transform.position = new Vector3(5f, 0f, 0f);
            Frames(1);
            Assert.Null(player.GetComponent<PlayerEscalator>());
        }
        finally
        {
            Object.DestroyImmediate(escalator);
            Object.DestroyImmediate(player);
        }
    }

    [Fact]
    public void StatusIconHidesOnlyAfterItsCoroutineHasWaited()
    {
        HUDStatus status = new GameObject("status").AddComponent<HUDStatus>();
        try
        {
            Assert.NotNull(status.iconImg); // filled as the scene fills it, before Awake
            status.Show();
            status.Hide();
            // Hide is expected to take effect about 0.3 s after the call; until 0.05 s before
            // that, the icon must still be shown on every frame.
            float hiddenAt = Time.time + 0.3f;
            while (Time.time < hiddenAt - 0.05f)
            {
                Frames(1);
                Assert.True(status.isShowed);
                Assert.True(status.gameObject.activeSelf);
            }
            // A few frames past the deadline let the waiting coroutine finish.
            Frames(3);
            Assert.False(status.isShowed);
            Assert.False(status.gameObject.activeSelf);
        }
        finally
        {
            Object.DestroyImmediate(status.gameObject);
        }
    }

    [Fact]
    public void InstantiatedStatusIconPointsAtItsOwnPartsAndKeepsItsSettings()
    {
        var parent = new GameObject("grid");
        HUDStatus original = new GameObject("status").AddComponent<HUDStatus>();
        try
        {
            original.parType = BaseParameter.Type.Food;
            HUDStatus copy = Object.Instantiate(original, parent.transform);
            Assert.Equal("status(Clone)", copy.name);
            Assert.Same(parent.transform, copy.transform.parent);
            Assert.Equal(BaseParameter.Type.Food, copy.parType);
            Assert.NotSame(original.iconImg, copy.iconImg);
            Assert.Same(copy.transform, copy.iconImg.transform.parent);
            Assert.Same(original.transform, original.iconImg.transform.parent);

            // Destroy only takes effect at the end of the frame. The copy still tests true until
            // Frames(1) runs, then compares equal to null and is gone from the parent.
            Object.Destroy(copy.gameObject);
            Assert.True(copy);
            Frames(1);
            Assert.False(copy);
            Assert.True(copy == null);
            Assert.Empty(parent.GetComponentsInChildren<HUDStatus>());
        }
        finally
        {
            Object.DestroyImmediate(original.gameObject);
            Object.DestroyImmediate(parent);
        }
    }
}
