/// <summary>
/// Keeps the one area of the open windows that has the gamepad and keyboard selection. Only one
/// area is selected at a time: selecting another deselects the previous one first.
/// </summary>
public class GUISheetSelectableManager
{
	public static GUISheetSelectableManager Instance = new GUISheetSelectableManager();

	/// <summary>
	/// True while the player moves with keys or a pad, so the selected slot stays highlighted.
	/// With the mouse it is false, and a pointer leaving an area clears the highlight.
	/// </summary>
	public static bool wantShowSelectableSlot;

	public IGUISheetSelectableArea actualSelectableArea;

	/// <summary>
	/// Deselects the current area and selects _newArea at _index; -1 lets the area keep or choose
	/// its own element. A null area only clears the selection (callers pass -50 as its index).
	/// The new area is stored before its Select runs, so an empty area that passes the selection
	/// on to a neighbour is not written back over it.
	/// </summary>
	public static void ChangeSelectedArea(IGUISheetSelectableArea _newArea, int _index = -1)
	{
		IGUISheetSelectableArea oldArea = Instance.actualSelectableArea;
		if (oldArea != null)
		{
			// Most areas clear actualSelectableArea themselves in Deselect.
			oldArea.Deselect();
		}
		Instance.actualSelectableArea = _newArea;
		if (_newArea != null)
		{
			_newArea.Select(_index);
		}
	}

	/// <summary>
	/// The pointer entered a slot: its area becomes the selected one with that slot highlighted.
	/// The area is deselected and reselected only when it changes.
	/// </summary>
	public static void ChangeSelectedAreaOnEnter(GUISheetBaseAreaWithItems _area, Slot _slot)
	{
		if (_area == null)
		{
			return;
		}
		if (Instance.actualSelectableArea != _area)
		{
			if (Instance.actualSelectableArea != null)
			{
				Instance.actualSelectableArea.Deselect();
			}
			Instance.actualSelectableArea = _area;
		}
		_area.SelectOnEnter(_slot);
	}

	/// <summary>
	/// The pointer left _area, or left the windows when _area is null (then the selected area is
	/// meant). With the mouse in use, an area that allows it loses its highlighted slot and the
	/// item detail is emptied; the area itself stays selected.
	/// </summary>
	public static void PointerExitFromSelectableArea(GUISheetBaseAreaWithItems _area)
	{
		if (wantShowSelectableSlot)
		{
			return;
		}
		if (_area == null)
		{
			_area = Instance.actualSelectableArea as GUISheetBaseAreaWithItems;
			if (_area == null)
			{
				return;
			}
		}
		if (_area.CanPointExit())
		{
			_area.PointerExit();
		}
	}
}
