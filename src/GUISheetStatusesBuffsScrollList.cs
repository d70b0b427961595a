/*
 * Load pairs rows with data up to the shorter of the two arrays, clears their selection, and sizes
 * the scroll bar from the first row. Choosing a row forwards its data, or null when no row is
 * active, to the manager's right side. Select and Deselect show or hide the whole list.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The buffs page's list: one row for each buff type, taken from its children in order and paired
/// with the data by index.
/// </summary>
public class GUISheetStatusesBuffsScrollList : GUISheetBaseScrollList
{
    public GUISheetBaseSecondaryManager manager;

    private void Start()
    {
    }

    private void Update()
    {
        MyUpdate();
    }

    public override void OnChooseElement()
    {
        if (manager != null)
        {
            manager.LoadRightSite((activeElement != null) ? activeElement.data : null);
        }
    }

    public override void Load(IScrollData[] infs)
    {
        GUISheetStatusesBuffsScrollListElement[] rows = GetComponentsInChildren<GUISheetStatusesBuffsScrollListElement>(includeInactive: true);
        elements.Clear();
        // Stops at whichever array is shorter. For example, 6 rows and 4 data entries fill only
        // the first 4 rows, and the other 2 stay out of elements.
        for (int i = 0; i < rows.Length && i < infs.Length; i++)
        {
            elements.Add(rows[i]);
            rows[i].SetData(this, infs[i]);
            rows[i].SetSelected(false);
        }
        // Skipped for an empty list, because the row height is read from elements[0].
        if (scrollBar != null && elements.Count != 0)
        {
            scrollBar.Init(diameter, elements[0].GetComponent<LayoutElement>().preferredHeight, elementGrid.spacing);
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
