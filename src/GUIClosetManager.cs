/*
 * Runs the locker grid screen, filling slots of a 6-by-2 grid from NetSyncManagerLocker.myLocker.
 * Axis input or pointer hover moves the selection, and each change is written to the local
 * player's data and sent through NetSyncManagerLocker. While visible, OnUpdate places each active
 * player's marker and lets the selected slot poll its buttons. A steal switches to the Stealing
 * phase and starts a minigame whose result CofferMinigameListener turns into network requests.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;

public class GUIClosetManager : MonoBehaviour
{
    public enum ClosetPhase
    {
        Choosing,
        Stealing,
    }
	public TextMeshProUGUI infoDescription;
	/// <summary>
	/// Choosing allows moving the selection and taking items, while Stealing blocks hover selection
	/// and slot interaction until StopSteal or Hide resets it.
	/// </summary>
	public ClosetPhase actualPhase = ClosetPhase.Choosing;		
	public const int ROWS = 6;
	public const int COLUMNS = 2;	
	
	
	[SerializeField]
	private GridLayoutGroup layoutGrid;
	public GUISheetItemDetail itemDetail;

	public List<SlotCloset> allSlots;

	public MiniGame minigameManager;
	
	[Header("Actual")]			
	public bool isVisible = false;
	public List<SlotCloset> slots;
	/// <summary>
	/// Set after one step so that a held stick moves the selection only once, and cleared only when
	/// both axes read zero.
	/// </summary>
	public bool isMoved;
	/// <summary>
	/// Set by Show, so the first OnUpdate after it only clears the flag and input is read from the
	/// next call on.
	/// </summary>
	public bool wasChangedNow = true;
	[Header("OtherPlayers")]
	public List<Image> allOtherPlayersImages;
	public List<Image> otherPlayersImages;
	public int actualIndex = 0;
	public void Load() {
		allSlots = new List<SlotCloset>(layoutGrid.gameObject.GetComponentsInChildren<SlotCloset>(true));

		

		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        StringsManager_LanguageChanged();
    }

    private void StringsManager_LanguageChanged()
    {
        infoDescription.text = StringsManager.Get("GUICoffer_InfoDescription"); 
    }

    public void OnUpdate() {
		if (isVisible) {


			// The local player's index can be changed outside this class, so it is read again on
			// every update.
			if (actualIndex!=Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex) {
				actualIndex = (int)Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex;
			}
			ActualizeOtherPositions();
			if (!wasChangedNow) {
		
				if (actualPhase == ClosetPhase.Choosing) {
				
					slots[actualIndex].OnButtonDown();

					// The value read from the vertical axis name drives ChooseVerticalElement, and
					// the one from the horizontal name drives ChooseHorizontalElement.
					float horAxis = KeyManager.GetMultipleAxis("RubbinChooseVertical", 2);
					float verAxis = KeyManager.GetMultipleAxis("RubbinChooseHorizontal", 2);
			
					if (isMoved ) {
						if (horAxis == 0 && verAxis == 0) 
							isMoved = false;		
					} else {												
						if (verAxis > 0) ChooseHorizontalElement (1);
						if (verAxis < 0) ChooseHorizontalElement (-1);
						if (horAxis > 0) ChooseVerticalElement (1);
						if (horAxis < 0) ChooseVerticalElement (-1);								
					} 							
					if (KeyManager.GetButtonDown("Cancel", "close", Close)) Close();					
				}
			} else {
				wasChangedNow = false;
			}
		
		}
	}

	private void ActualizeOtherPositions() {
		for (int i = 0; i < NetSyncManagerLocker.myLocker.activePlayers.Count; i++) {
			// Each marker sits on the slot of the matching active player, so otherPlayersImages
			// needs at least as many entries as activePlayers.
			otherPlayersImages[i].transform.position = slots[(int)NetSyncManagerLocker.myLocker.activePlayers[i].data.myLockerIndex].transform.position;
		}
	}
	private void ChooseVerticalElement(int sign){
		// With two columns a row step is two indices: from 3, +1 gives 5 and -1 gives 1, while
		// from 0 a -1 step would give -2 and is refused.
		int countMove = sign*2;
		if (sign == -1) {

			if (actualIndex + countMove >= 0)
				ChooseElement (countMove);
		} else {
			if (actualIndex + countMove <  NetSyncManagerLocker.myLocker.SIZE)
				ChooseElement (countMove);
		}
	}

	private void ChooseHorizontalElement(int sign) {
		// Even indices form the first column and odd ones the second, so 2 can move to 3 and 3 can
		// move to 2, but 3 cannot move to 4.
		if (sign == -1) {
			if (actualIndex % 2 !=0) 			
				ChooseElement (sign);

		} else {
			if (actualIndex % 2 != 1) 			
				ChooseElement (sign);
		}
	}

	private void ChooseElement(int countMove) {

		uint newIndex = (uint)(actualIndex + countMove);
		ChangeIndex (newIndex);
		isMoved = true;
	}


	public void Close() {
		// An Inside locker is hidden here and focus returns to GUIInside, while a Coffer is not
		// hidden here and only sends a close request.
		if (NetSyncManagerLocker.myLocker.GetLockerType() == BaseLocker.TypeLocker.Inside) {
            KeyManager.SetFocusedGUI(GUIManager.GUIInside);
            Hide();
		} else if (NetSyncManagerLocker.myLocker.GetLockerType() == BaseLocker.TypeLocker.Coffer) {
            NetSyncManagerLocker.Instance.Action_WantCloseLocker();
		}
	}

    public void ConfirmFromServer()
    {
        ActualizeSlots();
        ActualizeSlotsPlayers();
        ChangeIndex(NetSyncManagerLocker.myLocker.STARTINDEX);
    }

    public void SetLocker(bool _isConfrimFromServer)
    {        
        slots.Clear();
        GUISheetItemDetail.SetPosition(itemDetail);
	
		gameObject.SetActive(true);
        if (_isConfrimFromServer)
        {
            ActualizeSlots();
            ActualizeSlotsPlayers();
            ChangeIndex(NetSyncManagerLocker.myLocker.STARTINDEX);
        }
        else
        {
            // Before confirmation only the slot count is known, so the first SIZE slots are shown
            // empty, the rest of the 12 are hidden, and nothing is selected.
            for (int i = 0; i < ROWS * COLUMNS; i++)
            {
                if (i < NetSyncManagerLocker.myLocker.SIZE)
                {                    
                    slots.Add(allSlots[i]);
                    allSlots[i].SetActive(true);
                    allSlots[i].item = null;
                }
                else
                {
                    allSlots[i].SetActive(false);
                }
            }
        }
		
	}

	public void ActualizeSlots () {
        if (NetSyncManagerLocker.myLocker != null)
        {

            slots.Clear();
            for (int i = 0; i < ROWS * COLUMNS; i++)
            {
                // Both tests become false as i grows, so once one slot is hidden all later ones
                // are too, and slots[i] stays the widget at grid position i.
                if (i < NetSyncManagerLocker.myLocker.SIZE || NetSyncManagerLocker.myLocker.ItemsPosition.Length > i)
                {
                    slots.Add(allSlots[i]);
                    slots[i].Set((uint)i, NetSyncManagerLocker.myLocker.ItemsPosition[i]);
                    slots[i].SetActive(true);
                }
                else
                {
                    allSlots[i].SetActive(false);
                }
            }

            if (this.actualPhase == GUIClosetManager.ClosetPhase.Choosing)
            {
                if (actualIndex >= slots.Count)
                {
                    GUISheetItemDetail.Show(slots[0].item);
                }
                else
                {
                    GUISheetItemDetail.Show(slots[actualIndex].item);
                }
            }
        }
	}

	internal void ChangeIndex(uint newIndex) {
        // The index goes first to the player data, then to the network manager, and then to
        // actualIndex; slots must already hold an entry at newIndex.
        Steamworks.SteamP2PManager.activeManager.LocalPlayer.data.myLockerIndex = newIndex;
        NetSyncManagerLocker.Instance.ChangeLocalLockerIndex(newIndex);
        actualIndex = (int)newIndex;


        SlotCloset newSlot = slots[actualIndex];        
        GUISheetItemDetail.Show(newSlot.item);       
	}

	public void Show() {
        this.transform.localScale = Vector3.one;
		isVisible = true;
		GUISheetItemDetail.SetPosition(itemDetail);
		minigameManager.Hide();
		ChangeIndex(NetSyncManagerLocker.myLocker.STARTINDEX);
		GUIManager.CheckCursor();
		wasChangedNow = true;
	}

	public void Hide() {
		actualPhase = ClosetPhase.Choosing;
        this.transform.localScale = Vector3.zero;
        isVisible = false;
		minigameManager.Hide();
        if (GUIManager.Instance.lastLocker != null)GUIManager.Instance.lastLocker.UnlockSlot((uint)actualIndex);
        GUIManager.CheckCursor();
		wasChangedNow = false;
	}

	public void StartSteal(uint myIndex) {
        // Kept in a static field so that CofferMinigameListener and StopSteal can find the slot
        // after the minigame ends.
        NetSyncManagerLocker.minigameSlotIndex = myIndex;
		actualPhase = ClosetPhase.Stealing;
		GUISheetItemDetail.Hide();
		Skill skill = Character.GetSkill(Skill.Type.Stealing);
		// The first difficulty input is 11 minus the stealing skill level, so level 3 gives 8, and
		// it is combined with the item's stealDiff through GetAvg.
		minigameManager.startMiniGame(skill.GetMasterisDifficulty(), NPCDifficultyDatabase.GetAvg(11  - skill.actualLvl, slots[(int)myIndex].item.stealDiff, 0,0), new CofferMinigameListener(), StringsManager.Get("GUIMinigame_Coffer_StealItem"), MiniGame.GameType.stealing);
		GUIManager.CheckCursor();
	}

	public void StopSteal() {
		actualPhase = ClosetPhase.Choosing;
		minigameManager.Hide();		
		GUISheetItemDetail.Show(slots[(int)NetSyncManagerLocker.minigameSlotIndex].item);
		ChangeIndex(NetSyncManagerLocker.minigameSlotIndex);
		GUIManager.CheckCursor();
	}
	
	public void ActualizeSlotsPlayers() {
		otherPlayersImages.Clear();
		// The first count images become markers, with the local player's using its own sprite and
		// the others the enemy sprite; any remaining images are hidden.
		int count = NetSyncManagerLocker.myLocker.activePlayers.Count;
		for (int i = 0; i < allOtherPlayersImages.Count; i++) {
			if (i < count) {
				if (NetSyncManagerLocker.myLocker.activePlayers[i].isLocalPlayer) {
					allOtherPlayersImages[i].sprite = SpriteDatabase.Instance.syncActiveSlotMySprite;
				} else {
					allOtherPlayersImages[i].sprite = SpriteDatabase.Instance.syncActiveSlotEnemySprite;
				}
				allOtherPlayersImages[i].gameObject.SetActive(true);
				otherPlayersImages.Add(allOtherPlayersImages[i]);
			} else {				
				allOtherPlayersImages[i].gameObject.SetActive(false);
			}
		}
	}
}

/// <summary>
/// Reports the stealing result to the skill system and to the morale check for the item in the
/// stored slot, then sends the matching locker request.
/// </summary>
internal class CofferMinigameListener : MiniGame.OnMiniGameResultListener
{
    public void onMiniGameResult(MiniGame.Result result)
    {
        SkillActions.EndMiniGame(Skill.Type.Stealing, result);
        if (NetSyncManagerLocker.myLocker != null)
            SkillActions.SuccessSteal_MoraleSanction(NetSyncManagerLocker.myLocker.ItemsPosition[NetSyncManagerLocker.minigameSlotIndex], result);
        GUIManager.RaiseGUILayoutChangedEvent();
        // Null, neutral and BACK cancel the steal, bad closes the locker when it has a lock and
        // then closes every GUI, and good and excellent call Action_WantStopSteal.
        switch (result)
        {
            case MiniGame.Result.Null:
            case MiniGame.Result.neutral:
            case MiniGame.Result.BACK:
                NetSyncManagerLocker.Instance.Action_WantCancelSteal();
                break;
            case MiniGame.Result.bad:
                if (NetSyncManagerLocker.myLocker.myLock != null) NetSyncManagerLocker.Instance.Action_WantCloseLocker(true, true);
                GUIManager.PermanentCloseAll();
                break;
            case MiniGame.Result.good:
            case MiniGame.Result.excellent:
                NetSyncManagerLocker.Instance.Action_WantStopSteal();
                break;
        }
    }
}
