/*
 * Keeps spawning bare NPC objects under charactersParent in random bursts until the static
 * actualDensity reaches maxDensity. NPCAttributes_v2 lowers that shared count whenever it destroys
 * an NPC, which makes room for the next burst.
 */
using UnityEngine;

public class AIManagerLegacy : MonoBehaviour {

    public static float actualDensity = 0;

    public NPCAttributes AICycleManager;
    public POIManager POIManager;
    public Transform charactersParent;

    private const float morningDensity = 0.75f;
    private const float middayDensity = 0.5f;
    private const float afternoonDensity = 1f;
    private const float eveningDensity = 0.25f;
    private const float nightDensity = 0f;

    [Header("Population density")]
    public float maxDensity = 300;
    public float dayTimeDensity = morningDensity;
    public float weatherDensity = 1f;

    private const float MORNING = 6;
    private const float MIDDAY = 11;
    private const float AFTERNOON = 15;
    private const float EVENING = 18;
    private const float NIGHT = 20;

    private float lastTime;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (Time.time >= lastTime && actualDensity < maxDensity)
        {
            // A coin is flipped before each spawn and can end the burst, so half the time a burst
            // spawns no NPC. When a burst stops, the next one waits 1 to 10 seconds divided by the
            // shortfall: a draw of 5 with 50 missing gives 0.1 seconds.
            int randomStop = Random.Range(0, 2);

            for (int i = 0; i < (maxDensity - actualDensity); i++)
            {
                if (randomStop == 0)
                {
                    lastTime = Time.time + (Random.Range(1f, 10f) / (maxDensity - actualDensity));
                    break;
                }

                randomStop = Random.Range(0, 2);
                actualDensity++;
                GameObject character = new GameObject("NPC");
                character.transform.parent = this.charactersParent;
                character.tag = "NPC";
                character.layer = 10;
                NPCAttributes attributes = character.AddComponent<NPCAttributes>();
            }
        }
    }
}
