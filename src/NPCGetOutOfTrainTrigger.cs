/*
 * Lets passengers leave the train. Each train-bound NPC leaving this trigger lowers
 * NumberOfWainting. An NPC staying in the trigger while the wagon is InStation and that count is
 * zero is set to GetOutOfTrain and re-parented under AIManagerTransform.
 */
using UnityEngine;
using UnityEngine.AI;

public class NPCGetOutOfTrainTrigger : MonoBehaviour {

    public SubwayWagoon subway;
    public Transform AIManagerTransform;

    void OnTriggerExit(Collider other) {
        if (other.name == "Root") {
            NPCAttributesLegacy attributes = other.gameObject.GetComponentInParent<NPCAttributesLegacy>();
            if (attributes.placeOfInterest.placeType == PlaceOfInterestLegacy.PlaceType.Train) {
                attributes.NumberOfWainting--;
            }
        }
    }
    void OnTriggerStay(Collider other)
    {
        if (other.name == "Root")
        {
            NPCAttributesLegacy attributes = other.gameObject.GetComponentInParent<NPCAttributesLegacy>();
            NPCBehaviourLegacy behaviour = other.gameObject.GetComponentInParent<NPCBehaviourLegacy>();

            // Both conditions are checked again on every physics step. An NPC already inside
            // therefore starts getting out on the first step where the wagon is in station and the
            // count is zero.
            if (subway.myMove == SubwayWagoon.TypeMove.InStation && attributes.NumberOfWainting == 0)
            {
                // Send the characters to get out of train.
                behaviour.SetMode(NPCBehaviourLegacy.Modes.GetOutOfTrain);
                behaviour.SetParent(AIManagerTransform);
            }
        }
    }
}
