/*
 * Binds insider data to a fixed pool of row objects that Init collects from the grid, including
 * inactive ones. Load fills the first rows with data, hides the rest and sizes the scroll bar.
 * Select marks the list as active and steps to the requested row.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIInsideScrollListInsiders : GUISheetBaseScrollList {

    public GUIInsideScrollListElementInsiders[] defaultElements;
    
    public override void Deselect() {
        isSelected = false;
    }

    public override void Load(IScrollData[] infs) {
        keyForEmpty = "GUIInside_ScrollEmpty";
        elements.Clear();
        int length = infs.Length;
        // Rows beyond the data count are hidden. Data beyond the pool size gets no row, though the
        // scroll bar is still given infs.Length.
        for (int i = 0; i < defaultElements.Length; i++) {
            if (i < length) {
                defaultElements[i].SetData(this, infs[i]);
                if (!defaultElements[i].gameObject.activeSelf) {
                    defaultElements[i].gameObject.SetActive(true);
                }
                elements.Add(defaultElements[i]); 
            } else {
                if (defaultElements[i].gameObject.activeSelf) {
                    defaultElements[i].gameObject.SetActive(false);
                }
            }
        }

        if (infs.Length != 0) {
            if (scrollBar != null) {
                // The step height comes from the first row's LayoutElement; an empty list uses 60
                // instead.
                scrollBar.Init(diameter, elements[0].GetComponent<LayoutElement>().preferredHeight, elementGrid.spacing);
            }
        } else {
            if (scrollBar != null) {
                scrollBar.Init(diameter, 60f, elementGrid.spacing);
            }
        }

        if (scrollBar != null) {
            scrollBar.Actualize(infs.Length, 0);
        }
    }
    public override void OnChooseElement() {
       
    }

    public override void Select(int _index) {
        isSelected = true;
        this.gameObject.SetActive(true);
        // Sets the index one below the target before ChooseElement(1), e.g. Select(0) stores -1.
        activeElementIndex = _index - 1;
        ChooseElement(1);
    }

    public void Init() {
        // The true argument also finds inactive rows, so rows hidden by an earlier Load stay in
        // the pool.
        defaultElements = elementGrid.GetComponentsInChildren<GUIInsideScrollListElementInsiders>(true);
        for (int i = 0; i < defaultElements.Length; i++) {
            defaultElements[i].SetSelected(false);
        }
    }
    private void Update() {
        // The list reacts to input only while the inside screen has focus.
        if (GUIManager.GUIInside.isFocused) {
            MyUpdate();
        }
    }
}
