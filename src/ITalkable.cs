/*
 * Contract for a character that can hold conversations, covering its object, animator, patience
 * points, known and conversation flags, target and archetype. It also covers the last visited
 * place and its active conversation.
 */
using UnityEngine;
public interface ITalkable
{
    NPCAttributes.CharType GetCharType();
    GameObject GetGameObject();
    Animator GetAnimator();
    /// <summary>
    /// Looks up the Transform for a humanoid bone.
    /// </summary>
    Transform this[HumanBodyBones bone]
    {
        get;
    }
    int GetPatiencePoints();
    void SetPatiencePoints(int value);
    bool IsInConversation();
    void SetInConversation(bool status);
    void SetTarget(Transform transform);
    PlaceOfInterest.PlaceType LastVisitedPlace();
    NPCAttributes.Archetype Archetype();
    bool IsKnown();
    void SetKnown(bool _v);
    ConversationActive GetActiveConversation();
    ConversationActive AddActiveConversation();
    void ResetActiveConversation();
}
