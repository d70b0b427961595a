/*
 * Hands an NPC's movement to its NavMeshAgent while it rides an escalator. Entering a trigger
 * tagged EscalatorDown or EscalatorUp sets the agent's speed and destination and disables
 * NPCBehaviourLegacy; leaving one re-enables and resets the behaviour.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCEscalator : MonoBehaviour {
    public float speed = 2.8f;
    private bool collide;

    private NPCAttributesLegacy attributes;
    private NPCBehaviourLegacy behaviour;
    private float delayTime;

    // Use this for initialization
    void Start () {
        this.attributes = GetComponentInParent<NPCAttributesLegacy>();
        this.behaviour = GetComponentInParent<NPCBehaviourLegacy>();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    private void SetEscalatorMovement()
    {
        this.attributes.agent.speed = speed;
        this.attributes.agent.destination = this.attributes.Destination;
        this.behaviour.enabled = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "EscalatorDown")
        {
            SetEscalatorMovement();
        }
        else if (other.tag == "EscalatorUp")
        {
            SetEscalatorMovement();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "EscalatorDown" || other.tag == "EscalatorUp")
        {
            // Only a disabled behaviour is restarted, so leaving a trigger never resets a
            // behaviour that is still running.
            if (behaviour != null && behaviour.enabled == false)
            {
                behaviour.enabled = true;
                behaviour.Reset();
            }
        }
    }
}
