/*
 * Slides a wagon door along its local x axis between its starting position and an open position
 * 1.73 units away, negative for Left doors. Open and Close only set the target state. Update eases
 * toward that target with SmoothDamp and, within 0.02 units, sets isClosed and the settled state
 * that SubwayWagoon polls.
 */
using UnityEngine;

public class SubwayWagoonDoor : MonoBehaviour
{
    public bool isClosed;
    public TypeMove myMove;
    public bool isClosing;
    public bool isOpening;
    public TypeDoor type;
    private float defaultPositionX;
    private float openedPositionX;
    /// <summary>
    /// Shared by both directions, so a door reversed mid-move keeps its current velocity.
    /// </summary>
    private float xVelocity;
    private float moveDistance = 1.73f;
    private float smoothTime = 1f;

    public enum TypeMove
    {
        Closed, inClosing, Opened, inOpenning
    }

    public enum TypeDoor
    {
        Left, Right
    }

    private void Start()
    {
        myMove = TypeMove.Closed;
        if (type == TypeDoor.Left)
        {
            // Example: a Right door at local x 0 opens to 1.73, and a Left door opens to -1.73.
            moveDistance = -moveDistance;
        }

        defaultPositionX = this.transform.localPosition.x;
        openedPositionX = this.transform.localPosition.x + moveDistance;
    }

    private void Update()
    {
        if (myMove == TypeMove.inClosing)
        {
            this.transform.localPosition = new Vector3(Mathf.SmoothDamp(this.transform.localPosition.x, defaultPositionX, ref xVelocity, smoothTime), this.transform.localPosition.y, this.transform.localPosition.z);
            if (Mathf.Abs(this.transform.localPosition.x - defaultPositionX) <= 0.02)
            {
                // isClosed changes only when a move settles, so it keeps its previous value
                // throughout an opening or closing.
                isClosed = true;
                myMove = TypeMove.Closed;
            }

        }
        else if (myMove == TypeMove.inOpenning)
        {
            this.transform.localPosition = new Vector3(Mathf.SmoothDamp(this.transform.localPosition.x, openedPositionX, ref xVelocity, smoothTime), this.transform.localPosition.y, this.transform.localPosition.z);
            if (Mathf.Abs(this.transform.localPosition.x - openedPositionX) <= 0.02)
            {
                isClosed = false;
                myMove = TypeMove.Opened;
            }
        }
    }

    public void Open()
    {
        myMove = TypeMove.inOpenning;
        // The closed position stays as recorded in Start; the open target is always
        // moveDistance from there.
        openedPositionX = defaultPositionX + moveDistance;
    }

    public void Close()
    {
        // Returns to the defaultPositionX recorded in Start.
        myMove = TypeMove.inClosing;
    }
}
