/*
 * Vertical scrollbar that shows a window of maxRows consecutive rows out of countRows and moves
 * both the handle and the content grid to match. Init must run before Actualize. Actualize builds
 * the handle stops and the visible-row window. CheckViewedRows shifts the window just enough to
 * include a given row, and Update lets a drag on the bar jump the window. SetPosition places the
 * grid by a fixed row height, or, when heightRow is 0, by adding up the recorded heights of the
 * rows above.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TeamUtility.IO;

public class GUIScrollbar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {
    /// <summary>
    /// Handle offset for each possible first visible row, from 0 to countRows - maxRows.
    /// </summary>
    public Dictionary<int, float> bindingPositionsHandler = new Dictionary<int, float>();
    public Dictionary<int, RectTransform> elementRectTransform = new Dictionary<int, RectTransform>();
    public float spacing = 6;

    public RectTransform slidingArea;
    public Transform handler;
    public Transform grid;
    [Header("CantTouchThis")]
    public bool isScrollable = false;
    public int maxRows = 0;
    public bool isInit = false;
    public int countRows = 0;
    public List<int> viewedRows;
    public bool mouseIsOverBar = false;

    public float heightRow = 0;
    public float heightOfOneSpace = 0;
    public float lastRozdil = 0;

    public void Init(int _maxRows, float _heightElement, float _spacing) {
        this.spacing = _spacing;
        this.isInit = true;
        this.heightRow = _heightElement;
        this.maxRows = _maxRows;
        this.viewedRows = new List<int>();
        Actualize(0, 0, null);
    }

    public void CheckViewedRows(int indexRow) {
        if(!isScrollable) {
            return;
		}
        if(indexRow < 0) {
            return;
        }
        if(indexRow >= countRows) {
            return;
        }
        // Scrolling up drops rows from the bottom and adds rows at the top. Example: for window
        // 5..8 and row 3, count is 2; the first pass gives 4..7 and the second gives 3..6.
        if(indexRow < viewedRows[0]) {
            int count = viewedRows[0] - indexRow;
            int old = viewedRows[0];
            for(int i = 0; i < count; i++) {
                viewedRows.RemoveAt(viewedRows.Count - 1);
                viewedRows.Insert(0, old - i - 1);
            }
            SetPosition();
            return;
        }
        // Scrolling down mirrors the case above. Example: for window 0..3 and row 5, count is 2
        // and the window becomes 2..5.
        if(indexRow > viewedRows[viewedRows.Count - 1]) {
            int count = indexRow - viewedRows[viewedRows.Count - 1];
            int old = viewedRows[viewedRows.Count - 1];
            for(int i = 0; i < count; i++) {
                viewedRows.RemoveAt(0);
                viewedRows.Add(old + i + 1);
            }
            SetPosition();
            return;
		}
    }

    public void Actualize(int _countRows, int _actIndex = 0, RectTransform[] _heightOfElements = null) {
        if(!isInit) {
            Debug.LogError("ERRORIS: neni initializovany scrollBar: " + this.name + " a zavolal se acutalize.");
        }
        this.countRows = _countRows;
        _actIndex = Mathf.Clamp(_actIndex, 0, countRows - maxRows);
        // When every row fits, the bar hides itself and the grid returns to the top.
        if(countRows <= maxRows) {
            isScrollable = false;
            this.gameObject.SetActive(false);
            grid.localPosition = new Vector3(grid.localPosition.x, 0);
            return;
        }
        isScrollable = true;
        this.gameObject.SetActive(true);
        // Example: with a sliding area 120 high, 10 rows and 4 visible, each of the 6 steps is 20,
        // giving stops 0, 20, ... 120 for first rows 0 to 6.
        heightOfOneSpace = slidingArea.rect.height / (countRows - maxRows);
        bindingPositionsHandler.Clear();
        for(int i = 0; i < countRows - maxRows + 1; i++) {
            this.bindingPositionsHandler.Add(i, heightOfOneSpace * i);
        }

        // Element heights are recorded only in variable-height mode, and only when a new array is
        // supplied.
        if(heightRow == 0 && _heightOfElements != null) {
            elementRectTransform.Clear();
            for(int i = 0; i < _heightOfElements.Length; i++) {
                elementRectTransform.Add(i, _heightOfElements[i]);                
            }
        }

        if(countRows - ((_actIndex) + maxRows) < 0)
            _actIndex -= (countRows - ((_actIndex) + maxRows));
        viewedRows.Clear();
        for(int i = 0; i < maxRows; i++) {
            viewedRows.Add(_actIndex + i);
        }
        SetPosition();
    }

    public void SetPosition() {
        handler.localPosition = new Vector2(handler.localPosition.x, -bindingPositionsHandler[viewedRows[0]]);
        if(heightRow == 0) {
            float move = 0;
            // In variable-height mode, elementRectTransform must hold every row index above the
            // first visible row, or the lookup fails.
            for(int i = 0; i < viewedRows[0]; i++) {
                move += elementRectTransform[i].rect.height + spacing;
            }
            grid.localPosition = new Vector3(grid.localPosition.x, move, 0);
        }
        else
            grid.localPosition = new Vector3(grid.localPosition.x, heightRow * viewedRows[0], 0);
    }

    void Update () {
        if(!isScrollable) {
            return;
        }
        if(mouseIsOverBar && !DDManager.inDrag && Input.GetKey(KeyCode.Mouse0)) {
            // Measures how far the mouse is below the sliding area's pivot in the bar's local
            // units, then rounds it to the nearest step to pick the first row. Moves under 0.1
            // units, or results outside the valid range, are ignored.
            float rozdil = (slidingArea.position.y - InputManager.mousePosition.y) / this.transform.lossyScale.y;
            if(Mathf.Abs(rozdil - lastRozdil) > 0.1) {
                int i = Mathf.RoundToInt(rozdil / heightOfOneSpace);
                if(i < 0 || i + maxRows > countRows) {
                    return;
                }
                this.viewedRows.Clear();
                for(int a = 0; a < maxRows; a++) {
                    viewedRows.Add(i + a);
                }
                SetPosition();
                lastRozdil = rozdil;
            }
        }
	}
    public void OnPointerEnter(PointerEventData eventData) {
        this.mouseIsOverBar = true;
        // A far-off value ensures the first drag after entering is applied even if the mouse
        // hasn't moved.
        this.lastRozdil = 1000;
    }
    public void OnPointerExit(PointerEventData eventData) {
        this.mouseIsOverBar = false;
    }
}
