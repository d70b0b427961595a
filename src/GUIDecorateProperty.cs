/*
 * Declares a component that has no fields or behaviour.
 */
using UnityEngine;
using TMPro;

public class GUIDecorateProperty : MonoBehaviour
{
}
