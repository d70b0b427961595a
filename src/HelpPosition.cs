/*
 * An empty component whose Transform HelpManager.SetPosition uses as the help bar's location.
 */
using UnityEngine;

public class HelpPosition : MonoBehaviour
{
}
