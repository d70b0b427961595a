using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Per-NPC settings filled in by AIGeneratorLegacy. Start picks the exit the NPC walks to.
/// </summary>
public class NPCAttributesLegacy : MonoBehaviour
{

    public enum Archetype { worker, student, businessman, policeman, senior, guardian, homeless }
    public enum PlaceType { Home, Office, WorkPlace, Shop, Restaurant, Backery, Newsstand, Train, MetroEntrance, MetroExit, School, PoliceStation, Null };
    [HeaderAttribute("Attributes")]
    public int patiencePoints;
    public int aggrese;
    public bool recognizePlayer;
    public float defaultStamina = 10f;
    public float actualStamina = 5f;
    public float defaultSpeed = 3.5f;
    public float chaseSpeed = 8.5f;
    public Archetype archetype;
    public float detectDistance = 15f;
    public float vzdalenost = 2f;
    public int NumberOfTargets = 1;
    public int NumberOfWainting = 1;

    [HeaderAttribute("Other")]
    public NavMeshAgent agent;						//Agent instance
    public Vector3 Destination;						//Current destination
    public PlaceOfInterestLegacy placeOfInterest;			//Current destination
    public PlaceType placeType;
    public GameObject player;						//player gameObject
    AudioClip sound;

    [HeaderAttribute("Text display")]
    public TextDisplay textDisplay;                 //Display object - for debugging and for NPC command

    void Start()
    {
        agent = GetComponent<NavMeshAgent>();
        player = GameObject.FindGameObjectWithTag("Player");
        placeOfInterest = POIManagerLegacy.getExitPlace(archetype);
        Destination = placeOfInterest.targetPosition();

        // Start retries getExitPlace, up to a bounded number of attempts, for a target more than 10 units
        // from the NPC; exactly 10 is rejected. This relies on the spawn position being set before Start,
        // which GenerateUMA does.
        int mindist = 10;
        int attempts = 0;
        while (Vector3.Distance(Destination, transform.position) <= mindist && attempts++ < 100)
        {
            placeOfInterest = POIManagerLegacy.getExitPlace(archetype);
            Destination = placeOfInterest.targetPosition();
        }
    }
}
