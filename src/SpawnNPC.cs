/*
 * Populates the map with NPCs through AIGeneratorLegacy in two phases. Start fills the target
 * population at once: each NPC gets a weighted random spawn area and archetype and is placed on
 * the navmesh inside that area's renderer bounds. Update then tops up toward the current target in
 * random-length bursts at start places from POIManagerLegacy, with a delay between bursts. The
 * target is maxDensity times a time-of-day factor times weatherDensity. On a city map the factor
 * follows GameTime's hour; on a metro map it keeps its inspector value.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.AI;

public class SpawnNPC : MonoBehaviour
{
    [Header("Population density")]
    public float maxDensity = 10;
    public float dayTimeDensity = density_morning;
    public float weatherDensity = 1;
    public float actualDensity;
    private const float density_morning = 0.75f;
    private const float density_midday = 0.5f;
    private const float density_afternoon = 1f;
    private const float density_evening = 0.25f;
    private const float density_night = 0f;

    [Header("Spawn")]
    public SpawnArea[] spawnAreas;
    public ArchetypeDensity[] archetypes;

    /// <summary>
    /// Running totals of the DensityPriority weights, minus one, that BinarySearch turns into
    /// weighted picks.
    /// </summary>
    private List<int> areaPriority;
    private List<int> archetypePriority;
    private AIGeneratorLegacy generator;
    private int remainGenerate = 0;
    private float lastTime;

    [HideInInspector]
    public int sizeOfReadyUMA;
    [HideInInspector]
    public bool generatingCrowd = true;
    [System.Serializable]
    public struct SpawnArea
    {
        public GameObject walkableArea;
        public int DensityPriority;
    }

    public MapType mapType;
    public enum MapType
    {
        city,
        metro
    }

    [System.Serializable]
    public struct ArchetypeDensity
    {
        public NPCAttributesLegacy.Archetype archetype;
        public int DensityPriority;
    }

    private const float MORNING = 6;
    private const float MIDDAY = 11;
    private const float AFTERNOON = 15;
    private const float EVENING = 18;
    private const float NIGHT = 20;

	// Use this for initialization
	void Start ()
    {
        if (mapType != MapType.metro)
        {
            int hourOfDay = GameTime.getHourOfDay();
            // hourOfDay is a whole hour: 6 to 10 is morning, 11 to 14 midday, 15 to 17 afternoon,
            // and 18 and 19 evening. Every other hour, including 0 to 5, is night with factor 0.
            if (hourOfDay >= MORNING && hourOfDay < MIDDAY)
                dayTimeDensity = density_morning;
            else if (hourOfDay >= MIDDAY && hourOfDay < AFTERNOON)
                dayTimeDensity = density_midday;
            else if (hourOfDay >= AFTERNOON && hourOfDay < EVENING)
                dayTimeDensity = density_afternoon;
            else if (hourOfDay >= EVENING && hourOfDay < NIGHT)
                dayTimeDensity = density_evening;
            else
                dayTimeDensity = density_night;
        }

        areaPriority = new List<int>();
        archetypePriority = new List<int>();

        // Starting at -1 makes each entry the highest draw that maps to its slot. Weights 3, 1 and
        // 2 give 2, 3 and 5. A draw from 0 to 5 then picks slot 0 for 0 to 2, slot 1 for 3 and
        // slot 2 for 4 or 5, in the ratio 3:1:2.
        int priority = -1;
        for (int i = 0; i < spawnAreas.Length; i++)
        {
            priority += spawnAreas[i].DensityPriority;
            areaPriority.Add(priority);
        }
        priority = -1;
        for (int i = 0; i < archetypes.Length; i++)
        {
            priority += archetypes[i].DensityPriority;
            archetypePriority.Add(priority);
        }

        generator = this.gameObject.GetComponent<AIGeneratorLegacy>();
        int random;
        int position;
        // A zero product skips the initial fill and clears generatingCrowd. Update can still spawn
        // later if the product becomes non-zero.
        if (maxDensity * this.dayTimeDensity * this.weatherDensity != 0)
        {
            AIGeneratorLegacy.maxDensity = maxDensity * this.dayTimeDensity;
            float lonRight;
            float lonLeft;
            float height;
            float latUp;
            float latDown;
            Vector3 targetPosition;
            NavMeshHit hit = new NavMeshHit();
            while (actualDensity < maxDensity * this.dayTimeDensity * this.weatherDensity)
            {
                random = Random.Range(0, areaPriority[areaPriority.Count - 1] + 1);
                position = BinarySearch(areaPriority, random);

                // The rectangle is the renderer's bounds size centred on the transform position,
                // at the transform's height.
                lonLeft = spawnAreas[position].walkableArea.transform.position.x - spawnAreas[position].walkableArea.GetComponent<Renderer>().bounds.size.x / 2;
                lonRight = spawnAreas[position].walkableArea.transform.position.x + spawnAreas[position].walkableArea.GetComponent<Renderer>().bounds.size.x / 2;
                height = spawnAreas[position].walkableArea.transform.position.y;
                latDown = spawnAreas[position].walkableArea.transform.position.z - spawnAreas[position].walkableArea.GetComponent<Renderer>().bounds.size.z / 2;
                latUp = spawnAreas[position].walkableArea.transform.position.z + spawnAreas[position].walkableArea.GetComponent<Renderer>().bounds.size.z / 2;

                targetPosition = new Vector3(Random.Range(lonLeft, lonRight), height, Random.Range(latDown, latUp));

                // Points are redrawn until one lies within 5 units of the navmesh, and the nearest
                // navmesh point, hit.position, becomes the spawn point.
                while (!NavMesh.SamplePosition(targetPosition, out hit, 5.0f, NavMesh.AllAreas))
                {
                    targetPosition = new Vector3(Random.Range(lonLeft, lonRight), height, Random.Range(latDown, latUp));
                }

				random = Random.Range(0, archetypePriority[archetypePriority.Count - 1]+1);
				position = BinarySearch(archetypePriority, random);
				generator.GenerateUMA (hit.position, archetypes[position].archetype);
                actualDensity++;
            }
			areaPriority.Clear ();
        }
        else
        {
            generatingCrowd = false;
        }
    }

	void Update ()
    {
        if (mapType != MapType.metro)
        {
            int hourOfDay = GameTime.getHourOfDay();
            if (hourOfDay >= MORNING && hourOfDay < MIDDAY)
                dayTimeDensity = density_morning;
            else if (hourOfDay >= MIDDAY && hourOfDay < AFTERNOON)
                dayTimeDensity = density_midday;
            else if (hourOfDay >= AFTERNOON && hourOfDay < EVENING)
                dayTimeDensity = density_afternoon;
            else if (hourOfDay >= EVENING && hourOfDay < NIGHT)
                dayTimeDensity = density_evening;
            else
                dayTimeDensity = density_night;
        }

        float newDensity = maxDensity * this.dayTimeDensity * this.weatherDensity;
		// The cast truncates: a target of 7.8 with 5 spawned gives 2. A negative shortfall passes
		// the test below, but the loop body never runs, so no NPC is removed.
		remainGenerate = (int)(newDensity - actualDensity);
        if (remainGenerate != 0 && Time.time >= lastTime)
        {
            // Each pass flips a coin before spawning, so a burst holds 0 NPCs with probability
            // 1/2, 1 with 1/4, and so on, capped at remainGenerate. Only a stop sets the next
            // delay; a burst that fills the whole shortfall leaves lastTime unchanged.
            int randomStop = Random.Range(0, 2);

            for (int i = 0; i < remainGenerate; i++)
            {
                if (randomStop == 0)
                {
                    // The pause shrinks as the shortfall grows: a draw of 8 with 4 missing waits 2
                    // seconds.
                    lastTime = Time.time + (Random.Range(1f, 10f) / remainGenerate);
                    break;
                }

                randomStop = Random.Range(0, 2);
                actualDensity++;
                int random = Random.Range(0, archetypePriority[archetypePriority.Count - 1] + 1);
                int position = BinarySearch(archetypePriority, random);
                PlaceOfInterestLegacy placeOfInterest = POIManagerLegacy.getStartPlace(archetypes[position].archetype);
                generator.GenerateUMA(placeOfInterest.targetPosition(), archetypes[position].archetype);
            }
        }
    }

    /// <summary>
    /// Returns the index of an entry equal to x, or else of the smallest entry above x, or else the
    /// last index. i is incremented before moving inf because a loop that ends with inf past sup
    /// returns i. On 1, 3, 5, 7, 9 with x = 4, the search probes 5, 1 and 3 and returns index 2.
    /// </summary>
    private int BinarySearch(List<int> searchedList, int x)
    {
        int inf = 0;
        int sup = searchedList.Count - 1;
        int i = 0;
        while (inf <= sup)
        {
            i = (inf + sup) / 2;
            int searchedListValue = searchedList[i];
            if (x == searchedListValue)
                return i;
            else if (x < searchedListValue)
            {
                if (i > 0)
                    sup = i - 1;
                else
                    return i;
            }
            else
            {
                if ((i + 1) < (searchedList.Count - 1))
                {
                    i++;
                    inf = i;
                }
                else
                {
                    return i+1;
                }
            }
        }
        return i;
    }
}
