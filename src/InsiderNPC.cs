/*
 * Represents an NPC who exists only inside an interior and has no scene object. It lets that NPC
 * take part in conversations: it stores its archetype, place type, a code built from the owning
 * locker ID, and flags for being known or in conversation. Patience is read and written through
 * the active conversation, so AddActiveConversation must run before the patience methods.
 */
using System;
using UnityEngine;

[Serializable()]
public class InsiderNPC: ITalkable, IScrollData
{
	

	public NPCAttributes.Archetype archetype;
	public ConversationActive myActiveConversation;
	public string insiderCode;
	public uint lockerID;
	public PlaceOfInterest.PlaceType placeType;

	public bool isInConversation;

	public string title;

	public bool known;

    public InsiderNPC() { }

    public void InitInsider(Inside ins, int index, InsideDataSetter.InsideNPCDataSetter _insiderSetter)
    {
        lockerID = ins.lockerID;
        placeType = ins.myPlaceType;
        // Parses the setter's archetype by name, ignoring case; a name missing from
        // NPCAttributes.Archetype makes Enum.Parse throw.
        archetype = (NPCAttributes.Archetype)Enum.Parse(typeof(NPCAttributes.Archetype), _insiderSetter.archetype.ToString(),true);
        // Example: lockerID 42 and index 0 give "42_0".
        insiderCode = lockerID + "_" + index;
    }

    public NPCAttributes.Archetype Archetype()
    {
        return archetype;
    }

    public int GetPatiencePoints()
    {
        return myActiveConversation.patiencePoints;
    }

    public PlaceOfInterest.PlaceType LastVisitedPlace()
    {
        // Always the place type of the owning interior.
        return placeType;
    }

    public void SetPatiencePoints(int value)
    {
       myActiveConversation.patiencePoints = value;
    }

    public bool IsInConversation()
    {
        return isInConversation;
    }

    public void SetInConversation(bool status)
    {
        isInConversation = status;
    }

    public Animator GetAnimator()
    {
        // This NPC has no scene object, so the animator, bones, GameObject and target members all
        // return null or do nothing.
        return null;
    }

    public Transform this[HumanBodyBones bone]
    {
        get
        {
            return null;
        }
    }

    public GameObject GetGameObject()
    {
        return null;
    }

    public void SetTarget(Transform transform)
    {
        
    }

    public bool IsKnown()
    {
        return known;
    }

    public void SetKnown(bool _v)
    {
        known = _v;
    }

    public ConversationActive GetActiveConversation()
    {
        return myActiveConversation;
    }

    public ConversationActive AddActiveConversation()
    {
        // Replaces any existing conversation; the NPC data argument is null because no scene NPC
        // exists.
        myActiveConversation = new ConversationActive((ITalkable)this, (HoboNPCData)null);
        return myActiveConversation;
    }
    public void ResetActiveConversation()
    {
        myActiveConversation.ResetConversation();
    }

    public NPCAttributes.CharType GetCharType()
    {
        return NPCAttributes.CharType.Inside;
	}
}
