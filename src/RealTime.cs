using UnityEngine;

/// <summary>
/// Scaled real-time counter, independent of GameTime.
/// </summary>
public class RealTime : MonoBehaviour
{
    public static float starttime;
    public static int speed = 1;			// Nasobitel casu
    public static int actualSeconds;		// Cas v sekundach
    private static float realSeconds = 0;	// Presny cas pro vypocetim											
    public static int actualDesSeconds;		// Cas v sekundach o jedno desetinne misto presnejsi

    private const int FASTERSPEED = 10;		// Nasobitel pri rychlejsi hry
	public static bool running = true;

    // Use this for initialization
    void Start()
    {
        starttime = Time.time;

        realSeconds = starttime;
    }

    // Update is called once per frame
    void Update()
    {
        if (!running)
        {
            return;
        }

        // speed scales only the newly added delta; time already counted is not rescaled.
        realSeconds += Time.deltaTime * speed;

        // Tenths of a second: 12.37 gives 123.
        actualDesSeconds = (int)System.Math.Floor(realSeconds * 10);
        actualSeconds = (int)System.Math.Floor(realSeconds);
    }
    //------------------------------------------------------------------
    //  Funkci pro nastaveni rychlosti hry
    //------------------------------------------------------------------
    public static void SetFaster()
    {
        speed = FASTERSPEED;
    }

    public static void SetNormal()
    {
        speed = 1;
    }

    //---------------------------------------------------------------
    //   Funkce pro zastaveni a rozeni casu
    //---------------------------------------------------------------

    public void setRunning(bool runnin)
    {
        running = runnin;
    }

    public bool isRunning()
    {
        return running;
    }
}
