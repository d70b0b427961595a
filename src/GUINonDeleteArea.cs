/*
 * Marks a UI region where dropping a dragged item must not delete it. Pointer enter and exit
 * switch DDManager between non-delete and delete modes, and a drop here is reported to DDManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUINonDeleteArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IEventSystemHandler, IDropHandler
{
	public void OnDrop(PointerEventData eventData)
	{
		DDManager.OnDropNonDeleteArea();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		DDManager.SetNonDeleteArea();
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		DDManager.SetDeleteArea();
	}
}
