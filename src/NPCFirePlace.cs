/*
 * Stops homeless NPCs at this spot. On each physics step that a collider named Root stays inside,
 * a homeless NPC not already in WaitBefore is switched to that mode with this transform. The mode
 * check keeps it from being re-issued every step.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCFirePlace : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}

    void OnTriggerStay(Collider other)
    {
        if (other.name == "Root")
        {
            NPCAttributesLegacy attributes = other.gameObject.GetComponentInParent<NPCAttributesLegacy>();
            NPCBehaviourLegacy behaviour = other.gameObject.GetComponentInParent<NPCBehaviourLegacy> ();
            if (behaviour != null)
            {
                if (behaviour.mode != NPCBehaviourLegacy.Modes.WaitBefore && attributes.archetype == NPCAttributesLegacy.Archetype.homeless)
                    behaviour.SetMode(NPCBehaviourLegacy.Modes.WaitBefore, this.transform);
            }
        }
    }
}
