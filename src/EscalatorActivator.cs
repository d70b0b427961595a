/*
 * Escalator trigger volume that attaches ride components to whatever enters it and removes them on
 * exit. A collider tagged Player gets a PlayerEscalator carrying this object's GlobalDirection. An
 * NPC collider named Root gets an NPCEscalator and a deeper box collider, and OnTriggerExit undoes
 * both.
 */
using UnityEngine;

public class EscalatorActivator : MonoBehaviour
{
    /// <summary>
    /// Copied into each PlayerEscalator on entry; there a value of 1 selects CharacterMove and any
    /// other value selects CharacterMoveClockwise.
    /// </summary>
    public int GlobalDirection = 1;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider other)
    {

        if (other.tag == "Player" && other.gameObject.GetComponent<PlayerEscalator>() == null)
        {
            PlayerEscalator playerEscalator = other.gameObject.AddComponent<PlayerEscalator>();
            playerEscalator.GlobalDirection = GlobalDirection;
        }
        if (other.name == "Root")
        {
            NPCBehaviourLegacy behaviour = other.gameObject.GetComponentInParent<NPCBehaviourLegacy>();
            // The mode test depends on the declaration order of NPCBehaviourLegacy.Modes: only
            // modes declared before Robbing qualify.
            if (behaviour != null && other.gameObject.GetComponentInParent<NPCEscalator>() == null && behaviour.mode < NPCBehaviourLegacy.Modes.Robbing)
            {
                other.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 5.2f);
                other.gameObject.AddComponent<NPCEscalator>();
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            Destroy(other.gameObject.GetComponent<PlayerEscalator>());
        }
        if (other.name == "Root")
        {
            NPCBehaviourLegacy behaviour = other.gameObject.GetComponentInParent<NPCBehaviourLegacy>();
            // Restores the box depth to 4 on every Root exit, whether or not entry widened it to
            // 5.2.
            other.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 4f);
            if (behaviour != null && !behaviour.enabled)
            {
                behaviour.enabled = true;
            }
            Destroy(other.gameObject.GetComponentInParent<NPCEscalator>());
        }
    }
}
