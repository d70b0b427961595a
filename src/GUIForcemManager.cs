/*
 * Runs the dialog that offers the local player an item forced into their locker. SetForceItem
 * loads the entry by index from NetSyncManagerLocker.myLocker, shows the item and opens in the
 * Question phase. There the confirm button either grants the item outright or, for stealable
 * items, switches to the Minigame phase, whose outcome ForcemMinigameListener handles through
 * GUIManager.GUIForcem. Granting and discarding both delete the locker entry at the stored index.
 */
using System;
using UnityEngine;

public class GUIForcemManager : BaseGUIManager
{
	public GUISheetItemDetail detail;

	public TMPro.TextMeshProUGUI titleText;

	public TMPro.TextMeshProUGUI forceItemText;

	public TMPro.TextMeshProUGUI questionText;

	public MiniGame minigame;

	[Header("Canttouchthis")]
	public GUIForcemManager.ForcemPhase actualPhase;

	public int indexForceItem;

	public BaseLocker.ForceItem myForceItem;

	public BaseItem selectedItem;

	[Header("HelpPosition")]
	public HelpPosition helpPosition;

	/// <summary>
	/// Passes false to CloseGUIForcem, where PermanentCloseGUI passes true; both then run the
	/// shared base close.
	/// </summary>
	public override void CloseGUI()
	{
		GUIManager.CloseGUIForcem(false);
		this.BaseCloseGUI();
	}

	public override void PermanentCloseGUI()
	{
		GUIManager.CloseGUIForcem(true);
		this.BaseCloseGUI();
	}

	/// <summary>
	/// The index must lie within myLocker.forcedItems, or the lookup throws.
	/// </summary>
	public void SetForceItem(int _indexForceItem)
	{
		this.Init();
		this.indexForceItem = _indexForceItem;
		this.myForceItem = NetSyncManagerLocker.myLocker.forcedItems[this.indexForceItem];
		this.selectedItem = ItemDatabase.GetItem(this.myForceItem.itemID, 1);
		this.detail.mySpecificContent.ShowItem(this.selectedItem);
		this.SetPhase(GUIForcemManager.ForcemPhase.Question);
		base.gameObject.SetActive(true);
	}

	private void Update()
	{
		// Input is read only while this GUI has focus; the help-prompt callbacks passed to
		// GetButtonDown name the same methods as the button branches.
		if (this.isFocused)
		{
			this.BaseUpdate();
			if (this.actualPhase == GUIForcemManager.ForcemPhase.Question)
			{
				if (this.myForceItem.stealable)
				{
					if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Forcem_ConfirmSteal", new HelpManager.ActionOnClickHelp(this.SetPhaseMinigame)))
					{
						this.SetPhaseMinigame();
					}
				}
				else if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Forcem_Confirm", new HelpManager.ActionOnClickHelp(this.TakeItemAndWantCloseGUI)))
				{
					this.TakeItemAndWantCloseGUI();
				}
				if (KeyManager.GetButtonDown("Cancel", "Forcem_Notnow", new HelpManager.ActionOnClickHelp(this.WantCloseGUI)))
				{
					this.WantCloseGUI();
				}
			}
			else if (this.actualPhase == GUIForcemManager.ForcemPhase.Minigame)
			{
			}
		}
	}

	public void SetPhaseMinigame()
	{
		this.SetPhase(GUIForcemManager.ForcemPhase.Minigame);
	}

	public void TakeItemAndWantCloseGUI()
	{
		this.TakeItem();
		this.WantCloseGUI();
	}

	public void TakeItem()
	{
		// Fetches a fresh copy of the item by ID and replaces it with whatever BaseItem resolves
		// as its contents, so the player receives that processed item. The locker entry is removed
		// last.
		BaseItem inclusedItem = BaseItem.GetInclusedItem(ItemDatabase.GetItem(this.selectedItem.id, 1));
		inclusedItem = BaseItem.ProcessInclusedItem(inclusedItem);
		Character.AddItemToInventory(inclusedItem, true);
		NotificationManager.RecieveItem(inclusedItem);
		this.RemoveForceItem();
	}

	public void RemoveForceItem()
	{
		BaseLocker.DeleteForceItem(NetSyncManagerLocker.myLocker, this.indexForceItem);
		this.indexForceItem--;
	}

	public void SetPhase(GUIForcemManager.ForcemPhase phase)
	{
		this.actualPhase = phase;
		if (this.actualPhase == GUIForcemManager.ForcemPhase.Question)
		{
			this.forceItemText.text = StringsManager.Get(this.myForceItem.textKey);
			if (this.myForceItem.stealable)
			{
				this.questionText.text = StringsManager.Get("GUIForcem_QuestionSteal");
			}
			else
			{
				this.questionText.text = StringsManager.Get("GUIForcem_QuestionNormal");
			}
			this.forceItemText.gameObject.SetActive(true);
			this.questionText.gameObject.SetActive(true);
			this.minigame.Hide();
		}
		else if (this.actualPhase == GUIForcemManager.ForcemPhase.Minigame)
		{
			this.forceItemText.gameObject.SetActive(false);
			this.questionText.gameObject.SetActive(false);
			Skill skill = Character.GetSkill(Skill.Type.Stealing);
			// Difficulty comes from the stealing skill. The first value is the skill's mastery
			// difficulty; the second is an average built from 11 minus the skill level and the
			// item's steal difficulty, so level 4 passes 7. A new listener is created for each
			// run.
			this.minigame.startMiniGame(skill.GetMasterisDifficulty(), NPCDifficultyDatabase.GetAvg(11 - skill.actualLvl, this.selectedItem.stealDiff, 0, 0), new ForcemMinigameListener(), StringsManager.Get("GUIMinigame_Coffer_StealItem"), MiniGame.GameType.stealing, false);
		}
	}

	public override HelpPosition GetHelpPosition()
	{
		return this.helpPosition;
	}

	public enum ForcemPhase
	{
		Question,
		Minigame
	}
}
