using UnityEngine;

/// <summary>
/// Area of a window that takes the gamepad and keyboard selection. GUISheetSelectableManager
/// deselects the previous area and selects the next one; the directions name the neighbour that
/// the selection moves to, or null where it stays.
/// </summary>
public abstract class IGUISheetSelectableArea : MonoBehaviour
{
	public abstract void Select(int _index);

	public abstract void Deselect();

	public abstract bool GetSelected();

	public abstract int GetSelectedIndex();

	/// <summary>
	/// Whether leaving the area with the pointer releases its highlighted element.
	/// </summary>
	public abstract bool CanPointExit();

	public abstract IGUISheetSelectableArea OnSelectUp();

	public abstract IGUISheetSelectableArea OnSelectDown();

	public abstract IGUISheetSelectableArea OnSelectLeft();

	public abstract IGUISheetSelectableArea OnSelectRight();
}
