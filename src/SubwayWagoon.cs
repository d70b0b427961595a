/*
 * Runs one wagon through a station cycle as a state machine driven by myMove. moveToStation places
 * the wagon at its start and eases it in with SmoothDamp. Arrival opens its child doors, and after
 * HowLongInStation seconds they are told to close. Once all doors report closed, the wagon speeds
 * up out along its local x axis, and near the end point Reset returns it to the start as UnInit
 * until the next moveToStation.
 */
using System.Collections.Generic;
using UnityEngine;

public class SubwayWagoon : MonoBehaviour
{
    private Vector3 defaultPosition;
    private Vector3 stationPosition;
    private Vector3 endPosition;
    public TypeMove myMove;
    public bool isInMove;
    private float baseMaxSpeed;
    private float maxSpeed;
    public float distanceToStation;
    public float distanceFromStation;
    private float acceleration;
    private float ticTacer;
    public float HowLongInStation;
    private List<SubwayWagoonDoor> doors;

    private float smoothTime = 2f;
    /// <summary>
    /// SmoothDamp velocity state. It is not cleared between cycles, so each approach starts with
    /// whatever velocity the previous one left.
    /// </summary>
    private float xVelocity = -0.1f;
    private float zVelocity = -0.1f;

    public enum TypeMove
    {
        BeforeStation, InStation, AfterStation, UnInit, ClosingDoor
    }

    private void Start()
    {

        baseMaxSpeed = 100.0f;
        float x = this.transform.lossyScale.x;
        // A wagon whose y rotation rounds to 0 has both distances negated, so the station and end
        // points lie on the opposite side along local x, scaled by lossyScale.x.
        if (Mathf.Round(this.transform.eulerAngles.y) == 0)
        {
            distanceToStation = -distanceToStation;
            distanceFromStation = -distanceFromStation;
        }
        stationPosition = new Vector3(this.transform.localPosition.x + distanceToStation * x, this.transform.localPosition.y, this.transform.localPosition.z);
        endPosition = new Vector3(this.transform.localPosition.x + (distanceToStation + distanceFromStation) * x, this.transform.localPosition.y, this.transform.localPosition.z);
        defaultPosition = this.transform.position;
        doors = new List<SubwayWagoonDoor>();
        // Reset refills the door list from child SubwayWagoonDoor components, and it does this
        // again on every cycle.
        Reset();
    }

    private void Update()
    {
        if (myMove != TypeMove.UnInit)
        {
            if (myMove == TypeMove.BeforeStation)
            {
                this.transform.localPosition = new Vector3(Mathf.SmoothDamp(this.transform.localPosition.x, stationPosition.x, ref xVelocity, smoothTime, maxSpeed), this.transform.localPosition.y, Mathf.SmoothDamp(this.transform.localPosition.z, stationPosition.z, ref zVelocity, smoothTime, maxSpeed));
                // Arrival is judged on x alone, within 0.02 units.
                if (Mathf.Abs(this.transform.localPosition.x - stationPosition.x) <= 0.02)
                {
                    StopInStation();
                }
            }
            else if (myMove == TypeMove.AfterStation)
            {
                if (isInMove)
                {
                    // acceleration is the speed in units per second and grows by 1 each frame up
                    // to maxSpeed; at 60 frames per second it reaches 100 after about 1.7 s.
                    this.transform.Translate((-acceleration) * Time.deltaTime, 0, 0);
                    acceleration += 1.0f;

                    if (acceleration > maxSpeed)
                    {
                        acceleration -= 1.0f;
                    }

                    // The end test widens with speed: at acceleration 50, any x within 50 units of
                    // the end point resets the wagon.
                    if (Mathf.Abs(this.transform.localPosition.x - endPosition.x) <= acceleration)
                    {
                        Reset();
                    }
                }
            }
            else if (myMove == TypeMove.InStation)
            {
                ticTacer += Time.deltaTime;
                if (ticTacer >= HowLongInStation)
                {
                    CloseDoor();
                }
            }
            else if (myMove == TypeMove.ClosingDoor)
            {
                if (isAllDoorClosed())
                {
                    moveFromStation();
                }
            }
        }
    }

    public void moveToStation()
    {
        this.transform.position = defaultPosition;
        isInMove = true;
        myMove = TypeMove.BeforeStation;
        maxSpeed = baseMaxSpeed;
    }

    public void moveFromStation()
    {
        myMove = TypeMove.AfterStation;
        isInMove = true;
        ticTacer = 0;
    }

    public void CloseDoor()
    {
        foreach (SubwayWagoonDoor door in doors)
        {
            door.Close();
        }
        myMove = TypeMove.ClosingDoor;
    }

    /// <summary>
    /// An empty door list counts as all closed, which lets the wagon leave at once.
    /// </summary>
    public bool isAllDoorClosed()
    {

        foreach (SubwayWagoonDoor door in doors)
        {
            if (!door.isClosed)
            {
                return false;
            }
        }
        return true;
    }

    public void StopInStation()
    {
        myMove = TypeMove.InStation;
        isInMove = false;
        acceleration = 0;
        foreach (SubwayWagoonDoor door in doors)
        {
            door.Open();
        }
    }

    public void Reset()
    {
        ticTacer = 0;
        acceleration = 0.0f;
        myMove = TypeMove.UnInit;
        isInMove = false;
        this.transform.position = defaultPosition;
        doors.Clear();
        doors.AddRange(this.gameObject.GetComponentsInChildren<SubwayWagoonDoor>());
    }
}
