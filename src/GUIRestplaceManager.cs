/*
 * Drives a rest screen with two modes. In Normal mode it shows a scroll list of sleeping-bag
 * choices, where index 0 is a null "no bag" entry, shows the selected entry's rest and warmth
 * bonuses, and starts a rest on confirm. In InSleep mode it advances the character's sleep
 * counter, freshness and warmth every frame and shows progress on three level bars.
 * SetRestplace(false) must run before the list is used, because it fills the static sleepingBags
 * list and hasSleepingBag array that the scroll list and slots read by index. StartRestGUI and
 * EndRestGUI switch modes, and closing frees the current rest place through NetSyncManagerRest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class GUIRestplaceManager : BaseGUIManager
{
	
	public GUIRestplace_ScrollList scrollList;

    /// <summary>
    /// Item ids loaded into sleepingBags after the leading null entry, so list index i+1 holds the
    /// bag for SLEEPING_BAG_IDS[i].
    /// </summary>
    public static uint[] SLEEPING_BAG_IDS = new uint[] { 115, 116, 295, 316 };
    /// <summary>
    /// Static and built once: index 0 is null and stands for resting without a bag. Its indexes
    /// match the scroll list's slot indexes.
    /// </summary>
    public static List<SleepingBag> sleepingBags;
	public enum RestStatus
	{
		Normal,
		InSleep
	}
	public RestStatus myRestStatus;

	public TextMeshProUGUI tmp_TitleRestplace;
	public TextMeshProUGUI tmp_BonusSleepingBag;
	public TextMeshProUGUI tmp_RestBonus_Title;
	public TextMeshProUGUI tmp_RestBonus_Value;
	public TextMeshProUGUI tmp_WarmBonus_Title;
	public TextMeshProUGUI tmp_WarmBonus_Value;
	public TextMeshProUGUI tmp_CountUsed_Title;
	public TextMeshProUGUI tmp_CountUsed_Value;
	public TextMeshProUGUI tmp_BonusTitle;
	public TextMeshProUGUI tmp_buffName;
	public Image buffIcon;

	public GameObject normalGO;
	public string strResting = string.Empty;
	
	/// <summary>
	/// One flag per sleepingBags entry saying whether that entry can be picked; filled by
	/// scrollList.ActualizeSlots, and index 0 is always true.
	/// </summary>
	public static bool[] hasSleepingBag;


	
	
	[Header("InRestProperties")]
	public Image imgLvl1;
	public Image imgLvl2;
	public Image imgLvl3;
	
	public ImageSlider imgSliderLvl1;
	public ImageSlider imgSliderLvl2;
	public ImageSlider imgSliderLvl3;

	public TextMeshProUGUI tmp_Lvl1;
	public TextMeshProUGUI tmp_Lvl2;
	public TextMeshProUGUI tmp_Lvl3;
	
	public Color lvlColorAvaliable;
	public Color lvlColorNormal;

	public TextMeshProUGUI tmp_Rested;
	public GameObject restGO;
	/// <summary>
	/// Last whole rest level drawn, from 0 to 3; -1 forces the next InSleep frame to redraw the
	/// level images and colors.
	/// </summary>
	public int lastVal = -1;

	
	/// <summary>
	/// index must be a valid index into sleepingBags; the null entry at index 0 shows dashes
	/// instead of bonuses.
	/// </summary>
	public void ShowInfo(int index)
	{
		SleepingBag sleepBag = sleepingBags[index];
		if (sleepBag == null)
		{
			tmp_RestBonus_Value.text = "-";
			tmp_WarmBonus_Value.text = "-";
		}
		else
		{
			tmp_RestBonus_Value.text = "+"+ sleepBag.restBonus + "%";
			tmp_WarmBonus_Value.text = "+"+ sleepBag.warmBonus;
		}
	}



	/// <summary>
	/// Starts at -1 so the first Normal frame after SetRestplace refreshes the bonus panel.
	/// </summary>
	public int lastSelectedIndex = -1;
	private void Update()
	{
		BaseUpdate ();

		if (isFocused)
		{
			if (myRestStatus == RestStatus.Normal)
			{
				if (lastSelectedIndex != scrollList.selectedSlotIndex)
				{
					lastSelectedIndex = scrollList.selectedSlotIndex;
					ShowInfo(lastSelectedIndex);
				}
				if (KeyManager.GetButtonDown ("Cancel","close", this.WantCloseGUI))
				{
		           this.WantCloseGUI();
				}
				
               // A rest starts only when a slot is selected and its entry is flagged usable in
               // hasSleepingBag.
               if (scrollList.selectedSlot != null && hasSleepingBag[scrollList.selectedSlotIndex])
				{
					if (KeyManager.GetButtonDown ("GUISheetSlotPressA", "Rest_startRest", this.OnClickeHelp_StartRest))
					{
						OnClickeHelp_StartRest();

					}

				}
				
				return;
			}
			else
			{
				// Progress in thirds of the default sleep count: actual 50 of default 100 gives
				// 150 / 100 = 1.5, so level 1 is reached and the second bar is half filled.
				float restActualVal = Character.Instance.sleepCountActual_RS * 3 / Character.Instance.sleepCountDefault_RS;
				
				if ((int)restActualVal != lastVal)
				{
					lastVal = (int)restActualVal;
					imgLvl1.gameObject.SetActive (lastVal > 0);
					imgLvl2.gameObject.SetActive (lastVal > 1);
					imgLvl3.gameObject.SetActive (lastVal > 2);
					
					tmp_Lvl1.color = lastVal > 0 ?  this.lvlColorAvaliable : this.lvlColorNormal;
					tmp_Lvl2.color = lastVal > 1 ? this.lvlColorAvaliable : this.lvlColorNormal;
					tmp_Lvl3.color = lastVal > 2 ? this.lvlColorAvaliable : this.lvlColorNormal;
				}
				
				// Each bar gets the value reduced by one per level, so 1.5 gives 1.5, 0.5 and -0.5
				// to bars 1, 2 and 3.
				imgSliderLvl1.SetSliderValue (restActualVal);
				restActualVal -= 1;
				imgSliderLvl2.SetSliderValue (restActualVal);	
				restActualVal -= 1;
				imgSliderLvl3.SetSliderValue (restActualVal);	


				// The rest ends by itself when all three levels are reached or warmth reaches
				// stage 1. The cold case also shows a wake-up notification, and EndRest gets the
				// reached level.
				if (lastVal == 3 || Character.Instance.warm.actualStage == 1)
				{
					if (Character.Instance.warm.actualStage == 1)
					{
						BigNotificationManager.ShowText("BigNotif_Rest_ColdWakeUp", StringsManager.Get ("BigNotif_Rest_ColdWakeUp"));
					}

					Character.Instance.EndRest(lastVal, false);
					return;
				}
				else if (KeyManager.GetButtonDown ("Cancel", "restCancel", OnClickeHelp_EndRest))
				{
					OnClickeHelp_EndRest();
					return;
				}
				
				// Freshness is truncated to a whole number and shown out of 100.
				tmp_Rested.text = strResting + "\n" + ((int)Character.Instance.freshness.GetValue()).ToString () + "/100";
				
				// Per-frame effects: warmth changes by inSleep_decreaseWarmEverySec per second,
				// the sleep counter grows by elapsed seconds, and freshness rises so that one full
				// default sleep count adds 100. With a default of 200, that is 0.5 per second.
				Character.Instance.warm.ChangeBaseValue(Character.Instance.inSleep_decreaseWarmEverySec * Time.deltaTime,false);
				Character.Instance.sleepCountActual_RS += Time.deltaTime;
				Character.Instance.freshness.ChangeBaseValue(100f / Character.Instance.sleepCountDefault_RS * Time.deltaTime, false);
			}
		}
	}

	private void OnClickeHelp_StartRest()
	{
		Character.Instance.StartRest((SleepingBag)scrollList.selectedSlot.item);
	}

	private void OnClickeHelp_EndRest()
	{
		Character.Instance.EndRest(lastVal, false);
	}

	/// <summary>
	/// With wantRestNow true it only switches to the rest panel and shows the GUI, without
	/// reloading slots or texts.
	/// </summary>
	public void SetRestplace(bool wantRestNow)
	{
		Init () ;
		strResting = StringsManager.Get ("GUIRestplace_Resting");
		
		if (!wantRestNow)
		{
			scrollList.Load ();
			lastSelectedIndex = -1;

			// The bag list is built only on the first call; later calls reuse the static list.
			if (sleepingBags == null || sleepingBags.Count == 0)
			{
                sleepingBags = new List<SleepingBag>();
                sleepingBags.Add(null);
                for (int i = 0; i < SLEEPING_BAG_IDS.Length; i++)
                {
                    sleepingBags.Add(ItemDatabase.GetItem(SLEEPING_BAG_IDS[i], 1) as SleepingBag);
                }
			}
			// Must follow the list construction, because ActualizeSlots sizes its flag array from
			// sleepingBags.
			scrollList.ActualizeSlots(out hasSleepingBag);
			
			myRestStatus = RestStatus.Normal;

			tmp_TitleRestplace.text = Character.myHideout != null ? StringsManager.Get ("GUIRestplace_TitleHO") : StringsManager.Get("GUIRestplace_TitleNormal");
			tmp_BonusSleepingBag.text = StringsManager.Get ("GUIRestplace_BonusSleepingBag");
			tmp_RestBonus_Title.text = StringsManager.Get ("GUIItemDetail_SleepingBag_Sleep_speed");
			tmp_WarmBonus_Title.text = StringsManager.Get ("GUIItemDetail_SleepingBag_Sleep_warmBonus");
			
			// Index 0 is the null entry, so the panel opens with dashes, matching the Select(0)
			// done in ActualizeSlots.
			ShowInfo (0);

			tmp_BonusTitle.text = StringsManager.Get ("GUIRestplace_TitleBonus");
			// NetSyncManagerRest.myRest is read without a null check, so it must be set before
			// SetRestplace(false).
			var rsb = NetSyncManagerRest.myRest;
			buffIcon.sprite = SpriteDatabase.GetBuffIcon(rsb.GetBuffType().ToString());
			tmp_buffName.text = Character.GetBuff(rsb.GetBuffType()).title;

			normalGO.SetActive (true);
			restGO.SetActive (false);

			this.gameObject.SetActive (true);
		}
		else
		{
			normalGO.SetActive (false);
			restGO.SetActive (true);

			this.gameObject.SetActive (true);
		}
	}
	
	/// <summary>
	/// Creates the GUI if it isn't active, then switches to InSleep; resetting lastVal forces the
	/// level display to redraw.
	/// </summary>
	internal void StartRestGUI()
	{
		if (!isActive)
		{
			GUIManager.CreateGUIRestplace (null);
		}

		lastVal = -1;
		
		this.myRestStatus = RestStatus.InSleep;
		
		normalGO.SetActive (false);
		restGO.SetActive (true);


		HelpManager.SetPosition (helpPositionInRest);
	}
	
	/// <summary>
	/// isPermanent chooses an immediate CloseGUI over WantCloseGUI.
	/// </summary>
	public void EndRestGUI(bool isPermanent)
	{
		this.myRestStatus = RestStatus.Normal;
		
		if (isPermanent)
		{
			CloseGUI ();
		}
		else
		{
			WantCloseGUI();
		}
	}

	[Header("HelpPosition")]
	public HelpPosition helpPosition;
	public HelpPosition helpPositionInRest;
	
	
	/// <summary>
	/// Frees the held rest place over the network before clearing the reference and closing.
	/// </summary>
	public override void CloseGUI()
	{
		if (NetSyncManagerRest.myRest != null)
		{
			NetSyncManagerRest.Instance.Action_ChangeStatus (NetSyncManagerRest.myRest, NetSyncManagerRest.RestStatus.Free);
		}
		NetSyncManagerRest.myRest = null;
		GUIManager.CloseGUIRestplace();
		
		BaseCloseGUI ();
	}
	
	public void Load()
	{
		
	}

	public override HelpPosition GetHelpPosition()
	{
		if (this.myRestStatus == RestStatus.Normal)
		{
			return helpPosition;
		}
		else
		{
			return helpPositionInRest;
		}
	}
	
	/// <summary>
	/// In InSleep mode it ends the rest with the permanent flag set instead of closing directly.
	/// </summary>
	public override void PermanentCloseGUI ()
	{
		if (myRestStatus == RestStatus.Normal)
		{
			CloseGUI();
		}
		else
		{
			Character.Instance.EndRest(lastVal, true);
		}
	}
}
