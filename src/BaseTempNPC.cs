/*
 * Temporary NPC that answers the ITalkable interface with fixed or stored values and shows a
 * floating label. Init takes the archetype from the GameObject name and seeds the patience points.
 * Subclasses call BaseUpdate every frame to turn the label toward the first-person camera and
 * recolour it by conversation status. Patience (actualBT), the known flag and the active
 * conversation are the only state the talk interface reads and writes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class BaseTempNPC : MonoBehaviour, ITalkable
{
    public enum ConversationStatus
    {
        NotFound,
        Final,
        InProgress
    }
    public enum TypeNPC
    {
        Hobo,
        Inside,
        Street
    }

    [Header("Set")]
    public ConversationStatus actualStatusConversation;
    public NPCAttributes.Archetype archetyp;
    public bool isKnown = false;
    public Text infoTxt;
    [Header("Cant TOUCH")]
    public int actualBT;
	string strColor;

    #region ITALKABLE

    ConversationActive myActiveConversation;


    public Transform this[HumanBodyBones bone] => null;

    public abstract TypeNPC GetTypeNPC();

    public void Init()
	{
		// The archetype is the first space-separated word of the object name, parsed
		// case-insensitively. Enum.Parse throws if that word is not an Archetype member, so these
		// objects must be named after their archetype.
		string[] s = this.name.Split(new char[]{ ' ' });
		archetyp = (NPCAttributes.Archetype)Enum.Parse(typeof(NPCAttributes.Archetype), s[0], true);
		actualStatusConversation = BaseTempNPC.ConversationStatus.InProgress;
		actualBT = Character.GetDefaultPatiencePoints(this.archetyp);

	}
    #endregion
    public void BaseUpdate()
    {
        // Returns before touching the label until the first-person script exists, so the label
        // keeps its old text until then.
        if (GUIManager.fpsScript == null) return;
        infoTxt.transform.parent.rotation = GUIManager.fpsScript.transform.rotation;
        if (actualStatusConversation == ConversationStatus.NotFound)
        {
            strColor = "red";
        }
        else if (actualStatusConversation == ConversationStatus.Final)
        {
            strColor = "yellow";
        }
        else
        {
            strColor = "green";
        }
        // The label shows the archetype in the status colour using a rich-text colour tag, with
        // the current patience on a second line.
        infoTxt.text = "<color=" + strColor + ">" + Archetype().ToString() + "</color>\nBT:" + actualBT;
    }
    #region ITALKABLE
    public bool IsInConversation()
    {
        return false;
    }

    public void SetInConversation(bool status)
    {
        return;
    }

    public void SetTarget(Transform transform)
    {
        return;
    }


    public PlaceOfInterest.PlaceType LastVisitedPlace()
    {
        return PlaceOfInterest.PlaceType.Null;
    }

    public int GetPatiencePoints()
    {
        return actualBT;
    }

    public void SetPatiencePoints(int value)
    {
        actualBT = value;
        return;
    }

    public NPCAttributes.Archetype Archetype()
    {
        return archetyp;
    }

    public Animator GetAnimator()
    {
        return null;
    }

    public GameObject GetGameObject()
    {
        return this.gameObject;
    }

    public bool IsKnown()
    {
        return isKnown;
    }

    public void SetKnown(bool _v)
    {
        isKnown = _v;
    }
    public ConversationActive GetActiveConversation()
    {
        return myActiveConversation;
    }
    /// <summary>
    /// Replaces any previous conversation instead of reusing it.
    /// </summary>
    public ConversationActive AddActiveConversation()
    {
        myActiveConversation = new ConversationActive(this);
        return myActiveConversation;
    }
    public void ResetActiveConversation()
    {
        myActiveConversation = null;
    }

    public NPCAttributes.CharType GetCharType()
    {
        return NPCAttributes.CharType.Inside;
    }

    #endregion
}
