/*
 * Hosts a standalone minigame screen. SetMinigame resets the GUI and starts the minigame with the
 * caller's difficulties, description and result listener. Both close paths end in the same
 * non-permanent close.
 */
using UnityEngine;

public class GUIMinigameManager : BaseGUIManager
{
	public MiniGame miniGame;

	[Header("HelpPosition")]
	public HelpPosition helpPosition;

	public override void CloseGUI()
	{
		GUIManager.CloseGUIMinigame();
		this.BaseCloseGUI();
	}

	public void SetMinigame(int fieldDifficulty, int speedDificulty, MiniGame.OnMiniGameResultListener onMinigameResListener, string description, MiniGame.GameType gameType)
	{
		this.Init();
		this.miniGame.startMiniGame(fieldDifficulty, speedDificulty, onMinigameResListener, description, gameType, false);
	}

	private void Update()
	{
		this.BaseUpdate();
	}

	public override HelpPosition GetHelpPosition()
	{
		return this.helpPosition;
	}

	public override void PermanentCloseGUI()
	{
		this.CloseGUI();
	}
}
