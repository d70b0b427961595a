/*
 * Holds train-bound NPCs on the platform. While one stays in this trigger, it boards if the
 * SubwayWagoon found above trainTransform is InStation, and otherwise it waits.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCWaitOnTrainTrigger : MonoBehaviour {

    public Transform trainTransform;
    public Transform AIManagerTransform;
    private SubwayWagoon subway;

    void Start()
    {
        subway = trainTransform.GetComponentInParent<SubwayWagoon>();
    }

    void OnTriggerStay(Collider other)
    {
        if (other.name == "Root")
        {
            NPCAttributesLegacy attributes = other.gameObject.GetComponentInParent<NPCAttributesLegacy>();
            if (attributes.placeOfInterest.placeType == PlaceOfInterestLegacy.PlaceType.Train)
            {
                NPCBehaviourLegacy behaviour = other.gameObject.GetComponentInParent<NPCBehaviourLegacy>();
                if (behaviour != null)
                {
                    if (subway.myMove == SubwayWagoon.TypeMove.InStation)
                    {
                        behaviour.SetMode(NPCBehaviourLegacy.Modes.GetInTrain);
                        // Parenting under the train makes the NPC move with it, while waiting NPCs
                        // are kept under AIManagerTransform.
                        behaviour.SetParent(trainTransform);
                    }
                    else if (behaviour.mode != NPCBehaviourLegacy.Modes.WaitOnTrain)
                    {
                        // The mode check sets WaitOnTrain and the parent only once. Boarding has
                        // no such check, so it is issued again on every step.
                        behaviour.SetMode(NPCBehaviourLegacy.Modes.WaitOnTrain);
                        behaviour.SetParent(AIManagerTransform);
                    }
                }
            }
        }
    }
}
