/*
 * Holds and draws one cell of the bin grid: its item, hidden cover, garbage and shrapnel look,
 * warning animation and locked dimming. GUIRubBinManager sets its state through the Set methods
 * and CheckLocked. It starts a pick with WantInteractWithSlotA, which plays a short pulse and then
 * asks NetSyncManagerLocker to take the item by slotID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIRubbinSlot : MonoBehaviour
{
	public enum Press
	{
		A
	}

	[Header("Images")]
	[SerializeField]
	private Image slotImg;

	[SerializeField]
	private Image itemImg;

	[SerializeField]
	private Image rareItemImg;

	[SerializeField]
	private Image blackSlotImg;

	[SerializeField]
	private Image garbageImg;

	[SerializeField]
	private Image shrapnelImg;

	[Header("Sprites")]
	[SerializeField]
	private Sprite slotShrapnelSprite;

	[SerializeField]
	private Sprite slotActiveSprite;

	[SerializeField]
	private Sprite garbageShrapnelSprite;

	[SerializeField]
	private Sprite garbageSprite;

	/// <summary>
	/// Stays -1 until SetRubBin assigns the grid index; this is the value sent when taking the
	/// item.
	/// </summary>
	public int slotID = -1;

	public bool isSchrapnel;

	public bool isGarbage;

	public bool isHide = true;

	public bool isWarning;

	public Animator anim;

	public BaseItem item;

	public Press actualPress;

	private int howMuchStep;

	public bool inAnimation;

	public bool isLocked;

	[Header("Count")]
	public TextMeshProUGUI tmp_Count;

	public Image img_Count;

	/// <summary>
	/// The shrapnel flag is set before the item because SetItem ignores items on shrapnel slots;
	/// garbage is set after it because SetItem(null) clears garbage.
	/// </summary>
	public void Set(BaseItem _item, bool _isHide, bool _isShrapnel, bool _isGarbage, bool _isWarning, int _slotID)
	{
		slotID = _slotID;
		SetSchrapnel(_isShrapnel);
		SetItem(_item);
		SetHide(_isHide);
		SetGarbage(_isGarbage);
		SetWarning(_isWarning);
		CheckLocked();
	}

	public void SetItem(BaseItem _item)
	{
		if (_item != null)
		{
			// On a shrapnel slot a non-null item is ignored and the previous item field is kept.
			if (!isSchrapnel)
			{
				item = _item;
				itemImg.sprite = item.icon;
				rareItemImg.sprite = SpriteDatabase.Empty;
				if (_item.buffetGame)
				{
					itemImg.sprite = SpriteDatabase.Instance.itemDetailBuffetGame;
					tmp_Count.text = string.Empty;
					img_Count.gameObject.SetActive(value: false);
				}
				else
				{
					// The stack count is shown only above 1, so a single item has no badge.
					tmp_Count.text = ((item.actualStockCount <= 1) ? string.Empty : item.actualStockCount.ToString());
					img_Count.gameObject.SetActive(item.actualStockCount > 1);
				}
			}
		}
		else
		{
			item = null;
			itemImg.sprite = SpriteDatabase.Empty;
			rareItemImg.sprite = SpriteDatabase.Empty;
			tmp_Count.text = string.Empty;
			img_Count.gameObject.SetActive(value: false);
			SetGarbage(_isGarbage: false);
		}
	}

	public void SetHide(bool _isHide)
	{
		isHide = _isHide;
		if (isHide)
		{
			blackSlotImg.gameObject.SetActive(value: true);
		}
		else
		{
			blackSlotImg.gameObject.SetActive(value: false);
		}
	}

	public void SetSchrapnel(bool _isSchrapnel)
	{
		isSchrapnel = _isSchrapnel;
		if (isSchrapnel)
		{
			garbageImg.sprite = garbageShrapnelSprite;
			slotImg.sprite = slotShrapnelSprite;
			tmp_Count.text = string.Empty;
			img_Count.gameObject.SetActive(value: false);
		}
		else
		{
			garbageImg.sprite = garbageSprite;
			slotImg.sprite = slotActiveSprite;
		}
	}

	public void SetGarbage(bool _isGarbage)
	{
		isGarbage = _isGarbage;
		if (isGarbage)
		{
			garbageImg.gameObject.SetActive(value: true);
			itemImg.gameObject.SetActive(value: false);
			rareItemImg.gameObject.SetActive(value: false);
			slotImg.sprite = slotShrapnelSprite;
			tmp_Count.text = string.Empty;
			img_Count.gameObject.SetActive(value: false);
		}
		else
		{
			garbageImg.gameObject.SetActive(value: false);
			itemImg.gameObject.SetActive(value: true);
			rareItemImg.gameObject.SetActive(value: true);
		}
	}

	public void ShowItem(bool isLocalPlayer)
	{
		// A local reveal of shrapnel costs a small hit; the manager applies the big hit after a
		// failed minigame.
		SetHide(_isHide: false);
		if (isSchrapnel)
		{
			anim.SetTrigger("AnimFoundShrapnel");
			if (isLocalPlayer)
			{
				Character.UseShrapnel(this, isBig: false);
			}
		}
	}

	public void TakeItem()
	{
		if (!isGarbage)
		{
			SetItem(null);
		}
	}

	internal void SetWarning(bool _isWarning)
	{
		// The warning animation plays only when the warning turns on for hidden shrapnel; revealed
		// shrapnel replays its found animation on every call.
		if (!isWarning && _isWarning && isHide && isSchrapnel)
		{
			anim.SetTrigger("AnimShowWarning");
		}
		else if (!isHide && isSchrapnel)
		{
			anim.SetTrigger("AnimFoundShrapnel");
		}
		isWarning = _isWarning;
	}

	private void WantInteractWithSlot(Press act)
	{
		inAnimation = true;
		actualPress = act;
		howMuchStep = 0;
		StartCoroutine(Animate());
	}

	public void WantInteractWithSlotA()
	{
		WantInteractWithSlot(Press.A);
	}

	public IEnumerator Animate()
	{
		// Runs in two steps 0.05 s apart: step 1 enlarges the slot and restarts the coroutine, and
		// step 2 restores the scale and sends the take request, about 0.1 s after the press.
		yield return new WaitForSeconds(0.05f);
		inAnimation = true;
		howMuchStep++;
		switch (howMuchStep)
		{
		case 1:
			base.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
			StartCoroutine(Animate());
			break;
		default:
		{
			base.transform.localScale = Vector3.one;
			Press press = actualPress;
			if (press == Press.A)
			{
				ActionAfterPressA();
			}
			howMuchStep = 0;
			break;
		}
		}
	}

	private void ActionAfterPressA()
	{
		NetSyncManagerLocker.Instance.Action_WantTakeItem((uint)slotID);
		inAnimation = false;
	}

	public void CheckLocked()
	{
		// Lock state is read from myLocker.lockedSlots by slotID; with no locker the slot counts
		// as unlocked.
		if (NetSyncManagerLocker.myLocker != null && NetSyncManagerLocker.myLocker.lockedSlots.Contains((uint)slotID))
		{
			Lock(_isLock: true);
			isLocked = true;
		}
		else
		{
			Lock(_isLock: false);
			isLocked = false;
		}
	}

	public bool IsInteractiveWithPressA()
	{
		return !isLocked && GUIManager.GUIRubBin.actualPhase == GUIRubBinManager.RubbinPhase.Choosing;
	}

	public void Lock(bool _isLock)
	{
		if (_isLock)
		{
			// Locking only halves the item image's alpha; input is blocked through the isLocked
			// flag.
			SetOpacity(0.5f);
		}
		else
		{
			SetOpacity(1f);
		}
	}

	public void SetOpacity(float opac)
	{
		itemImg.color = new Color(1f, 1f, 1f, opac);
	}
}
