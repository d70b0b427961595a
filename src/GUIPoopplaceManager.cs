/*
 * Runs a poop-place screen in two modes. In Normal mode the player picks an entry from a scroll
 * list: an empty "no item" entry followed by fixed item IDs. In InPoop mode each frame advances a
 * timer, applies parameter changes for every completed interval and updates a slider and label.
 * SetPoopplace builds the list and availability flags, StartPoopGUI switches to InPoop, and
 * EndPoopGUI or the close overrides return to Normal or close the screen. Closing frees the
 * networked place through NetSyncManagerPoop. The running timer and the chosen item ID live on
 * Character.Instance, so Character's StartPoop and EndPoop share that state with this screen.
 */
using System;
using System.Collections.Generic;

using Game;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIPoopplaceManager : BaseGUIManager
{
    public GUIPoopplace_ScrollList scrollList;
    /// <summary>
    /// Static and built once, then reused by later openings. Index 0 is null, meaning "poop without
    /// an item". The next entries follow USABLE_ITEM_IDS in order, so slot index i shows
    /// usableItems[i].
    /// </summary>
    public static List<BaseItem> usableItems;
    /// <summary>
    /// Parallel to usableItems and filled by ActualizeSlots. An entry is true when that slot may
    /// start a poop, which covers the empty slot and any item the character holds.
    /// </summary>
    public static bool[] hasUsedItem;

    public enum PoopStatus
    {
        Normal,
        InPoop,
    }
    public PoopStatus myPoopStatus;

    /// <summary>
    /// Order sets slot order after the empty slot. 377 is also tested in Update to choose the
    /// morale change.
    /// </summary>
    public static List<UInt32> USABLE_ITEM_IDS = new List<UInt32>(new UInt32[] { 376, 377 });
    /// <summary>
    /// Filled in SetPoopplace and shown on the first line of the in-poop label.
    /// </summary>
    public string strPooping = string.Empty;
    /// <summary>
    /// -1 means no slot tracked yet. It is reset on every SetPoopplace.
    /// </summary>
    public int lastSelectedIndex = -1;

    public GameObject normalGO;

    public TextMeshProUGUI tmp_TitlePoopplace;

    #region InRestGUI
    [HeaderAttribute("InRestProperties")]
    public GameObject poopGO;
    public Animator poopAnim;
    public ImageSlider imgSliderPoop;
    public TextMeshProUGUI tmp_Poop;
    #endregion

    #region HelpPosition
    [HeaderAttribute("HelpPosition")] public HelpPosition helpPosition;
    public HelpPosition helpPositionInPoop;
    #endregion

    #region Update
    void Update()
    {
        BaseUpdate();

        // Nothing below runs, including the timer, while the screen is not focused.
        if (isFocused)
        {
            if (myPoopStatus == PoopStatus.Normal)
            {
                //je kurzor na novem predmetu?
                if (lastSelectedIndex != scrollList.selectedSlotIndex)
                {
                    lastSelectedIndex = scrollList.selectedSlotIndex;
                }


                if (KeyManager.GetButtonDown("Cancel", "close", WantCloseGUI))
                {
                    WantCloseGUI();
                }

                //manageInput - acion a bar in itemslot and change between itemslot a bar
                if (scrollList.selectedSlot != null && hasUsedItem[scrollList.selectedSlotIndex])
                {
                    if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Poop_startPoop", OnClickeHelp_StartPoop))
                    {
                        OnClickeHelp_StartPoop();
                    }
                }
            }
            else
            {
                // The timer grows in seconds of frame time, on the shared Character state.
                Character.Instance.poopCountActual_RS += Time.deltaTime;

                // A cold stage of 1 ends the poop before the interval check, so that frame gives
                // no interval reward.
                if (Character.Instance.warm.actualStage == 1)
                {
                    BigNotificationManager.ShowText("BigNotif_Poop_ColdWakeUp", StringsManager.Get("BigNotif_Poop_ColdWakeUp"));
                    Character.Instance.EndPoop(false);
                    return;
                }

                // One completed interval: animation, greatneed change, then smell when no item was
                // used (ID 0) or morale for item 377; item 376 gets neither extra change. The
                // timer is set to 0 instead of having the interval subtracted, so overshoot is
                // dropped: with a default of 5 and an actual of 5.3, the next interval starts from
                // 0.
                if (Character.Instance.poopCountActual_RS >= Character.Instance.poopCountDefault_RS)
                {
                    poopAnim.SetTrigger("MakePoop");

                    var greatNeedVal = GameConfiguration.goldenConfig.poopGreatNeed_ChangeForInterval;
                    Character.Instance.greatneed.ChangeBaseValue(greatNeedVal, true);


                    if (Character.Instance.usedPoopItemID == 0u)
                        Character.Instance.smell.ChangeBaseValue(GameConfiguration.goldenConfig.poopSmell_ChangeForInterval, true);
                    else if (Character.Instance.usedPoopItemID == 377u)
                        Character.Instance.morale.ChangeBaseValue(GameConfiguration.goldenConfig.poopMorale_ChangeForInterval, true);

                    Character.Instance.poopCountActual_RS = 0f;
                    // Greatneed at or below zero finishes the poop after that interval's changes.
                    if (Character.Instance.greatneed.GetValue() <= 0f)
                    {
                        Character.Instance.EndPoop(false);
                        return;
                    }
                }

                // Fraction of the interval done, for example 2.5 / 5 = 0.5.
                imgSliderPoop.SetSliderValue(Character.Instance.poopCountActual_RS / Character.Instance.poopCountDefault_RS);

                //vstuje player
                if (KeyManager.GetButtonDown("Cancel", "poopCancel", OnClickeHelp_EndPoop))
                {
                    OnClickeHelp_EndPoop();
                    return;
                }

                // Second line shows greatneed truncated to an int, so 7.9 shows as 7.
                tmp_Poop.text = strPooping + "\n" + (int)Character.Instance.greatneed.GetValue();

                // Multiplying by frame time makes the config value a per-second rate.
                var warmVal = GameConfiguration.goldenConfig.poopWarmDecreaseFor1RS * Time.deltaTime;
                Character.Instance.warm.ChangeBaseValue(warmVal, false);
            }
        }
    }

    private void OnClickeHelp_StartPoop()
    {
        Character.Instance.StartPoop(scrollList.selectedSlot.item);
    }

    private void OnClickeHelp_EndPoop()
    {
        Character.Instance.EndPoop(false);
    }
    #endregion

    /// <summary>
    /// When wantPoopNow is true, only the in-poop panel is shown: no list is built and myPoopStatus
    /// is left as it was. Otherwise the slots are loaded and refreshed and the screen opens in
    /// Normal mode.
    /// </summary>
    public void SetPoopplace(bool wantPoopNow)
    {
        strPooping = StringsManager.Get("GUIPoop_InPoop_Load");
        Init();
        if (!wantPoopNow)
        {
            scrollList.Load();

            lastSelectedIndex = -1;
            // The static list is built only when it is missing or empty.
            if (usableItems == null || usableItems.Count == 0)
            {
                usableItems = new List<BaseItem>();

                usableItems.Add(null);
                for (var i = 0; i < USABLE_ITEM_IDS.Count; i++)
                {
                    usableItems.Add(ItemDatabase.GetItem(USABLE_ITEM_IDS[i], 1));
                }
            }
            // Must come after usableItems exists, because ActualizeSlots indexes it.
            scrollList.ActualizeSlots(out hasUsedItem);
            myPoopStatus = PoopStatus.Normal;
            tmp_TitlePoopplace.text = StringsManager.Get("GUIPoopplace_Title");
            normalGO.SetActive(true);
            poopGO.SetActive(false);
            gameObject.SetActive(true);
        }
        else
        {
            normalGO.SetActive(false);
            poopGO.SetActive(true);
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Opens the screen through GUIManager first if it is not active, then switches to InPoop with
    /// the slider at 0 and the in-poop help position.
    /// </summary>
    internal void StartPoopGUI()
    {
        if (!isActive)
        {
            GUIManager.CreateGUIPoopplace(null);
        }

        myPoopStatus = PoopStatus.InPoop;
        imgSliderPoop.SetSliderValue(0f);
        normalGO.SetActive(false);
        poopGO.SetActive(true);
        HelpManager.SetPosition(helpPositionInPoop);
    }

    /// <summary>
    /// isPermanent closes immediately; otherwise the close goes through WantCloseGUI.
    /// </summary>
    public void EndPoopGUI(bool isPermanent)
    {
        myPoopStatus = PoopStatus.Normal;
        if (isPermanent)
        {
            CloseGUI();
        }
        else
        {
            WantCloseGUI();
        }
    }

    #region Close
    /// <summary>
    /// Sets the shared poop place back to Free and clears the local reference before the GUI itself
    /// closes.
    /// </summary>
    public override void CloseGUI()
    {
        NetSyncManagerPoop.Instance.Action_ChangeStatus(NetSyncManagerPoop.myPoop, NetSyncManagerPoop.PoopStatus.Free);
        NetSyncManagerPoop.myPoop = null;

        GUIManager.CloseGUIPoopplace();
        BaseCloseGUI();
    }

    public void Load()
    {
    }

    /// <summary>
    /// Help position follows the current mode.
    /// </summary>
    public override HelpPosition GetHelpPosition()
    {
        if (myPoopStatus == PoopStatus.Normal)
            return helpPosition;
        return helpPositionInPoop;
    }

    /// <summary>
    /// In InPoop the end goes through Character.EndPoop(true) instead of closing directly here.
    /// </summary>
    public override void PermanentCloseGUI()
    {
        if (myPoopStatus == PoopStatus.Normal)
        {
            CloseGUI();
        }
        else //endpoop
        {
            Character.Instance.EndPoop(true);
        }
    }
    #endregion
}
