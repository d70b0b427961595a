/*
 * A press on the conversation's main image while the minigame pointer is moving stops that
 * minigame with a Null result.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUIConversationMainImg : MonoBehaviour, IPointerDownHandler
{


    public MiniGame miniGame;

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (miniGame.pointer.isInMove)
        {
            Debug.Log("klikl jsi na IMGMAIN v  KONVEZRACI a vypnl si minihru :O");
            miniGame.stopMiniGame(MiniGame.Result.Null);
        }
    }
}
