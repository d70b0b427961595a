/*
 * Sends two wagons to the station every incomingPause seconds, the second offset by half a pause.
 * With a pause of 60, wagon 1 is sent on the first frame and wagon 2 near 30 s.
 */
using UnityEngine;

public class SubwayManager : MonoBehaviour
{
    public float incomingPause;
    public SubwayWagoon subway1;
    public SubwayWagoon subway2;

    [HideInInspector]
    public float timeSubway1;
    [HideInInspector]
    public float timeSubway2;

    void Start()
    {
        timeSubway1 = 0.0f;
        timeSubway2 = incomingPause / 2.0f;
    }

    void Update()
    {
        timeSubway1 -= Time.deltaTime;
        timeSubway2 -= Time.deltaTime;

        if (timeSubway1 <= 0.0f)
        {
            // Reloads the full pause instead of adding to it, so any overshoot past zero in a
            // frame is dropped.
            timeSubway1 = incomingPause;
            subway1.moveToStation();
        }

        if (timeSubway2 <= 0.0f)
        {
            timeSubway2 = incomingPause;
            subway2.moveToStation();
        }

    }
}
