/*
 * Passes a begging minigame result to SkillActions, then to the active conversation.
 */
using UnityEngine;

internal class BeggingListener : MiniGame.OnMiniGameResultListener
{
  public void onMiniGameResult(MiniGame.Result result)
  {
    SkillActions.EndMiniGame(Skill.Type.Begging, result);
    GUIManager.GUIConversation.activeConversation.SelectResult(result);
  }
}
