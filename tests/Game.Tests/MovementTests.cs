using UnityEngine;
using Xunit;

// The player's movement on the city's ground and the day's configuration ramp, through the host's scene and input lines.
public class MovementTests : SceneTest
{
    static PlayerController Player { get { return Object.FindObjectOfType<PlayerController>(); } }

    static float Distance(params string[] lines)
    {
        Vector3 start = Player.transform.position;
        foreach (string line in lines) Program.Do(line);
        return (Player.transform.position - start).magnitude;
    }

    [Fact]
    public void WalkingMovesThePlayerAndRunningFasterDrainingStamina()
    {
        EnterCity(60);
        float walked = Distance("axis Vertical 1", "wait 30", "axis Vertical 0", "wait 10");
        float ran = Distance("axis Vertical 1", "axis Run 1", "wait 30");
        float stamina = Character.Instance.stamina.GetValue();
        Assert.Equal(stamina / 100f, HUDMainManager.Instance.imgStamina.fillAmount, 2); // the HUD's bar follows it
        Program.Do("axis Run 0");
        Program.Do("axis Vertical 0");

        Assert.InRange(walked, 1f, 2f); // a second at about 1.5 m/s
        Assert.InRange(ran, 3f, 4.5f); // a second at about 4 m/s
        Assert.True(stamina < 99f, "stamina " + stamina);
        Assert.Equal(0f, Player.transform.position.y, 2);
    }

    [Fact]
    public void AJumpLandsBackOnTheGround()
    {
        EnterCity(60);
        Program.Do("press Jump");
        Program.Do("wait 5");
        float top = Player.transform.position.y;
        Program.Do("wait 30");

        Assert.True(top > 0.5f, "top " + top);
        Assert.Equal(0f, Player.transform.position.y, 2);
        Assert.True(Player.OnGround);
        Assert.Equal(100f, Character.Instance.health.GetValue());
    }

    // A game day is 1080 game minutes of 2 s each; the frame clock runs at a third of a second (the
    // engine's largest frame time), so that the first day ends in 6000 frames.
    [Fact]
    public void ALaterDayTakesAHarderConfiguration()
    {
        EnterCity(60);
        float day0 = GameConfiguration.config.character.foodChange_Percent;
        float frame = Time.frameLength;
        Time.frameLength = 1f / 3f;
        try { Program.Do("wait 6000"); }
        finally { Time.frameLength = frame; }

        Assert.Equal(1, GameTime.getDay());
        Assert.Equal(-0.07f, day0, 3);
        Assert.InRange(GameConfiguration.config.character.foodChange_Percent, -0.14f, -0.071f); // a twentieth of the way to day 20's
    }
}
