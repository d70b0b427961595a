/// <summary>
/// What an NPC of the LOA behaviours is doing. Each value is the NPCAttributes_v2.Modes value that
/// selects its handler, since the handler tables are indexed by the attributes' mode.
/// </summary>
public enum ActorState
{
    Use = (int)NPCAttributes_v2.Modes.Basic,
    Inside = (int)NPCAttributes_v2.Modes.Inside,
    TalkPlayer = (int)NPCAttributes_v2.Modes.Wait,
}
