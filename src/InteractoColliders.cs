/*
 * Only logs the requested state and the linked interacto; nothing is toggled.
 */
using UnityEngine;

public class InteractoColliders : MonoBehaviour
{
    internal BaseInteracto myInteracto;

    internal void SetActive(bool isInDistance)
    {
        Debug.Log("collider SetActive " + isInDistance + " interacto = " + myInteracto);
    }
}
