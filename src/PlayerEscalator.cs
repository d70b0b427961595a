/*
 * Moves a player along an escalator while it overlaps a trigger tagged EscalatorDown or
 * EscalatorUp. Entering such a trigger sets collide and derives a local direction from the global
 * one. Update then shifts the transform each frame by speed and deltaTime, and leaving the trigger
 * clears collide.
 */
using UnityEngine;

public class PlayerEscalator : MonoBehaviour
{
    bool collide = false;
    public float speed = 2.8F;
    int localDirection = 1;
    int globalDirection = 1;

    public int GlobalDirection
    {
        set { globalDirection = value; }
    }

    void Start()
    {

    }

    void Update()
    {
        // Both movement methods act only when localDirection is exactly 1 or -1, so a global
        // direction other than 1 or -1 leaves the player still.
        if (globalDirection == 1)
        {
            CharacterMove();
        }
        else
        {
            CharacterMoveClockwise();
        }
    }

    void CharacterMove()
    {
        if (collide == true && localDirection == 1)
        {

            // The integer -(localDirection) divided by speed gives a slow drop: at speed 2.8 the
            // player moves 2.8 units per second in x and about 0.36 units per second down in y.
            this.transform.position = new Vector3(transform.position.x + speed * localDirection * Time.deltaTime, transform.position.y + -(localDirection) / speed * Time.deltaTime, transform.position.z);
        }
        else if (collide == true && localDirection == -1)
        {
            this.transform.position = new Vector3(transform.position.x + speed * localDirection * Time.deltaTime, transform.position.y + speed * (-localDirection) * Time.deltaTime, transform.position.z);
        }

    }

    void CharacterMoveClockwise()
    {
        if (collide == true && localDirection == 1)
        {
            this.transform.position = new Vector3(transform.position.x + speed * localDirection * Time.deltaTime, transform.position.y + speed * localDirection * Time.deltaTime, transform.position.z);
        }
        else if (collide == true && localDirection == -1)
        {
            this.transform.position = new Vector3(transform.position.x + speed * localDirection * Time.deltaTime, transform.position.y, transform.position.z);
        }

    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "EscalatorDown")
        {
            collide = true;
            localDirection = globalDirection;
        }
        else if (other.tag == "EscalatorUp")
        {
            collide = true;
            // EscalatorUp reverses the global direction: with GlobalDirection -1, an Up trigger
            // gives localDirection 1.
            localDirection = -1 * globalDirection;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "EscalatorDown" || other.tag == "EscalatorUp")
        {
            collide = false;
        }
    }

}
