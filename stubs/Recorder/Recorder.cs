// Stand-in for the Recorder component the cheat console adds to the player: keeps the chosen recording preset; nothing is captured.
using UnityEngine;

public class Recorder : MonoBehaviour
{
    /// <summary>The preset last chosen with ChangeScene.</summary>
    public int scene { get; private set; }

    public void ChangeScene(int scene) { this.scene = scene; }
}
