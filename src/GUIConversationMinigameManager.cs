/*
 * Empty MonoBehaviour component that declares no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIConversationMinigameManager : MonoBehaviour
{
}
