/*
 * Settles a stealing minigame. It reports the result to the stealing skill and passes the chosen
 * item and result to SuccessSteal_MoraleSanction. On good or excellent results it grants the
 * processed contained item, then passes the result to the conversation.
 */
using UnityEngine;

internal class StealingListener : MiniGame.OnMiniGameResultListener
{
  public void onMiniGameResult(MiniGame.Result result)
  {
    SkillActions.EndMiniGame(Skill.Type.Stealing, result);
    // Called for every result, before the switch.
    SkillActions.SuccessSteal_MoraleSanction(GUIManager.GUIConversation.opportunityManager.currentSelectedItem,result);
    switch (result)
    {
      case MiniGame.Result.Null:
        break;
      case MiniGame.Result.bad:
        break;
      case MiniGame.Result.neutral:
        break;
      case MiniGame.Result.good:
        var item1 = BaseItem.GetInclusedItem(GUIManager.GUIConversation.opportunityManager.currentSelectedItem);
        item1 = BaseItem.ProcessInclusedItem(item1);
        Character.AddItemToInventory(item1, true);
        NotificationManager.RecieveItem(item1);
        break;
      case MiniGame.Result.excellent:
        // Excellent also adds cash. The int overload of Random.Range excludes its upper bound, so
        // the amount is 14 to 22.
        Character.Instance.numHolder.ChangeNum("cash", Random.Range(14, 23), true);
        var item2 = BaseItem.GetInclusedItem(GUIManager.GUIConversation.opportunityManager.currentSelectedItem);
        item2 = BaseItem.ProcessInclusedItem(item2);
        Character.AddItemToInventory(item2, true);
        NotificationManager.RecieveItem(item2);
        break;
      default:
        break;
    }
    GUIManager.GUIConversation.activeConversation.SelectResult(result);
  }
}
