using BehaviorDesigner.Runtime;
using Steamworks;
using UnityEngine;

/// <summary>
/// The BehaviorManager of the NPC trees. Besides ticking them it keeps the per-slot cached
/// variables and, every frame, the global variables the trees read: the time and the players'
/// positions.
/// </summary>
public class ExternalBehaviorManager : BehaviorManager
{
    /// <summary>
    /// The name under which AIManager.OnStart publishes the active manager.
    /// </summary>
    public const string AIManagerVarName = "AIManager";
    public const string TimeVarName = "time";
    public const string PlayerPositionsVarName = "playerPositions";
    /// <summary>
    /// Players in a lobby at most. Slot 0 is the local player; empty slots, and every slot outside a
    /// session, hold null.
    /// </summary>
    public const int MaxPlayers = 4;

    readonly CachedBehavior cachedBehavior = new CachedBehavior();
    SharedFloat time;
    SharedVector3Array playerPositions;

    public override void OnAwake()
    {
        base.OnAwake();
        GetGlobalVariable<SharedAIManager>(AIManagerVarName);
        time = GetGlobalVariable<SharedFloat>(TimeVarName);
        playerPositions = GetGlobalVariable<SharedVector3Array>(PlayerPositionsVarName);
        playerPositions.Value = new Vector3?[MaxPlayers];
    }

    /// <summary>
    /// The same slot index gives the same values on the host and on every client.
    /// </summary>
    public CachedBehavior.Behavior GetCachedBehavior(int index)
    {
        return cachedBehavior.Get(index);
    }

    /// <summary>
    /// The global variable of that name, created with this type when it is missing. One of another
    /// type, such as the plain SharedVariable that GlobalVariables.SetVarValueUnsafe creates, is
    /// replaced by one of this type with its value.
    /// </summary>
    public static T GetGlobalVariable<T>(string name) where T : SharedVariable, new()
    {
        SharedVariable existing = GlobalVariables.Instance.GetVariable(name);
        T variable = existing as T;
        if (variable == null)
        {
            variable = new T();
            if (existing != null)
            {
                variable.SetValue(existing.GetValue());
            }
            GlobalVariables.Instance.SetVariable(name, variable);
        }
        return variable;
    }

    /// <summary>
    /// Runs after the trees' tick, so a tick reads the values of the frame before.
    /// </summary>
    void LateUpdate()
    {
        time.Value = Time.time;

        Vector3?[] positions = playerPositions.Value;
        SteamP2PManager network = SteamP2PManager.activeManager;
        SteamNetworkPlayer localPlayer = network != null ? network.LocalPlayer : null;
        positions[0] = localPlayer != null ? localPlayer.transform.localPosition : (Vector3?)null;
        for (int i = 1; i < positions.Length; i++)
        {
            bool present = network != null && i - 1 < network.NonLocalPlayers.Count;
            positions[i] = present ? network.NonLocalPlayers[i - 1].transform.localPosition : (Vector3?)null;
        }
    }
}
