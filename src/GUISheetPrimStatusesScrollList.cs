/*
 * Drives a list that holds a fixed set of status rows, followed by addiction rows that are listed
 * only while their addiction is active. Load fills the status rows from the passed data by index
 * and binds each addiction row to the character's addiction of its type. It then calls
 * ActualizeAddictionList, which trims the shared elements list back to the status rows, appends
 * the currently active addiction rows and resizes the scroll bar. Choosing a row sends its data,
 * or null when no row is active, to the manager's right side.
 */
using UnityEngine.UI;

public class GUISheetPrimStatusesScrollList : GUISheetBaseScrollList
{
    public GUISheetBaseSecondaryManager manager;

    public GUISheetBaseScrollListElementOnClick[] elementsStatuses;

    public GUISheetStatusesAddictionScrollListElement[] elementsAddiction;

    private void Update()
    {
        MyUpdate();
    }

    public override void OnChooseElement()
    {
        if (manager != null)
        {
            if (activeElement != null)
            {
                manager.LoadRightSite(activeElement.data);
            }
            else
            {
                manager.LoadRightSite(null);
            }
        }
    }

    public override void Load(IScrollData[] infs)
    {
        // Child rows are gathered only when none are assigned, so rows set in the Inspector are
        // kept across repeated loads.
        if (elementsStatuses == null || elementsStatuses.Length == 0)
        {
            elementsStatuses = GetComponentsInChildren<GUISheetBaseScrollListElementOnClick>(includeInactive: true);
        }
        if (elementsAddiction == null || elementsAddiction.Length == 0)
        {
            elementsAddiction = GetComponentsInChildren<GUISheetStatusesAddictionScrollListElement>(includeInactive: true);
        }
        elements.Clear();
        // infs must have at least as many entries as there are status rows, because each row reads
        // infs[i] by the same index.
        for (int i = 0; i < elementsStatuses.Length; i++)
        {
            elements.Add(elementsStatuses[i]);
            elementsStatuses[i].SetData(this, infs[i]);
            elementsStatuses[i].SetSelected(_selected: false);
        }
        for (int j = 0; j < elementsAddiction.Length; j++)
        {
            elementsAddiction[j].SetData(this, Character.Instance.GetAddiciton(elementsAddiction[j].typeAdiction));
            // Every addiction row starts hidden here; ActualizeAddictionList shows again only the
            // rows whose phase is not Nothing.
            elementsAddiction[j].gameObject.SetActive(value: false);
        }
        ActualizeAddictionList();
    }

    public void ActualizeAddictionList()
    {
        // num counts the entries after the status rows, and each RemoveAt at that fixed index
        // drops the next one. For example, with 5 status rows and 7 elements, num is 2 and index 5
        // is removed twice.
        int num = elements.Count - elementsStatuses.Length;
        for (int i = 0; i < num; i++)
        {
            elements.RemoveAt(elementsStatuses.Length);
        }
        for (int j = 0; j < elementsAddiction.Length; j++)
        {
            if (elementsAddiction[j].Actualize())
            {
                elements.Add(elementsAddiction[j]);
            }
        }
        if (scrollBar != null)
        {
            // The row height is read from the first element, so the list needs at least one
            // element by this point.
            scrollBar.Init(diameter, elements[0].GetComponent<LayoutElement>().preferredHeight, elementGrid.spacing);
        }
        if (scrollBar != null)
        {
            scrollBar.Actualize(elements.Count, 0, null);
        }
    }

    public override void Deselect()
    {
        isSelected = false;
        base.gameObject.SetActive(value: false);
    }

    public override void Select(int _index)
    {
        isSelected = true;
        base.gameObject.SetActive(value: true);
        activeElementIndex = _index - 1;
        ChooseElement(1);
    }
}
