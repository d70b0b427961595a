/*
 * Abstract data holder for one node of a conversation: its ID (defaulting to "ID_END"), text,
 * owning tree, the next node's ID, condition and reward lists, and a few flags. Subclasses supply
 * the node kind, the condition check and the display string through the three abstract methods.
 */
using System.Collections.Generic;

using UnityEngine;

public abstract class BaseConversationNode
{
    public string nodeID = "ID_END";
    public string text = string.Empty;
    public ConversationTree conversationTree = null;
    public List<ConversationCondition> conditions = new List<ConversationCondition>();
    public List<ConversationReward> rewards = new List<ConversationReward>();

    public bool hasPriority = false;
    public int patiencePoints = 0;
    public int hFactor;

    public string nextNodeID;
    public bool isFinal = false;
    public bool isFollowing = false;
    public bool shakeIt = false;

    public enum NodeType
    {
        Option,
        Reaction,
        Game
    }

    public abstract NodeType GetNodeType();
    public abstract bool MeetsCondition();
    public abstract string GetString();
}
