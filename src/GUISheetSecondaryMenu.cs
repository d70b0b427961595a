/*
 * Runs the sub-category strip in one of two modes. With up to three entries, each slot shows one
 * entry and a move only changes which slot is chosen. With more, the five slots form a window
 * centred on slot 2 that wraps around the list. In that mode a move first starts an animation, and
 * once isAnimationEnd turns true, Update calls MoveCategory to shift the slot contents by one.
 * Every move ends by passing the new index to the active primary manager.
 */
using UnityEngine;
using TeamUtility.IO;
using System.Collections.Generic;
using UnityEngine.UI;

public class GUISheetSecondaryMenu : MonoBehaviour
{
	public Animator anim;

	/// <summary>
	/// In scroller mode, slot 2 holds the current entry, slots 1 and 3 its neighbours, and slots 0
	/// and 4 the entries two away.
	/// </summary>
	public const int SLOT_MIDDLE = 2;

	public const int SLOT_VISIBLE_FIRST = 1;

	public const int SLOT_VISIBLE_LAST = 3;

	public const int SLOT_INVISIBLE_FIRST = 0;

	public const int SLOT_INVISIBLE_LAST = 4;

	public List<GUISheetSecondaryMenuSlot> slots;

	/// <summary>
	/// Direction of the pending move, +1 or -1, kept until OnAnimationEnd applies it.
	/// </summary>
	private int sign;

	public bool isInAnimation;

	public Image imgLB;

	public Image imgRB;

	public Transform prefabsMenuScenodarySlot;

	[Header("CantTouchThis")]
	public List<string> dataStrings;

	public int actualCatIndex;

	public GUISheetSecondaryMenuSlot actualSlot;

	public bool isScroller;

	[Header("isScroller")]
	public HorizontalLayoutGroup points;

	public Sprite pointNormalSprite;

	public Transform choosedPointer;

	/// <summary>
	/// Axis input beyond this threshold moves once, and the axis must drop back below it before the
	/// next move.
	/// </summary>
	public float triggerMovingSensitivity;

	public bool isMoved;

	public float time2Animation = 0.1f;

	public bool isAnimationEnd = true;

	public List<Image> pointsImg = new List<Image>();

	public void SetActive(bool _isActive)
	{
		gameObject.SetActive(_isActive);
		if (points != null)
		{
			points.gameObject.SetActive(_isActive);
		}
		if (choosedPointer != null)
		{
			choosedPointer.gameObject.SetActive(_isActive);
		}
	}

	public void InitMenu(List<string> _dataStrings)
	{
		dataStrings = _dataStrings;
		isScroller = dataStrings.Count > 3;
		if (!isScroller)
		{
			// Slots beyond the entry count are hidden, and entry 0 starts out chosen.
			for (int i = 0; i < slots.Count; i++)
			{
				if (i < dataStrings.Count)
				{
					slots[i].Init(dataStrings[i], i);
					slots[i].gameObject.SetActive(true);
					slots[i].SetChoosed(i == 0);
				}
				else
				{
					slots[i].gameObject.SetActive(false);
				}
			}
			actualCatIndex = 0;
			actualSlot = slots[0];
		}
		else
		{
			// Point markers from index 4 up are shown only when an entry exists at that index.
			for (int i = 4; i < pointsImg.Count; i++)
			{
				if (i < dataStrings.Count)
				{
					pointsImg[i].gameObject.SetActive(true);
				}
				else
				{
					pointsImg[i].gameObject.SetActive(false);
				}
			}
			actualCatIndex = 0;
			// Fills the window around entry 0 with wrap-around, so with 5 entries slots 0 to 4
			// show entries 3, 4, 0, 1, 2.
			slots[1].Init(dataStrings[dataStrings.Count - 1], dataStrings.Count - 1);
			slots[1].SetChoosed(false);
			slots[2].Init(dataStrings[0], 0);
			slots[2].SetChoosed(true);
			slots[3].Init(dataStrings[1], 1);
			slots[3].SetChoosed(false);
			int index;
			if (actualCatIndex - 2 < 0)
			{
				index = dataStrings.Count + (actualCatIndex - 2);
			}
			else
			{
				index = actualCatIndex - 2;
			}
			slots[0].Init(dataStrings[index], index);
			slots[0].SetChoosed(false);
			if (actualCatIndex + 2 >= dataStrings.Count)
			{
				index = actualCatIndex + 2 - dataStrings.Count;
			}
			else
			{
				index = actualCatIndex + 2;
			}
			slots[4].Init(dataStrings[index], index);
			slots[4].SetChoosed(false);
			isAnimationEnd = false;
		}
	}

	private void SetDefaultAnchoredPosition()
	{
		RectTransform component = GetComponent<RectTransform>();
		component.anchoredPosition = new Vector2(-130f, component.anchoredPosition.y);
	}

	/// <summary>
	/// Slides the window one step right: slots 0 to 3 copy their right neighbour, and slot 4 gets
	/// the entry two ahead, wrapping past the end. With 5 entries at index 4, slot 4 gets 4 + 2 - 5
	/// = 1.
	/// </summary>
	private void GenerateLast()
	{
		for (int i = 0; i <= 3; i++)
		{
			slots[i].Init(slots[i + 1]);
		}
		int index;
		if (actualCatIndex + 2 >= dataStrings.Count)
		{
			index = actualCatIndex + 2 - dataStrings.Count;
		}
		else
		{
			index = actualCatIndex + 2;
		}
		slots[4].Init(dataStrings[index], index);
	}

	/// <summary>
	/// Mirror of GenerateLast. Slots 1 to 4 take their left neighbour, and slot 0 gets the entry
	/// two behind, wrapping at zero.
	/// </summary>
	private void GenerateFirst()
	{
		for (int i = 4; i > 0; i--)
		{
			slots[i].Init(slots[i - 1]);
		}
		int index;
		if (actualCatIndex - 2 < 0)
		{
			index = dataStrings.Count + (actualCatIndex - 2);
		}
		else
		{
			index = actualCatIndex - 2;
		}
		slots[0].Init(dataStrings[index], index);
	}

	/// <summary>
	/// A zero sign does nothing. In the fixed menu the sign can be any offset: from a slot click,
	/// index 0 with sign 2 chooses slot 2, and a positive step from the last entry wraps to 0.
	/// </summary>
	public void MoveCategory(int sign)
	{
		if (sign == 0)
		{
			return;
		}
		int newIndex;
		if (sign > 0 && actualCatIndex == dataStrings.Count - 1)
		{
			newIndex = 0;
		}
		else if (sign < 0 && actualCatIndex == 0)
		{
			newIndex = dataStrings.Count - 1;
		}
		else
		{
			newIndex = actualCatIndex + sign;
		}
		if (!isScroller)
		{
			if (actualSlot != null)
			{
				actualSlot.SetChoosed(false);
			}
			actualCatIndex = newIndex;
			actualSlot = slots[actualCatIndex];
			actualSlot.SetChoosed(true);
		}
		else
		{
			// Scroller mode steps by one and wraps. Shifted slots copy only their text and ID, so
			// the chosen colours are reset afterwards.
			actualCatIndex += sign;
			if (actualCatIndex >= dataStrings.Count)
			{
				actualCatIndex = 0;
			}
			if (actualCatIndex < 0)
			{
				actualCatIndex = dataStrings.Count - 1;
			}
			if (sign > 0)
			{
				GenerateLast();
				slots[3].SetChoosed(false);
			}
			else
			{
				GenerateFirst();
				slots[1].SetChoosed(false);
			}
			slots[2].SetChoosed(true);
			SetDefaultAnchoredPosition();
			// Moves the pointer onto the point marker for the new index.
			choosedPointer.position = pointsImg[actualCatIndex].transform.position;
		}
		GUIManager.GUISheet.actualManager.SetSecondaryCategory(actualCatIndex);
	}

	private void Update()
	{
		// A pending scroller move is applied only once isAnimationEnd has been set to true.
		if (isInAnimation && isAnimationEnd)
		{
			OnAnimationEnd();
		}
		float axis = InputManager.GetAxis("GUIChooseSecondaryCategory");
		if (isMoved)
		{
			if (Mathf.Abs(axis) < triggerMovingSensitivity)
			{
				isMoved = false;
			}
			return;
		}
		if (axis > triggerMovingSensitivity)
		{
			WantNextCategory();
			isMoved = true;
		}
		if (axis < 0f - triggerMovingSensitivity)
		{
			WantPreviousCategory();
			isMoved = true;
		}
	}

	public void OnAnimationEnd()
	{
		isInAnimation = false;
		isAnimationEnd = false;
		MoveCategory(sign);
	}

	public void StartAnimation()
	{
		isInAnimation = true;
		isAnimationEnd = false;
	}

	public void WantNextCategory()
	{
		sign = 1;
		if (!isScroller)
		{
			MoveCategory(sign);
		}
		else
		{
			// Slot 3 is coloured as chosen right away while the animation plays, but the move
			// itself waits for the animation to end.
			anim.SetTrigger("Next");
			StartAnimation();
			slots[3].SetChoosed(true);
			slots[2].SetChoosed(false);
		}
	}

	public void WantPreviousCategory()
	{
		sign = -1;
		if (!isScroller)
		{
			MoveCategory(sign);
		}
		else
		{
			anim.SetTrigger("Previous");
			StartAnimation();
			slots[1].SetChoosed(true);
			slots[2].SetChoosed(false);
		}
	}
}
