using UnityEngine;

/// <summary>
/// A world object the player can interact with. While the interaction icon points at it, its
/// highlight is shown.
/// </summary>
public class InteractableObject : MonoBehaviour
{
    public GameObject highlight;

    public bool isInteract;

    public void SetInteract(bool _isInteract)
    {
        isInteract = _isInteract;
        highlight.SetActive(isInteract);
    }
}
