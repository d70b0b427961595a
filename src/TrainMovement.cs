/*
 * Sets the Train clip to half speed, then every 400 seconds plays the Animation if the raw hour of
 * day is below 15; each pass starts the next coroutine.
 */
using UnityEngine;
using System.Collections;

public class TrainMovement : MonoBehaviour
{
    [SerializeField]
    private Animation anim;
    private WaitForSeconds time = new WaitForSeconds(400);

    private void Awake()
    {
        anim["Train"].speed = 0.5f;
        StartCoroutine(PlayAnimation());
    }

    private IEnumerator PlayAnimation()
    {
        yield return time;

        if (GameTime.getRawHourOfDay() < 15)
        {
            anim.Play();
        }
        StartCoroutine(PlayAnimation());
    }
}
