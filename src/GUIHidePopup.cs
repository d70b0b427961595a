/*
 * Declares a component with no fields or behaviour beyond MonoBehaviour's own.
 */
using UnityEngine;

public class GUIHidePopup : MonoBehaviour
{
}
