/*
 * Drives the bin search screen, a grid of slots that mirrors NetSyncManagerLocker.myRubbin and is
 * walked with a cursor to reveal hidden cells, spot shrapnel and pick items. SetRubBin sizes and
 * resets the grid. Until confirmFromServer is set, either by a confirmed SetRubBin or by
 * ConfirmFromServer, Update only lets the player close the bin. Cursor moves go through
 * ChooseElement and ChangeIndex, which push the local index to the network layer. StartMinigame
 * stores its slot index in NetSyncManagerLocker.minigameSlotIndex, which BinMinigameListener and
 * StopMinigame read back.
 */
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using TeamUtility.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIRubBinManager : BaseGUIManager
{
	/// <summary>
	/// Choosing lets Update handle grid input; Minigame turns that input off while the bufeting
	/// minigame is open.
	/// </summary>
	public enum RubbinPhase
	{
		Choosing = 0,
		Minigame = 1
	}

	/// <summary>
	/// Result handler for the bin minigame; it reaches the manager through the static
	/// GUIManager.GUIRubBin rather than a stored reference.
	/// </summary>
	private class BinMinigameListener : MiniGame.OnMiniGameResultListener
	{
		public void onMiniGameResult(MiniGame.Result result)
		{
			// These two calls run before the switch, so they happen for every result value,
			// including ones with no case.
			SkillActions.EndMiniGame(Skill.Type.Bufeting, result);
			GUIManager.RaiseGUILayoutChangedEvent();
			switch (result)
			{
			case MiniGame.Result.Null:
			case MiniGame.Result.bad:
			case MiniGame.Result.neutral:
			case MiniGame.Result.BACK:
				// Failure, a neutral result or backing out costs a big shrapnel hit from the
				// minigame slot and cancels the steal.
				Character.UseShrapnel(GUIManager.GUIRubBin.slots[(int)NetSyncManagerLocker.minigameSlotIndex], isBig: true);
				NetSyncManagerLocker.Instance.Action_WantCancelSteal();
				break;
			case MiniGame.Result.good:
				NetSyncManagerLocker.Instance.Action_WantStopSteal();
				break;
			case MiniGame.Result.excellent:
				// Random.Range with int arguments excludes the upper bound, so the bonus is 16 to
				// 22 cash.
				Character.Instance.numHolder.ChangeNum("cash", UnityEngine.Random.Range(16, 23), true);
				NetSyncManagerLocker.Instance.Action_WantStopSteal();
				break;
			}
		}
	}

	public RubbinPhase actualPhase;

	public Color shrapnelCol_Smell;

	public Color shrapnelCol_Durability;

	public Color shrapnelCol_Health;

	public string shrapnelsLeftstring;

	public TextMeshProUGUI tmp_ShrapnelsLeft;

	/// <summary>
	/// Every slot under the grid, gathered once in Load including inactive ones; slots below holds
	/// only the first SIZE of them, so a cell index is also an index into slots.
	/// </summary>
	public GUIRubbinSlot[] allSlots;

	[HideInInspector]
	public List<GUIRubbinSlot> slots;

	/// <summary>
	/// Cursor cell in row-major order: row is actualIndex / COLUMNS and column is actualIndex %
	/// COLUMNS.
	/// </summary>
	private int actualIndex;

	public bool confirmFromServer;

	[Header("OtherPlayers")]
	public List<Image> allOtherPlayersImages;

	/// <summary>
	/// Entries line up by position with myRubbin.activePlayers, as filled by ActualizeSlotsPlayers.
	/// </summary>
	public List<Image> otherPlayersImages;

	public Image icon2Help2Move;

	public Text text2Help2Move;

	public GUIRubbinShrapnelNotification[] shrapnelNotification;

	/// <summary>
	/// Indices into shrapnelNotification that are not currently showing; ShowAnimation takes the
	/// first one and OnShowAnimationEnd hands it back.
	/// </summary>
	public List<int> freeShrapnelNotification;

	/// <summary>
	/// Set after each cursor step and cleared only when both axes read zero, so holding a direction
	/// moves one cell per press.
	/// </summary>
	public bool isMoved;

	public GUISheetItemDetail itemDetail;

	[Header("HelpPosition")]
	public HelpPosition helpPosition;

	[SerializeField]
	private GameObject glowEffectSmallGameObject;

	[SerializeField]
	private GameObject glowEffectMiddleGameObject;

	[SerializeField]
	private GameObject glowEffectBigGameObject;

	[SerializeField]
	private GridLayoutGroup GUIRubbinGrid;

	private void ActualizeHelp2Move(InputDevice dev)
	{
		if (dev == InputDevice.KeyboardAndMouse)
		{
			icon2Help2Move.sprite = SpriteDatabase.InputAxisPCArrows;
		}
		else
		{
			icon2Help2Move.sprite = SpriteDatabase.InputAxisXBOXLeftJoystick;
		}
	}

	public void ShowAnimation(RubbishBin.TypeShrapnel typeShrapnel, GUIRubbinSlot _slot, bool _isBig)
	{
		shrapnelNotification[freeShrapnelNotification[0]].Show(_slot.transform.position, freeShrapnelNotification[0], typeShrapnel, _isBig);
		freeShrapnelNotification.RemoveAt(0);
	}

	public void OnShowAnimationEnd(int _index)
	{
		freeShrapnelNotification.Add(_index);
	}

	private void Update()
	{
		// BaseUpdate runs even without focus; only the input handling below is skipped.
		BaseUpdate();
		if (!isFocused)
		{
			return;
		}
		if (confirmFromServer)
		{
			if (NetSyncManagerLocker.myRubbin != null && actualPhase == RubbinPhase.Choosing)
			{
				// Re-read every frame so the cursor follows any change to the local player's
				// locker index made outside this screen.
				if (actualIndex != (int)Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex)
				{
					actualIndex = (int)Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex;
				}
				ActualizeOtherPositions();
				float verticalAxis = KeyManager.GetMultipleAxis("RubbinChooseVertical", 2);
				float horizontalAxis = KeyManager.GetMultipleAxis("RubbinChooseHorizontal", 2);
				if (isMoved)
				{
					if (verticalAxis == 0f && horizontalAxis == 0f)
					{
						isMoved = false;
					}
				}
				else
				{
					// Horizontal and vertical are tested in the same frame, so a diagonal input
					// can take one step on each axis before isMoved blocks further moves.
					if (horizontalAxis > 0f)
					{
						ChooseHorizontalElement(1);
					}
					if (horizontalAxis < 0f)
					{
						ChooseHorizontalElement(-1);
					}
					if (verticalAxis > 0f)
					{
						ChooseVerticalElement(1);
					}
					if (verticalAxis < 0f)
					{
						ChooseVerticalElement(-1);
					}
				}
				// Cancel here closes without the permanent flag, unlike the unconfirmed branch at
				// the end.
				if (KeyManager.GetButtonDown("Cancel", "close", OnClickHelp_Escape_CloseLockerFalse))
				{
					OnClickHelp_Escape_CloseLockerFalse();
				}
				// Picking needs a non-garbage, unlocked item that is not already animating; the
				// slot's own coroutine then sends the take request.
				if (!slots[actualIndex].isGarbage && slots[actualIndex].item != null && !slots[actualIndex].isLocked && !slots[actualIndex].inAnimation && KeyManager.GetButtonDown("RubbinPickItem", string.Empty, slots[actualIndex].WantInteractWithSlotA))
				{
					slots[actualIndex].WantInteractWithSlotA();
				}
				if (InputManager.GetButtonDown("Inventory", PlayerID.One))
				{
					GUIManager.PermanentCloseAll();
					GUIManager.CreateGUISheet(GUISheetBasePrimaryManager.Category.Inv);
				}
			}
		}
		else if (KeyManager.GetButtonDown("Cancel", "close", OnClickHelp_Escape_CloseLockerTrue))
		{
			// Until the server confirms, closing is the only input, and it closes permanently.
			OnClickHelp_Escape_CloseLockerTrue();
		}
	}

	public void OnClickHelp_Escape_CloseLockerFalse()
	{
		NetSyncManagerLocker.Instance.Action_WantCloseLocker(isPermanent: false, lockLocker: false);
	}

	public void OnClickHelp_Escape_CloseLockerTrue()
	{
		NetSyncManagerLocker.Instance.Action_WantCloseLocker(isPermanent: true, lockLocker: false);
	}

	private void ActualizeOtherPositions()
	{
		// The same i indexes both activePlayers and otherPlayersImages, so this relies on
		// ActualizeSlotsPlayers having run for the current player list.
		for (int i = 0; i < NetSyncManagerLocker.myRubbin.activePlayers.Count; i++)
		{
			SteamNetworkPlayer player = NetSyncManagerLocker.myRubbin.activePlayers[i];
			int lockerIndex = (int)player.data.myLockerIndex;
			GUIRubbinSlot slot = slots[lockerIndex];
			otherPlayersImages[i].transform.position = slot.transform.position;
			if (player != SteamP2PManager.activeManager.LocalPlayer)
			{
				// Cells other players stand on are revealed here too, without the local shrapnel
				// penalty.
				if (slot.isHide)
				{
					GUIManager.GUIRubBin.ShowItem((uint)lockerIndex, isLocalPlayer: false);
				}
				if (player.data.clientSnapshotMsg.warning && player.data.myLockerIndex != player.data.clientSnapshotMsg.lockerIndex)
				{
					GUIManager.GUIRubBin.ShowWarning(player.data.clientSnapshotMsg.lockerIndex);
					// Clearing the flag makes each warning from a snapshot show once.
					player.data.clientSnapshotMsg.warning = false;
				}
			}
		}
	}

	private void ChooseVerticalElement(int sign)
	{
		// A row step is a jump of COLUMNS cells: with COLUMNS 4 and SIZE 12, up from 1 gives -3
		// and is refused, down from 9 gives 13 and is refused, and down from 5 reaches 9.
		int countMove = sign * (int)NetSyncManagerLocker.myRubbin.COLUMNS;
		if (sign == -1)
		{
			if (actualIndex + countMove >= 0)
			{
				ChooseElement(countMove);
			}
		}
		else if (actualIndex + countMove < NetSyncManagerLocker.myRubbin.SIZE)
		{
			ChooseElement(countMove);
		}
	}

	private void ChooseHorizontalElement(int sign)
	{
		if (sign == -1)
		{
			// The remainder gives the column: with COLUMNS 4, index 4 is column 0 so left is
			// refused, and index 7 is column 3 so right is refused, which stops the cursor
			// wrapping to another row.
			if (actualIndex % (int)NetSyncManagerLocker.myRubbin.COLUMNS != 0)
			{
				ChooseElement(sign);
			}
		}
		else if (actualIndex % (int)NetSyncManagerLocker.myRubbin.COLUMNS != NetSyncManagerLocker.myRubbin.COLUMNS - 1)
		{
			ChooseElement(sign);
		}
	}

	private void ChooseElement(int countMove)
	{
		uint index = (uint)(actualIndex + countMove);
		// For a hidden cell holding shrapnel, only a warning is shown and the cursor stays put
		// while the player knows fewer than MAXMYKNOWNSHRAPNELS and this one is not yet known;
		// otherwise the cursor moves and the cell is revealed.
		if (NetSyncManagerLocker.myRubbin.hideMap[index])
		{
			if (NetSyncManagerLocker.myRubbin.shrapnels.Contains(index))
			{
				if (NetSyncManagerLocker.myRubbin.myCountKnownShrapnels < NetSyncManagerLocker.myRubbin.MAXMYKNOWNSHRAPNELS && !NetSyncManagerLocker.myRubbin.knownShrapnels.Contains(index))
				{
					NetSyncManagerLocker.Instance.WantLocalShowWarning(index);
				}
				else
				{
					ChangeIndex(index);
					NetSyncManagerLocker.Instance.WantLocalShowItem(index);
				}
			}
			else
			{
				ChangeIndex(index);
				NetSyncManagerLocker.Instance.WantLocalShowItem(index);
			}
		}
		else
		{
			NetSyncManagerLocker.Instance.WantLocalShowItem(index);
			ChangeIndex(index);
		}
		// Set on every branch, including warning-only ones, so the press is used up either way.
		isMoved = true;
	}

	public void Load()
	{
		allSlots = GUIRubbinGrid.gameObject.GetComponentsInChildren<GUIRubbinSlot>(includeInactive: true);
		slots = new List<GUIRubbinSlot>();
		shrapnelNotification = base.gameObject.GetComponentsInChildren<GUIRubbinShrapnelNotification>(includeInactive: true);
		freeShrapnelNotification = new List<int>();
		otherPlayersImages = new List<Image>();
		// Each handler is also called once at once, so the prompt icon and strings are right
		// before the first change event.
		InputAdapter.Instance.InputDeviceChanged += ActualizeHelp2Move;
		ActualizeHelp2Move(InputAdapter.inputDevice);
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
		StringsManager_LanguageChanged();
	}

	private void StringsManager_LanguageChanged()
	{
		// Cached prefix; each shrapnels-left update appends the remaining count to it.
		shrapnelsLeftstring = StringsManager.Get("GUIRubbin_shrapnelsLeft") + ": ";
		text2Help2Move.text = " " + StringsManager.Get("GUIRubbin_inspect");
	}

	public void ShowItem(uint index, bool isLocalPlayer)
	{
		slots[(int)index].ShowItem(isLocalPlayer);
		if (NetSyncManagerLocker.myRubbin != null)
		{
			// Remaining count is COUNTSHRAPNELS minus known shrapnels: with 5 in total and 2 known
			// it shows 3.
			tmp_ShrapnelsLeft.text = shrapnelsLeftstring + (NetSyncManagerLocker.myRubbin.COUNTSHRAPNELS - NetSyncManagerLocker.myRubbin.knownShrapnels.Count);
		}
	}

	public void ShowWarning(uint index)
	{
		slots[(int)index].SetWarning(_isWarning: true);
	}

	public void ActualizeSlots()
	{
		if (NetSyncManagerLocker.myRubbin == null)
		{
			return;
		}
		for (uint index = 0u; index < slots.Count; index++)
		{
			GUIRubbinSlot slot = slots[(int)index];
			// The shrapnel flag must be set before SetItem, which ignores items on shrapnel slots;
			// SetGarbage follows SetItem because SetItem(null) clears garbage.
			slot.SetSchrapnel(NetSyncManagerLocker.myRubbin.shrapnels.Contains(index));
			slot.SetItem(NetSyncManagerLocker.myRubbin.ItemsPosition[index]);
			slot.SetGarbage(NetSyncManagerLocker.myRubbin.garbages.Contains(index));
			slot.SetHide(NetSyncManagerLocker.myRubbin.hideMap[index]);
			// Only known shrapnel that is still covered keeps its warning mark.
			if (NetSyncManagerLocker.myRubbin.knownShrapnels.Contains(index) && NetSyncManagerLocker.myRubbin.hideMap[index])
			{
				slot.SetWarning(_isWarning: true);
			}
			else
			{
				slot.SetWarning(_isWarning: false);
			}
			slot.CheckLocked();
		}
		tmp_ShrapnelsLeft.text = shrapnelsLeftstring + (NetSyncManagerLocker.myRubbin.COUNTSHRAPNELS - NetSyncManagerLocker.myRubbin.knownShrapnels.Count);
	}

	public void ActualizeSlotsPlayers()
	{
		otherPlayersImages.Clear();
		int count = NetSyncManagerLocker.myRubbin.activePlayers.Count;
		// Each active player gets a marker, with the local player's sprite distinct from the
		// others; markers beyond the player count are hidden.
		for (int i = 0; i < allOtherPlayersImages.Count; i++)
		{
			if (i < count)
			{
				if (NetSyncManagerLocker.myRubbin.activePlayers[i].isLocalPlayer)
				{
					allOtherPlayersImages[i].sprite = SpriteDatabase.Instance.syncActiveSlotMySprite;
				}
				else
				{
					allOtherPlayersImages[i].sprite = SpriteDatabase.Instance.syncActiveSlotEnemySprite;
				}
				allOtherPlayersImages[i].gameObject.SetActive(value: true);
				otherPlayersImages.Add(allOtherPlayersImages[i]);
			}
			else
			{
				allOtherPlayersImages[i].gameObject.SetActive(value: false);
			}
		}
	}

	public void ChangeIndex(uint newIndex)
	{
		// Keeps three copies of the cursor in step: actualIndex, the local player's myLockerIndex
		// and the network manager's copy; then it refreshes the detail panel for the new cell.
		actualIndex = (int)newIndex;
		SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex = newIndex;
		NetSyncManagerLocker.Instance.ChangeLocalLockerIndex(newIndex);
		GUISheetItemDetail.SetPosition(itemDetail);
		GUIRubbinSlot slot = slots[actualIndex];
		// Garbage cells show a fixed Shrapnel or Garbage label instead of an item, empty cells
		// clear the panel, and buffet-game items get their own label.
		if (slot.isGarbage)
		{
			if (slot.isSchrapnel)
			{
				GUISheetItemDetail.Show("Shrapnel", true);
			}
			else
			{
				GUISheetItemDetail.Show("Garbage", true);
			}
		}
		else if (slot.item == null)
		{
			GUISheetItemDetail.Show((BaseItem)null);
		}
		else if (slot.item.buffetGame)
		{
			GUISheetItemDetail.Show("BuffetGame", true);
		}
		else
		{
			GUISheetItemDetail.Show(slot.item);
		}
	}

	public void StartMinigame(uint myIndex)
	{
		// Stored statically because the listener created below and StopMinigame both read it back.
		NetSyncManagerLocker.minigameSlotIndex = myIndex;
		actualPhase = RubbinPhase.Minigame;
		Skill skill = Character.GetSkill(Skill.Type.Bufeting);
		// The first value given to GetAvg falls as Bufeting rises: level 3 gives 8 and level 10
		// gives 1. The slot's item must be non-null for buffetDifficulty to be read.
		GUIManager.CreateGUIMinigame(skill.GetMasterisDifficulty(), NPCDifficultyDatabase.GetAvg(11 - skill.actualLvl, slots[(int)myIndex].item.buffetDifficulty, 0, 0), new BinMinigameListener(), StringsManager.Get("GUIMinigame_Bin_TakeItem"), MiniGame.GameType.bufeting);
		GUIManager.CheckCursor();
	}

	public void StopMinigame()
	{
		actualPhase = RubbinPhase.Choosing;
		GUIManager.GUIMinigame.WantCloseGUI();
		// Slots are refreshed before the cursor returns to the minigame slot, so the detail panel
		// reads the updated state.
		ActualizeSlots();
		ChangeIndex(NetSyncManagerLocker.minigameSlotIndex);
		GUIManager.CheckCursor();
	}

	public void SetRubBin(bool _isConfirmFromServer)
	{
		Init();
		confirmFromServer = _isConfirmFromServer;
		GUISheetItemDetail.SetPosition(itemDetail);
		actualPhase = RubbinPhase.Choosing;
		// The column count must equal COLUMNS so on-screen rows match the index arithmetic used
		// for cursor moves.
		GUIRubbinGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
		GUIRubbinGrid.constraintCount = (int)NetSyncManagerLocker.myRubbin.COLUMNS;
		switch (NetSyncManagerLocker.myRubbin.mySizeType)
		{
		case BaseLocker.SizeType.S:
			glowEffectSmallGameObject.SetActive(value: true);
			glowEffectMiddleGameObject.SetActive(value: false);
			glowEffectBigGameObject.SetActive(value: false);
			break;
		case BaseLocker.SizeType.M:
			glowEffectSmallGameObject.SetActive(value: false);
			glowEffectMiddleGameObject.SetActive(value: true);
			glowEffectBigGameObject.SetActive(value: false);
			break;
		case BaseLocker.SizeType.L:
			glowEffectSmallGameObject.SetActive(value: false);
			glowEffectMiddleGameObject.SetActive(value: false);
			glowEffectBigGameObject.SetActive(value: true);
			break;
		}
		slots.Clear();
		for (int i = 0; i < allSlots.Length; i++)
		{
			// The first SIZE slots are used and reset; slotID = i is the index ActionAfterPressA
			// sends when taking an item.
			if (i < (int)NetSyncManagerLocker.myRubbin.SIZE)
			{
				allSlots[i].gameObject.SetActive(value: true);
				slots.Add(allSlots[i]);
				allSlots[i].inAnimation = false;
				allSlots[i].isWarning = false;
				allSlots[i].slotID = i;
			}
			else
			{
				allSlots[i].gameObject.SetActive(value: false);
			}
		}
		// All pop-ups are hidden and every pool index is marked free again.
		freeShrapnelNotification.Clear();
		for (int j = 0; j < shrapnelNotification.Length; j++)
		{
			freeShrapnelNotification.Add(j);
			shrapnelNotification[j].gameObject.SetActive(value: false);
		}
		// Without confirmation, slot contents and player markers wait for ConfirmFromServer.
		if (confirmFromServer)
		{
			ActualizeSlots();
			ActualizeSlotsPlayers();
		}
		// The start cell comes from myLocker, not myRubbin.
		ChangeIndex(NetSyncManagerLocker.myLocker.STARTINDEX);
	}

	public override void CloseGUI()
	{
		GUIManager.CloseGUIRubBin();
		BaseCloseGUI();
	}

	public override void PermanentCloseGUI()
	{
		// Permanent close goes through the network request instead of closing the screen directly.
		NetSyncManagerLocker.Instance.Action_WantCloseLocker(isPermanent: true, lockLocker: false);
	}

	public void ConfirmFromServer()
	{
		// Does the same refresh as a confirmed SetRubBin, after which Update starts accepting grid
		// input.
		ActualizeSlots();
		ActualizeSlotsPlayers();
		confirmFromServer = true;
		ChangeIndex(NetSyncManagerLocker.myLocker.STARTINDEX);
	}

	public override HelpPosition GetHelpPosition()
	{
		return helpPosition;
	}
}
