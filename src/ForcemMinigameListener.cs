/*
 * Handles the end of the stealing minigame started from the forced-item dialog. It records the
 * skill result and applies the morale consequence for the selected item, then routes the dialog:
 * BACK returns to the question, bad discards the item, good and excellent grant it, and neutral
 * closes the dialog and leaves the item in place.
 */
using System;

internal class ForcemMinigameListener : MiniGame.OnMiniGameResultListener
{
	public void onMiniGameResult(MiniGame.Result result)
	{
		SkillActions.EndMiniGame(Skill.Type.Stealing, result);
		if (GUIManager.GUIForcem.selectedItem != null)
		{
			SkillActions.SuccessSteal_MoraleSanction(ItemDatabase.GetItem(GUIManager.GUIForcem.selectedItem.id, 1), result);
		}
		switch (result)
		{
		case MiniGame.Result.BACK:
			GUIManager.GUIForcem.SetPhase(GUIForcemManager.ForcemPhase.Question);
			break;
		case MiniGame.Result.bad:
			GUIManager.GUIForcem.RemoveForceItem();
			GUIManager.GUIForcem.WantCloseGUI();
			break;
		case MiniGame.Result.good:
		case MiniGame.Result.excellent:
			GUIManager.GUIForcem.TakeItem();
			GUIManager.GUIForcem.WantCloseGUI();
			break;
		case MiniGame.Result.neutral:
			GUIManager.GUIForcem.WantCloseGUI();
			break;
		}
	}
}
