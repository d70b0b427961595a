/*
 * Forwards pointer enter and exit over the mask to the option list's isOnEnter flag, which gates
 * wheel scrolling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUIConversationScrollListOptionsMaskArea :
  MonoBehaviour,
   IPointerEnterHandler,
  IPointerExitHandler
{
  public GUIConversationScrollListOptions myListOptions;

  public void OnPointerEnter(PointerEventData eventData)
  {
    this.myListOptions.isOnEnter = true;
  }

  public void OnPointerExit(PointerEventData eventData)
  {
    this.myListOptions.isOnEnter = false;
  }
}
