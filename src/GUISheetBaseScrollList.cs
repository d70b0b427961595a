/*
 * Base for a vertical list of elements driven by the vertical axis, the scroll wheel and clicks.
 * MyUpdate runs each frame in a fixed order: wheel scrolling, then axis movement, then the active
 * element's own update. Axis movement steps one element at a time and stops at both ends. A held
 * axis repeats after a delay that changes with each step, while clicks jump straight to an
 * element. Every change of selection goes through ChooseElement, which updates highlights, scrolls
 * the row into view and notifies the subclass through OnChooseElement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class GUISheetBaseScrollList : IGUISheetSelectableArea
{
	[HideInInspector]
	public bool isSelected;

	public GUIScrollbar scrollBar;

	public Text txtEmpty;

	public VerticalLayoutGroup elementGrid;

	public int diameter;

	public int defaultSlotIndex;

	[Header("ActualValues")]
	public List<GUISheetBaseScrollListElement> elements;

	public GUISheetBaseScrollListElement activeElement;

	public int activeElementIndex;

	public bool isOnEnter;

	public int stepHolding;

	public bool isInMove;

	public string keyForEmpty = "GUISheet_ScrollList_empty";

	public override bool GetSelected()
	{
		return this.isSelected;
	}

	public override int GetSelectedIndex()
	{
		return this.activeElementIndex;
	}

	/// <summary>
	/// All four directions return null and CanPointExit is false, so selection cannot leave the
	/// list through these hooks.
	/// </summary>
	public override IGUISheetSelectableArea OnSelectDown()
	{
		return null;
	}

	public override IGUISheetSelectableArea OnSelectUp()
	{
		return null;
	}

	public override IGUISheetSelectableArea OnSelectLeft()
	{
		return null;
	}

	public override IGUISheetSelectableArea OnSelectRight()
	{
		return null;
	}

	public override bool CanPointExit()
	{
		return false;
	}

	public abstract void OnChooseElement();

	public abstract void Load(IScrollData[] infs);

	protected void FixedUpdateMove()
	{
		if (this.isSelected)
		{
			if (!this.IsEmpty())
			{
				if (!this.isInMove)
				{
					float multipleAxis = KeyManager.GetMultipleAxis("GUIScrollListVertical", 2);
					this.txtEmpty.text = string.Empty;
					// Releasing the axis resets the repeat count, so the next press starts again
					// from the first step's delay.
					if (Mathf.Abs(multipleAxis) < GUIManager.MovingSensitivity)
					{
						this.stepHolding = 0;
						return;
					}
					// A positive axis moves to the previous element and a negative one to the
					// next.
					if (multipleAxis > GUIManager.MovingSensitivity)
					{
						this.ChoosePreviousElement();
					}
					else if (multipleAxis < -GUIManager.MovingSensitivity)
					{
						this.ChooseNextElement();
					}
				}
			}
			else
			{
				this.txtEmpty.text = StringsManager.Get(this.keyForEmpty);
			}
		}
		else
		{
			this.txtEmpty.text = string.Empty;
		}
	}

	protected void UpdateScroll()
	{
		if (!this.scrollBar.isScrollable)
		{
			return;
		}
		if (this.isOnEnter)
		{
			// The cast keeps only whole wheel steps: 1 reveals the row above the first visible
			// row, and -1 the row below the last.
			int num = (int)KeyManager.GetAxis("GUISheetScrollWheel");
			if (num == 1)
			{
				this.scrollBar.CheckViewedRows(this.scrollBar.viewedRows[0] - num);
			}
			else if (num == -1)
			{
				this.scrollBar.CheckViewedRows(this.scrollBar.viewedRows[this.scrollBar.viewedRows.Count - 1] - num);
			}
		}
	}

	protected void ActiveElementUpdate()
	{
		if (this.isSelected && this.activeElement != null)
		{
			this.activeElement.MyUpdate();
		}
	}

	protected void MyUpdate()
	{
		this.UpdateScroll();
		this.FixedUpdateMove();
		this.ActiveElementUpdate();
	}

	protected void ChooseNextElement()
	{
		this.ChooseElement(1);
		this.stepHolding++;
		// The delay is DefaultMoveDelay raised to the number of steps held; if it were 0.5, the
		// waits would be 0.5 s, then 0.25 s, then 0.125 s. Once the delay falls under one frame,
		// no wait starts and the list moves every frame.
		float num = Mathf.Pow(GUIManager.DefaultMoveDelay, (float)this.stepHolding);
		if (num > Time.deltaTime)
		{
			base.StartCoroutine(this.WaitForDelay(num));
		}
	}

	protected void ChoosePreviousElement()
	{
		this.ChooseElement(-1);
		this.stepHolding++;
		float num = Mathf.Pow(GUIManager.DefaultMoveDelay, (float)this.stepHolding);
		if (num > Time.deltaTime)
		{
			base.StartCoroutine(this.WaitForDelay(num));
		}
	}

	public bool ChooseElement(int sign)
	{
		if (sign == 0)
		{
			return false;
		}
		// An empty list clears the selection and hides the scroll bar, but still notifies the
		// subclass.
		if (this.elements.Count == 0)
		{
			this.activeElement = null;
			if (this.scrollBar != null)
			{
				this.scrollBar.gameObject.SetActive(false);
			}
			this.OnChooseElement();
			return true;
		}
		// There is no wrap-around: with 5 elements at index 4, a step of +1 clamps back to 4.
		this.ClampValues(this.activeElementIndex, sign);
		if (this.scrollBar != null)
		{
			this.scrollBar.CheckViewedRows(this.activeElementIndex);
		}
		this.ChooseElement();
		return true;
	}

	protected void ChooseElement()
	{
		if (this.activeElement != null)
		{
			this.activeElement.SetSelected(false);
		}
		// Index -1 clears the active element without calling OnChooseElement.
		if (this.activeElementIndex == -1)
		{
			this.activeElement = null;
		}
		else
		{
			this.activeElement = this.elements[this.activeElementIndex];
			this.activeElement.SetSelected(true);
			if (this.scrollBar != null)
			{
				this.scrollBar.CheckViewedRows(this.activeElementIndex);
			}
			this.OnChooseElement();
		}
	}

	public void ChooseElementOnClick(GUISheetBaseScrollListElement element)
	{
		this.activeElementIndex = this.elements.IndexOf(element);
		// An element not in the list gives IndexOf -1, which the clamp raises to 0 when the list
		// is not empty.
		this.ClampValues(this.activeElementIndex, 0);
		if (this.scrollBar != null)
		{
			this.scrollBar.CheckViewedRows(this.activeElementIndex);
		}
		this.ChooseElement();
	}

	public void ClampValues(int oldIndex, int delta)
	{
		int num = oldIndex + delta;
		this.activeElementIndex = Mathf.Clamp(num, 0, this.elements.Count - 1);
	}

	public bool IsEmpty()
	{
		return this.elements.Count == 0;
	}

	protected IEnumerator WaitForDelay(float waitTime)
	{
		// isInMove blocks axis movement in FixedUpdateMove until the wait ends.
		this.isInMove = true;
		yield return new WaitForSeconds(waitTime);
		this.isInMove = false;
		yield break;
	}

	private void OnDisable()
	{
		// Deactivating the object stops its coroutines, so WaitForDelay could not clear the flag
		// itself and axis movement would stay blocked.
		this.isInMove = false;
	}
}
