/*
 * Drives a pedestrian NPC on a NavMeshAgent while it rains. Start gives an even chance of an
 * umbrella, which is held through right-hand IK, and then Update runs one behaviour per frame,
 * chosen by mode. Each behaviour returns whether Update may re-evaluate mode on the next frame.
 * True lets distance and patience reset it to 1, and false locks the current mode. Chase alerts
 * nearby NPCs through CallHelp, which measures NavMesh path length and switches each listener into
 * mode 7 toward the caller. CheckShiftEnd retires the NPC after its targets, and otherwise
 * OnDestroy hands the object over to NPCBehaviourLegacy.
 */
using System.Collections.Generic;
using UnityEngine;




public class NPCBehaviourInRain : MonoBehaviour
{


    public bool hasUmbrella;
    private Animator anim;
    /// <summary>
    /// Created in Start only for umbrella holders. The umbrella is parented to rightIKTarget, and
    /// OnAnimatorIK pulls the right hand to the target and the elbow toward the hint.
    /// </summary>
    public GameObject rightIKTarget, rightIKHint;


    /// <summary>
    /// Counts arrivals handled by CheckShiftEnd and is compared with attributes.NumberOfTargets,
    /// which Start sets to 1.
    /// </summary>
    private int targets_visited = 0;
    private float TextTimer;

    public float ikWeight = 1;
    private float IrritateTimer = 0;
    /// <summary>
    /// Layer mask built in Start that leaves out layers 2, 9 and 10, so those layers never block
    /// the search rays in Chase.
    /// </summary>
    private int ignoreOutsideCollider;
    /// <summary>
    /// nextCommentTime is when Chase may shout again. finishSearchTime is when the search after a
    /// sighting ends, and it is pushed ahead on every frame the player is seen.
    /// </summary>
    private float nextCommentTime, finishSearchTime;

    NPCAttributesLegacy attributes;





    /// <summary>
    /// Update also dispatches 7 (InvestigateSound), which CallHelp sets on other NPCs.
    /// </summary>
    public int mode = 1;  //1 = basic 2 = basic mit Aggression  3 = je naher, je weiter weg     4 = je naher, je genervter 5 = Aggression   6 = schnapp dich 
    bool canSwitchBehaviour = true;
    /// <summary>
    /// Mode of the previous frame. A change clears situationCommented so the new behaviour can make
    /// its own remark.
    /// </summary>
    int last_mode = 1;

    [Header("Search")]
    public bool playerInSight;
    public Vector3 playerLastDirection;
    float searchTime = 15;
    public Vector3 playerLastPosition;
    /// <summary>
    /// While true, Update re-evaluates mode before dispatching. Each behaviour's return value is
    /// stored here, and CallHelp forces it false so mode 7 survives the listener's next frame.
    /// </summary>
    bool ChangeMode = true;
    bool situationCommented;
    public bool hasPosibleRoute = true;

    public float fieldOfViewAngle = 95;
    public float posibleRange = 20f;
    public float maxView = 140;
    public int maxHeightRays = 4;
    /// <summary>
    /// Scratch list of clear search rays gathered in Chase and cleared after each pick.
    /// </summary>
    List<Vector3> possibleRoutes = new List<Vector3>();

    [Header("Avoiding player")]
    public float avoidanceRange = 8;
    public int maxDegreeRays = 13;
    /// <summary>
    /// Angle step in radians between avoidance rays. With the default values the fan in Evansive
    /// reaches 6 × π/8 = 135° on either side.
    /// </summary>
    public float raysPrecision = Mathf.PI / 8;
    AudioClip sound;
    



    // Start is called before the first frame update
    void Start()
    {
        attributes = GetComponent<NPCAttributesLegacy>();
        if (mode == 1) { mode = 1; }

        targets_visited = 0;
        // This NPC visits a single target before CheckShiftEnd destroys it.
        attributes.NumberOfTargets = 1;

        // Range with int arguments excludes the upper bound, so this gives 0 or 1. anim is fetched
        // only in this branch.
        int behaviourx = UnityEngine.Random.Range(0, 2);
        if (behaviourx == 0)
        {
            hasUmbrella = true;
            anim = GetComponent<Animator>();
            rightIKTarget = new GameObject("rightIKTarget");
            rightIKTarget.transform.parent = transform;
            rightIKHint = new GameObject("rightIKHint");
            rightIKHint.transform.parent = transform;
            rightIKTarget.transform.localPosition = new Vector3(0.45f, rightIKHint.transform.position.y, 0.63f);
            rightIKTarget.transform.localEulerAngles = new Vector3(0, 0, 270);

            //SpawnUmbrella
            GameObject uprawnaFulfilZadania = Instantiate(GetComponentInParent<NPCPropsLegacy>().umbrella);
            uprawnaFulfilZadania.transform.parent = rightIKTarget.transform;
            uprawnaFulfilZadania.transform.localPosition = new Vector3(-1.3f, -0.1f, 0.191f);
            uprawnaFulfilZadania.transform.localEulerAngles = new Vector3(0, 180, 270);
        }

        SetDefaultSpeed();
        // Starts walking at once, and Basic re-issues the same destination every frame.
        attributes.agent.SetDestination(attributes.Destination);


        int nonDynamicLayer = 2;
        int outsideLayer = 9;
        int NCP = 10;
        // Complement of the three layer bits: 1<<2 | 1<<9 | 1<<10 = 0x604, so the mask is ~0x604
        // and hits every other layer.
        ignoreOutsideCollider = ~((1 << nonDynamicLayer) | (1 << outsideLayer) | (1 << NCP));
    }

    // Update is called once per frame
    void Update()
    {
        // Inside detectDistance, an NPC with more than 20 patiencePoints keeps its mode. With 20
        // or fewer, or when the player is out of range, the mode returns to 1, and leaving range
        // also refills stamina.
        if (ChangeMode)
        {
            float dist = Vector3.Distance(transform.position, attributes.player.transform.position);
            if (dist < attributes.detectDistance)
            {
                if (attributes.patiencePoints > 20) { }
                else
                {
                    mode = 1;
                }
            } else
            {
                attributes.actualStamina = attributes.defaultStamina;
                mode = 1;
            }
        }

        if (last_mode != mode)
        {
            if (situationCommented) { situationCommented = false; }
        }
        last_mode = mode;

        // A mode value outside 1–7 runs nothing and leaves ChangeMode as it was.
        switch (mode)
        {
            case 1:
                ChangeMode = Basic();
                break;

            case 2:
                ChangeMode = Aggresion1();
                break;

            case 3:
                ChangeMode = Evansive();
                break;

            case 4:
                ChangeMode = Irritate();
                break;
            case 5:
                ChangeMode = Aggresion2();
                break;
            case 6:
                ChangeMode = Chase();
                break;
            case 7:
                ChangeMode = InvestigateSound();
                break;

        }

    }

    /// <summary>
    /// Umbrella holders walk at default speed and turning. Others move at chaseSpeed with
    /// acceleration 2.2 × speed and a 280°/s turn rate. The method always returns true, so Update
    /// may re-evaluate mode.
    /// </summary>
    public bool Basic()
    {
        if (hasUmbrella)
        {
            attributes.agent.speed = attributes.defaultSpeed;
            attributes.agent.acceleration = 8;
            attributes.agent.angularSpeed = 120;
            attributes.agent.SetDestination(attributes.Destination);
            CheckShiftEnd();
        } else
        {
            attributes.agent.speed = attributes.chaseSpeed;
            attributes.agent.acceleration = attributes.agent.speed * 2.2f;
            attributes.agent.angularSpeed = 280;
            attributes.agent.SetDestination(attributes.Destination);
            CheckShiftEnd();
        }
        return true;
    }

    /// <summary>
    /// Steers away from the player only while the player is within fieldOfViewAngle of forward, and
    /// otherwise resumes the route. Returns true, releasing the mode, once the player is farther
    /// than avoidanceRange.
    /// </summary>
    private bool Evansive()
    {
        attributes.agent.speed = attributes.defaultSpeed + 0.5f;
        int RegardingMainVar = 0;
        float distance = Vector3.Distance(transform.position, attributes.player.transform.position);

        Vector3 desiredVector = attributes.player.transform.position - transform.position;
        float angle = Vector3.Angle(desiredVector, transform.forward);
        // Vector3.Angle is unsigned, so the default 95 covers 95° on either side, 190° in total.
        if (angle < fieldOfViewAngle)
        {
            // Makes one random remark per entry into this mode, because Update clears
            // situationCommented on a mode change.
            if (situationCommented == false)
            {
                int x = UnityEngine.Random.Range(0, 4);
                switch (x)
                {
                    case 0:
                        attributes.textDisplay.TextBegin("You smell like shit");
                        break;
                    case 1:
                        attributes.textDisplay.TextBegin("Ugh");
                        break;
                    case 2:
                        attributes.textDisplay.TextBegin("Yuck");
                        break;
                    case 3:
                        attributes.textDisplay.TextBegin("That's disgusting");
                        break;
                }
                situationCommented = true;
            }

            RaycastHit hit1;
            float hitXX = 0;
            RegardingMainVar = 0;
            for (; RegardingMainVar < maxDegreeRays; RegardingMainVar++)
            {
                Vector3 hitDirection;
                // Rays alternate sides around forward. hitXX grows only after even rays, and odd
                // rays mirror X, so with π/8 the angles run 0, left π/8, right π/8, left π/4,
                // right π/4, and so on.
                if (RegardingMainVar % 2 == 0)
                {
                    hitDirection = transform.TransformDirection(new Vector3(Mathf.Sin(hitXX), 0, Mathf.Cos(hitXX)));

                    hitDirection = hitDirection * avoidanceRange;
                    hitXX = hitXX + raysPrecision;
                } else
                {
                    hitDirection = transform.TransformDirection(new Vector3(-Mathf.Sin(hitXX), 0, Mathf.Cos(hitXX)));

                    hitDirection = hitDirection * avoidanceRange;
                }
                // The first ray that hits nothing within avoidanceRange, or hits only an
                // NPC-tagged object, sets the destination avoidanceRange away in that direction.
                // If every ray is blocked, the previous destination stands.
                if (!Physics.Raycast(transform.position, hitDirection, out hit1, avoidanceRange) || hit1.collider.gameObject.tag == "NPC")
                {
                    Debug.DrawRay(transform.position + transform.forward, hitDirection, Color.green, 0.1f);
                    attributes.agent.SetDestination(transform.position + hitDirection);
                    break;
                }

                Debug.DrawRay(transform.position + transform.forward, hitDirection, Color.red, 0.1f);
            }
        }
        else
        {
            attributes.agent.SetDestination(attributes.Destination);
            CheckShiftEnd();
        }

        if (distance > avoidanceRange)
        {
            return true;
        }
        return false;
    }
    private bool Irritate()
    {

        return false;
    }
    private bool Aggresion1()
    {
        return false;
    }

    private bool Aggresion2()
    {
        return false;
    }




    /// <summary>
    /// While playerInSight is true, the NPC sprints at the player and alerts others. After losing
    /// them it searches along their last heading until finishSearchTime, then resumes the route and
    /// releases the mode only beyond detectDistance.
    /// </summary>
    private bool Chase()
    {
        float distance = Vector3.Distance(transform.position, attributes.player.transform.position);

        Vector3 desiredVector = attributes.player.transform.position - transform.position;
        float angle = Vector3.Angle(desiredVector, transform.forward);
        if (angle < fieldOfViewAngle && distance < maxView)
        {
            BoxCollider collider = attributes.player.GetComponent<BoxCollider>();
            RaycastHit[] hit;

            float TOP = attributes.player.transform.TransformPoint(attributes.player.transform.localPosition.x, collider.center.y + (collider.size.y / 2), attributes.player.transform.localPosition.z).y;
            float BOTTOM = attributes.player.transform.TransformPoint(attributes.player.transform.localPosition.x, collider.center.y - (collider.size.y / 2), attributes.player.transform.localPosition.z).y;
            float hitPrecision = (TOP + BOTTOM) / (maxHeightRays - 1);

            for (int i = 0; i < maxHeightRays; i++)
            {
            }
        } else
        {
            playerInSight = false;
        }


        if (playerInSight)
        {
            // Sprints at chaseSpeed + 4 while stamina lasts, draining 1 per second. For example, 5
            // stamina gives 5 seconds of sprint, then the speed drops to chaseSpeed.
            if (attributes.actualStamina > 0)
            {
                attributes.agent.speed = attributes.chaseSpeed + 4;
                attributes.actualStamina -= 1 * Time.deltaTime;
            } else
            {
                attributes.agent.speed = attributes.chaseSpeed;
            }

            attributes.agent.acceleration = attributes.agent.speed * 2.2f;
            attributes.agent.angularSpeed = 280;
            attributes.agent.SetDestination(attributes.player.transform.position);

            // The heading changes only when the player actually moved, so a player standing still
            // keeps the last real direction instead of a zero vector.
            if (playerLastPosition != attributes.player.transform.position)
            {
                playerLastDirection = (attributes.player.transform.position - playerLastPosition).normalized;
            }
            playerLastPosition = attributes.player.transform.position;
            hasPosibleRoute = true;
            // Each sighted frame pushes the deadline searchTime (15 s) ahead, so searching lasts
            // 15 s after the last sighting.
            finishSearchTime = Time.time + searchTime;

            // Shouts once, plays the sound and calls for help. After 10 seconds the flag clears,
            // so the next sighted frame shouts and calls again.
            if (situationCommented == false)
            {
                int x = UnityEngine.Random.Range(0, 1);
                switch (x)
                {
                    case 0:
                        attributes.textDisplay.TextBegin("Stop right there!");
                        GetComponent<AudioSource>().PlayOneShot(sound);
                        break;
                }
                nextCommentTime = Time.time + 10;
                situationCommented = true;
                //send info to all NPCs
                CallHelp();
            }
            else if (Time.time >= nextCommentTime)
            {
                situationCommented = false;
            }


            return false;
        }

        if (Time.time < finishSearchTime)
        {

            // A search step starts only after the agent has stopped at its current destination.
            if (attributes.agent.remainingDistance == 0)
            {
                hasPosibleRoute = false;
                if (hasPosibleRoute == false)
                {

                    RaycastHit hit2;
                    // Heading of the last player direction in the XZ plane. For example, (0,0,1)
                    // gives atan2(1,0) = π/2, and the five rays then step 0.31 rad toward one
                    // random side, spanning 1.24 rad (about 71°).
                    float startRayZ = Mathf.Atan2(playerLastDirection.z, playerLastDirection.x);
                    int directionXX = UnityEngine.Random.Range(0, 2);
                    float hitPrec; if (directionXX == 0) { hitPrec = 0.31f; } else { hitPrec = -0.31f; }
                    for (int i = 0; i < 5; i++)
                    {
                        Vector3 direction = new Vector3(Mathf.Cos(startRayZ), playerLastDirection.y, Mathf.Sin(startRayZ)) * 10f;

                        startRayZ += hitPrec;

                        // Rays are 10 units long and use ignoreOutsideCollider. Every ray that
                        // stays clear becomes a candidate.
                        if (!Physics.Raycast(transform.position, direction, out hit2, 10, ignoreOutsideCollider))
                        {
                            Debug.DrawRay(transform.position + transform.forward, direction, Color.blue, 0.4f);
                            possibleRoutes.Add(direction);
                        }
                        else
                        {
                            Debug.DrawRay(transform.position + transform.forward, direction, Color.red, 0.4f);
                        }
                    }
                    if (possibleRoutes.Count >= 1)
                    {
                        // Picks one clear ray uniformly at random and walks its full length.
                        int r3 = UnityEngine.Random.Range(0, possibleRoutes.Count);
                        attributes.agent.SetDestination(transform.position + (Vector3)possibleRoutes[r3]);
                        Debug.DrawRay(transform.position + transform.forward, possibleRoutes[r3], Color.green, 2);
                        hasPosibleRoute = true;
                    }
                    else
                    {
                        // With no clear ray, tries the opposite heading (+π) with 4-unit rays
                        // stepping the same way and takes the first clear one. If none is clear,
                        // the agent stays put and the search repeats next frame.
                        startRayZ = Mathf.Atan2(playerLastDirection.z, playerLastDirection.x) + Mathf.PI;
                        for (int i = 0; i < 5; i++)
                        {
                            Vector3 direction = new Vector3(Mathf.Cos(startRayZ), playerLastDirection.y, Mathf.Sin(startRayZ)) * 4f;
                            startRayZ += hitPrec;
                            if (!Physics.Raycast(transform.position, direction, out hit2, 4, ignoreOutsideCollider))
                            {
                                Debug.DrawRay(transform.position + transform.forward, direction, Color.green, 0.4f);
                                attributes.agent.SetDestination(transform.position + direction);
                                hasPosibleRoute = true;
                                break;
                            }
                            else
                            {
                                Debug.DrawRay(transform.position + transform.forward, direction, Color.red, 0.4f);
                            }
                        }              
                    }
                    possibleRoutes.Clear();
                   
                }
            }

            // While searching, stamina regenerates at 1 per second toward defaultStamina, moving
            // at plain chaseSpeed.
            if (attributes.actualStamina < attributes.defaultStamina)
            {

                attributes.agent.speed = attributes.chaseSpeed;

                attributes.actualStamina += 1 * Time.deltaTime;
            }
            return false;
        } 

        // The search is over, so the NPC returns to the route at walking speed. The mode stays
        // Chase until the player is beyond detectDistance.
        attributes.agent.SetDestination(attributes.Destination);
        SetDefaultSpeed();
        CheckShiftEnd();

        if (distance > attributes.detectDistance)
        {
            
            return true;
        }


        return false;
    }

    private bool Guardian()
    {
        return false;
    }


    /// <summary>
    /// Runs toward playerLastPosition, which CallHelp sets to the caller's position. Returns false
    /// while still moving, so Update keeps mode 7; once stopped it returns to Basic.
    /// </summary>
    bool InvestigateSound()
    {
        if (attributes.agent.remainingDistance != 0)
        {
            attributes.agent.speed = attributes.chaseSpeed;
            attributes.agent.acceleration = attributes.agent.speed * 2.2f;
            attributes.agent.angularSpeed = 280;
            attributes.agent.SetDestination(playerLastPosition);
            return false;
        }

        mode = 1;
        return true;
    }


    /// <summary>
    /// Alerts NPCs on layer 10 within 50 units in a straight line whose NavMesh path from here is
    /// also at most 50. Each one is sent into mode 7 toward this NPC's position. Every collider
    /// found is accessed as an NPCBehaviourInRain.
    /// </summary>
    void CallHelp()
    {
        int layerMask = 1 << 10;
        Collider[] hit = Physics.OverlapSphere(transform.position, 50, layerMask);

        for (int i = 0; i < hit.Length; i++)
        {
            if (hit[i].gameObject != gameObject)
            {
                Debug.DrawLine(transform.position, hit[i].transform.position, Color.cyan, 1);
                // Uses path length rather than straight distance. An NPC 30 units away whose
                // walkable route is 60 units is not alerted.
                if (CalculateSoundPathLength(hit[i].transform.position) <= 50)
                {
                    hit[i].gameObject.GetComponent<NPCBehaviourInRain>().ChangeMode = false;
                    hit[i].gameObject.GetComponent<NPCBehaviourInRain>().mode = 7;
                    hit[i].gameObject.GetComponent<NPCBehaviourInRain>().playerLastPosition = transform.position;
                    Debug.DrawLine(transform.position, hit[i].transform.position, Color.black, 1);
                }
                Debug.Log("NPC has been hit " + Vector3.Distance(transform.position, hit[i].gameObject.transform.position) + " Hearing dist: " + CalculateSoundPathLength(hit[i].transform.position));
            }
        }
    }

    /// <summary>
    /// Sums the segment lengths from this position through the path corners to targetPosition. With
    /// the agent disabled the path stays empty and the result is the straight distance; with no
    /// corners and a target 30 units away, it returns 30.
    /// </summary>
    float CalculateSoundPathLength(Vector3 targetPosition)
    {
        // Create a path and set it based on a target position.
        UnityEngine.AI.NavMeshPath path = new UnityEngine.AI.NavMeshPath();
        if (attributes.agent.enabled)
        {
            attributes.agent.CalculatePath(targetPosition, path);
        }

        // Create an array of points which is the length of the number of corners in the path + 2.
        Vector3[] allWayPoints = new Vector3[path.corners.Length + 2];

        // The first point is the enemy's position.
        allWayPoints[0] = transform.position;

        // The last point is the target position.
        allWayPoints[allWayPoints.Length - 1] = targetPosition;

        // The points inbetween are the corners of the path.
        for (int i = 0; i < path.corners.Length; i++)
        {
            allWayPoints[i + 1] = path.corners[i];
        }

        // Create a float to store the path length that is by default 0.
        float pathLength = 0;

        // Increment the path length by an amount equal to the distance between each waypoint and the next.
        for (int i = 0; i < allWayPoints.Length - 1; i++)
        {
            pathLength += Vector3.Distance(allWayPoints[i], allWayPoints[i + 1]);
        }

        return pathLength;
    }

    /// <summary>
    /// Coming within attributes.vzdalenost of the destination counts as arrival. The NPC is sent to
    /// an exit place for its archetype, and targets_visited rises. Reaching NumberOfTargets lowers
    /// the spawner's actualDensity and destroys the object. With the 1 set in Start, this happens
    /// on the first arrival.
    /// </summary>
    void CheckShiftEnd()
    {
        if (Vector3.Distance(attributes.Destination, transform.position) < attributes.vzdalenost)
        {
            attributes.placeOfInterest = POIManagerLegacy.getExitPlace(attributes.archetype);
            attributes.Destination = attributes.placeOfInterest.targetPosition();
            attributes.agent.SetDestination(attributes.Destination);
            targets_visited += 1;
            if (targets_visited == attributes.NumberOfTargets)
            {
                SpawnNPC canspawn = GetComponentInParent<SpawnNPC>();
                // Cleared before Destroy so OnDestroy does not attach a replacement behaviour to
                // the object being removed.
                canSwitchBehaviour = false;
                canspawn.actualDensity -= 1;
                Destroy(gameObject);
            }
        }
    }

    private void SetDefaultSpeed()
    {
        attributes.agent.speed = attributes.defaultSpeed;
        attributes.agent.acceleration = 8;
        attributes.agent.angularSpeed = 120;
    }


    /// <summary>
    /// anim and the IK objects are assigned only for umbrella holders, so IK is applied only to
    /// them.
    /// </summary>
    void OnAnimatorIK()
    {
        if (hasUmbrella)
        {
            anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
            anim.SetIKPosition(AvatarIKGoal.RightHand, rightIKTarget.transform.position);

            anim.SetIKHintPositionWeight(AvatarIKHint.RightElbow, ikWeight);
            anim.SetIKHintPosition(AvatarIKHint.RightElbow, rightIKHint.transform.position);

            anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
            anim.SetIKRotation(AvatarIKGoal.RightHand, rightIKTarget.transform.rotation);
        }

    }

    /// <summary>
    /// Unless CheckShiftEnd retired the NPC, this destroys the IK helpers, together with the
    /// umbrella parented under rightIKTarget. It then adds an NPCBehaviourLegacy to keep driving
    /// the object.
    /// </summary>
    void OnDestroy()
    {
        if (canSwitchBehaviour)
        {
            if (hasUmbrella)
            {
                Destroy(rightIKTarget);
                Destroy(rightIKHint);
            }
            gameObject.AddComponent<NPCBehaviourLegacy>();
        }
    }

}
