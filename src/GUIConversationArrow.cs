using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The up arrow passes +1 and the down arrow -1 to ChangeStartIndex.
/// </summary>
public class GUIConversationArrow : MonoBehaviour, IPointerClickHandler {
    public bool isUpArrow;

	// When clicked on the button
    public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
    {
		// Move up or down
		GUIManager.GUIConversation.reactionManager.optionManager.ChangeStartIndex(isUpArrow ? 1 : -1);    
	}
}
