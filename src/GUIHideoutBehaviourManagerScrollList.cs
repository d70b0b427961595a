/*
 * Fills a fixed set of child element widgets with the behaviour available at each slot and tracks
 * the one element whose detail panel is open. Load asks HideoutBehaviour for the behaviour at each
 * slot position, hands it to the element, and then selects the first entry. ChangeDetailElement
 * keeps at most one element expanded and refuses to switch while that element's confirm dialog is
 * open. Frame updates run only while the owning window has focus.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GUIHideoutBehaviourManagerScrollList : GUISheetBaseScrollList
{
    /// <summary>
    /// Built from the child elements, not from the data, so the number of rows equals the number of
    /// child widgets.
    /// </summary>
    public GUIHideoutBehaviourManagerScrollListElement[] defaultElements;

    /// <summary>
    /// The one element showing its detail, or null; the window manager reads it to route dialog and
    /// X input.
    /// </summary>
    public GUIHideoutBehaviourManagerScrollListElement inDetailElement;

    private void Update()
    {
        if(GUIManager.GUIHideoutBehaviour.isFocused)
        {
            MyUpdate();
        }
    }

    public void ChangeDetailElement(GUIHideoutBehaviourManagerScrollListElement element)
    {
        // An open confirm dialog locks the expanded element, so no other element can open until
        // the dialog is answered.
        if (inDetailElement != null && GUIManager.GUIHideoutBehaviour.scrollList.inDetailElement.isInDialog)
            return;

        if (inDetailElement != null && inDetailElement == element)
        {
            return;
        }

        // Collapsing the old element first keeps at most one detail panel visible.
        if (inDetailElement != null)
        {
            inDetailElement.SetVisibilityDetail(false);
            inDetailElement = null;
        }

        if (inDetailElement == null)
        {
            inDetailElement = element;
            element.SetVisibilityDetail(true);
        }
    }

    internal void Hide()
    {
        gameObject.SetActive(false);
        Deselect();
    }

    public override void OnChooseElement()
    {
        GUIManager.GUIHideoutBehaviour.OnChooseElement(activeElementIndex);
    }

    public void Init()
    {
        // Passing true also finds inactive children, so elements hidden earlier are still
        // collected.
        defaultElements = gameObject.GetComponentsInChildren<GUIHideoutBehaviourManagerScrollListElement>(true);
    }

    public void Load(List<uint> behaviourIds)
    {
        // Fills the element array on first use, so Load works even if Init was never called.
        if (defaultElements == null || defaultElements.Length == 0)
        {
            Init();
        }

        elements.Clear();

        gameObject.SetActive(true);
        for (int i = 0; i < defaultElements.Length; ++i)
        {
            float val;
            // Slot i is looked up at position i+1 among the owned IDs; the out value is the bonus
            // that the element displays.
            HideoutBehaviour beh = HideoutBehaviour.GetNextAvailable(behaviourIds,(uint)(i+1),out val);

            defaultElements[i].SetBehaviour(this,behaviourIds, beh,val);

            defaultElements[i].gameObject.SetActive(true);
            elements.Add(defaultElements[i]);
        }

        // An expanded element from an earlier load is forgotten; SetBehaviour has already
        // collapsed every element.
        inDetailElement = null;

        scrollBar.gameObject.SetActive(false);
        Select(0);
    }

    public override void Load(IScrollData[] infs)
    {
        // This list is filled only through the behaviour-ID overload; the generic overload only
        // logs an error.
        Debug.LogError("Scrolllist behaviour Load(IScrollData[] infs) nevolej ty kokos");
    }

    public override void Select(int _index)
    {
        isSelected = true;

        gameObject.SetActive(true);

        // The index is stored one below the target before ChooseElement(1) runs.
        activeElementIndex = _index-1;

        ChooseElement(1);
    }

    public override void Deselect()
    {
        isSelected = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        isOnEnter = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isOnEnter = false;
    }

    public override bool GetSelected()
    {
        return isSelected;
    }

    public override int GetSelectedIndex()
    {
        return activeElementIndex;
    }
}
