/*
 * Settles a handling minigame. It reports the result to the trading skill, removes the chosen item
 * and pays for it on good or excellent results, then passes the result to the conversation.
 */
using UnityEngine;

internal class HandlingListener : MiniGame.OnMiniGameResultListener
{
  public void onMiniGameResult(MiniGame.Result result)
  {
    SkillActions.EndMiniGame(Skill.Type.Trading, result);
    bool _success;
    switch (result)
    {
      case MiniGame.Result.Null:
        break;
      case MiniGame.Result.bad:
        break;
      case MiniGame.Result.neutral:
        break;
      case MiniGame.Result.good:
        Character.RemoveItem(GUIManager.GUIConversation.opportunityManager.currentSelectedItem.id, 1, true, out _success);
        // The payout is price times profit over 10, truncated: price 50 and profit 12 give 60.
        var price = (int)(GUIManager.GUIConversation.opportunityManager.currentSelectedItem.price * GUIManager.GUIConversation.activeConversation.currentNodeGameOption.profit / 10f);
        Character.Instance.cash += price;
        NotificationManager.SpentItem(GUIManager.GUIConversation.opportunityManager.currentSelectedItem);
        NotificationManager.ChangeCash(price);
        break;
      case MiniGame.Result.excellent:
        Character.RemoveItem(GUIManager.GUIConversation.opportunityManager.currentSelectedItem.id, 1, true, out _success);
        // Excellent adds a 1.4 multiplier, so the same 50 and 12 give 84.
        var price1 = (int)(GUIManager.GUIConversation.opportunityManager.currentSelectedItem.price * 1.4f * GUIManager.GUIConversation.activeConversation.currentNodeGameOption.profit / 10f);
        Character.Instance.cash += price1;
        NotificationManager.SpentItem(GUIManager.GUIConversation.opportunityManager.currentSelectedItem);
        NotificationManager.ChangeCash(price1);
        break;
      default:
        break;
    }
    // Runs for every result, including bad and neutral, which only report to the skill.
    GUIManager.GUIConversation.activeConversation.SelectResult(result);
  }
}
