using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One row of a GUISheetBaseScrollList. The list selects rows through SetSelected and drives the
/// selected row's MyUpdate; the row keeps the data it was filled with.
/// </summary>
public abstract class GUISheetBaseScrollListElement : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public Image backgroundImg;

	public Sprite selectedElementSprite;

	public Sprite unactiveElementSprite;

	[Header("CantTouchThis")]
	public GUISheetBaseScrollList myScroll;

	public IScrollData data;

	protected bool _isSelected;

	public bool isSelected
	{
		get { return _isSelected; }
	}

	public abstract void SetData(GUISheetBaseScrollList scroll, IScrollData data);

	public abstract void SetSelected(bool _isSelect);

	/// <summary>
	/// Called every frame by the list, only for its selected row.
	/// </summary>
	public abstract void MyUpdate();

	public abstract void OnPointerClick(PointerEventData eventData);

	public abstract void OnPointerEnter(PointerEventData eventData);

	public abstract void OnPointerExit(PointerEventData eventData);
}
