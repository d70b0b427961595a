using UnityEngine;

/// <summary>
/// Pedestrian of the legacy AI in dry weather. It walks to the destination in NPCAttributesLegacy and
/// follows the modes that the train, fireplace and escalator triggers give it; NPCBehaviourInRain
/// hands over to it when it is removed.
/// </summary>
public class NPCBehaviourLegacy : MonoBehaviour
{
    /// <summary>
    /// The modes from Robbing on are hostile; the escalators take only NPCs in the modes before it.
    /// </summary>
    public enum Modes { Basic, WaitBefore, WaitOnTrain, GetInTrain, GetOutOfTrain, Robbing }

    public Modes mode = Modes.Basic;

    NPCAttributesLegacy attributes;
    /// <summary>
    /// What the current mode is about, such as the fireplace to wait before.
    /// </summary>
    Transform modeTarget;
    /// <summary>
    /// Cleared by SetMode and Reset, so the mode's first Update sets the agent up.
    /// </summary>
    bool modeStarted;
    int targetsVisited;

    void Start()
    {
        attributes = GetComponent<NPCAttributesLegacy>();
        Reset();
    }

    void Update()
    {
        switch (mode)
        {
            case Modes.Basic:
            case Modes.GetOutOfTrain:
                Walk();
                break;
            case Modes.WaitBefore:
                WaitBefore();
                break;
            case Modes.WaitOnTrain:
                WaitOnTrain();
                break;
            case Modes.GetInTrain:
                GetInTrain();
                break;
        }
    }

    /// <summary>
    /// A new mode starts on the next Update, even when it is the current one.
    /// </summary>
    public void SetMode(Modes newMode, Transform target = null)
    {
        mode = newMode;
        modeTarget = target;
        modeStarted = false;
    }

    /// <summary>
    /// Keeps the world position, so a train carries its passengers from where they stand.
    /// </summary>
    public void SetParent(Transform parent)
    {
        transform.SetParent(parent);
    }

    /// <summary>
    /// Back to the walking speed, and the current mode starts over; the escalator changes both.
    /// </summary>
    public void Reset()
    {
        attributes.agent.speed = attributes.defaultSpeed;
        modeStarted = false;
    }

    void StartAgent(Vector3 destination)
    {
        attributes.agent.enabled = true;
        attributes.agent.isStopped = false;
        attributes.agent.SetDestination(destination);
    }

    void Walk()
    {
        if (!modeStarted)
        {
            StartAgent(attributes.Destination);
            modeStarted = true;
        }
        if (Vector3.Distance(attributes.Destination, transform.position) < attributes.vzdalenost)
        {
            ReachedDestination();
        }
    }

    /// <summary>
    /// As in NPCBehaviourInRain: the next destination is an exit place of the archetype, and after
    /// NumberOfTargets arrivals the NPC is removed from its SpawnNPC.
    /// </summary>
    void ReachedDestination()
    {
        attributes.placeOfInterest = POIManagerLegacy.getExitPlace(attributes.archetype);
        attributes.Destination = attributes.placeOfInterest.targetPosition();
        attributes.agent.SetDestination(attributes.Destination);
        targetsVisited++;
        if (targetsVisited == attributes.NumberOfTargets)
        {
            GetComponentInParent<SpawnNPC>().actualDensity -= 1;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Walks up to the target and stands there facing it.
    /// </summary>
    void WaitBefore()
    {
        if (!modeStarted)
        {
            StartAgent(modeTarget.position);
            modeStarted = true;
        }
        if (!attributes.agent.isStopped && Vector3.Distance(modeTarget.position, transform.position) < attributes.vzdalenost)
        {
            attributes.agent.isStopped = true;
            Vector3 direction = modeTarget.position - transform.position;
            direction.y = 0f;
            if (direction != Vector3.zero)
            {
                transform.rotation = Quaternion.LookRotation(direction);
            }
        }
    }

    void WaitOnTrain()
    {
        if (!modeStarted)
        {
            attributes.agent.isStopped = true;
            modeStarted = true;
        }
    }

    /// <summary>
    /// Walks to the train it is parented to; once aboard, the agent is off and the train carries
    /// the NPC.
    /// </summary>
    void GetInTrain()
    {
        if (!modeStarted)
        {
            StartAgent(transform.parent.position);
            modeStarted = true;
        }
        if (attributes.agent.enabled && Vector3.Distance(transform.parent.position, transform.position) < attributes.vzdalenost)
        {
            attributes.agent.enabled = false;
        }
    }
}
