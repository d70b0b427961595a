/*
 * Base behaviour for an item slot in the sheet GUI. It holds one BaseItem, binds its child images
 * and count text by their position in the hierarchy, and redraws them whenever the item property
 * is assigned. Pointer events go to the owning area and the selection manager, or to DDManager
 * while a drag is in progress. A click, or a subclass's own button handling, goes through
 * WantInteractWithSlot, which plays a short scale pulse and then calls one of the three abstract
 * ActionAfterPress methods. Subclasses decide what each press does and when press A is offered.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using TMPro;

using UnityEngine.EventSystems;

/// <summary>
/// Subclasses supply OnChangeItem, the press-A predicate, the button polling and the three actions;
/// all drag interfaces are implemented so that begin-drag reaches OnBeginDrag.
/// </summary>
public abstract class Slot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Owning area. Pointer enter and exit use it directly, while begin-drag skips the drag when it
    /// is null.
    /// </summary>
    public GUISheetBaseAreaWithItems myArea;
    /// <summary>
    /// Slot index that subclasses pass to the character, fireplace and stash calls to identify this
    /// slot.
    /// </summary>
    public uint id;
    public bool isActive = false;
    public bool isSelected = false;
    public bool isDragable = false;
    public bool isDropable = false;

    // what type of item can drop there
    public Image dropableImg;

    // image with rectangle around slot
    public Image imgRectangle;

    // image color about upgrade/decorating level
    public Image imgColor;

    // image which is part of slot but not change ever
    // because there is quick slot image above normal slot image
    [HideInInspector]
    public Image SlotImg;

    // image with type of bag (backpack, pouch, poacher bag)
    [HideInInspector]
    public Image imgCount;
    /// <summary>
    /// Bound in Init only when the slot has exactly one TextMeshProUGUI child; otherwise it stays
    /// null and all count text updates are skipped.
    /// </summary>
    TextMeshProUGUI txtCount;

    // image of item
    protected Image ItemImg;

    #region protected
    /// <summary>
    /// Backing field; assign through item so that Init, the redraw and OnChangeItem run. A value
    /// set only in the Inspector is not drawn until the next assignment through item, because Awake
    /// only binds.
    /// </summary>
    [SerializeField]
    BaseItem _item;
    #endregion

    /// <summary>
    /// Keeps the flag and the visibility of the optional dropableImg in step.
    /// </summary>
    public void SetDropable(bool _isDropable)
    {
        isDropable = _isDropable;
        if (dropableImg != null)
        {
            dropableImg.gameObject.SetActive(isDropable);
        }
    }

    /// <summary>
    /// The setter initialises lazily because it can run before Awake, which Unity does not call
    /// while the object is inactive. It then redraws and notifies the subclass, in that order.
    /// </summary>
    public BaseItem item
    {
        get { return _item; }

        set
        {
            if (!isInit)
            {
                Init();
            }
            _item = value;
            IsDirty();
            OnChangeItem();
        }
    }

    /// <summary>
    /// Redraws from _item and does nothing until Init has bound ItemImg. A count of 0 or 1 shows no
    /// text and hides imgCount, so a stack of 3 shows "3". The colour overlay is used only for
    /// upgradable HideoutInterior items past stage 0, and indexes slotColorSprites by stage, so
    /// stage 2 uses entry 2.
    /// </summary>
    public void IsDirty()
    {
        if (ItemImg != null)
        {
            if (_item != null)
            {
                ItemImg.sprite = _item.icon;
                if (txtCount != null)
                {
                    txtCount.text = (item.actualStockCount <= 1 ? string.Empty : item.actualStockCount.ToString()) + string.Empty;
                }
                if (imgCount != null)
                {
                    imgCount.gameObject.SetActive(_item.actualStockCount > 1);
                }
                if (imgColor != null)
                {
                    if (_item.type == BaseItem.Type.HideoutInterior)
                    {
                        HideoutInterior item = (HideoutInterior)_item;
                        if (item.isUpgradable && item.actualStage != 0)
                        {
                            imgColor.sprite = SpriteDatabase.Instance.slotColorSprites[item.actualStage];
                        }
                        else
                        {
                            imgColor.sprite = SpriteDatabase.Empty;
                        }
                    }
                    else
                    {
                        imgColor.sprite = SpriteDatabase.Empty;
                    }
                }
            }
            else
            {
                ItemImg.sprite = SpriteDatabase.Empty;
                if (txtCount != null)
                {
                    txtCount.text = string.Empty;
                }
                if (imgCount != null)
                {
                    imgCount.gameObject.SetActive(false);
                }
                if (imgColor != null)
                {
                    imgColor.sprite = SpriteDatabase.Empty;
                }
            }
        }
    }

    bool isInit = false;
    /// <summary>
    /// Binds children by their position in GetComponentsInChildren order, so the prefab hierarchy
    /// fixes each role: index 1 is the colour, 2 the item, 3 the count, and the last one the
    /// selection rectangle; the slot's own Image becomes SlotImg. The name checks only log a
    /// message when the expected child is not at that position. An exception, such as too few
    /// images, is caught and logged, and isInit is still set, so binding is never retried.
    /// </summary>
    public void Init()
    {
        if (!isInit)
        {
            // text bind
            TextMeshProUGUI[] txts = this.GetComponentsInChildren<TextMeshProUGUI>(true);

            if (txts.Length == 1)
            {
                this.txtCount = txts[0];
            }

            // image bind
            Image[] imgs = this.gameObject.GetComponentsInChildren<Image>(true);

            try
            {
                this.SlotImg = this.GetComponent<Image>();
                this.imgColor = imgs[1];
                if(!this.imgColor.gameObject.name.Contains("ImgColor"))
                {
                    Debug.Log("imgColor neni nastaven pro: " + this.gameObject.name);
                }
                this.ItemImg = imgs[2];
                this.imgCount = imgs[3];
                this.imgRectangle = imgs[imgs.Length - 1];
                if (!this.imgRectangle.gameObject.name.Contains("SelectedRectangleImg"))
                {
                    Debug.Log("ImgRectangle neni nastaven pro: " + this.gameObject.name);
                }
                // The selection rectangle starts hidden; SetSelected toggles it.
                this.imgRectangle.gameObject.SetActive(false);
            }
            catch (Exception e)
            {
                Debug.LogError("ve slotu: " + e.Message);
            }
            isInit = true;
        }
    }

    /// <summary>
    /// Assigns the item through the property, so the visuals and OnChangeItem update at once; the
    /// other fields are set afterwards.
    /// </summary>
    public void Initialize(BaseItem _item, uint _ID, GUISheetBaseAreaWithItems _myArea, GUISheetBaseAreaWithItems _defaultAreaForDrop, bool _isDragable, Sprite _spriteSlotNormal, Sprite _spriteSlotSelected, bool _canPointExit)
    {
        this.id = _ID;
        this.item = _item;
        this.myArea = _myArea;
        this.isDragable = _isDragable;
        this.canPointExit = _canPointExit;
        this.defaultAreaForDrop = _defaultAreaForDrop;
    }

    /// <summary>
    /// Selecting shows the rectangle and also drives the side panels. In the decorate GUI the item
    /// is previewed as a HideoutInterior. Otherwise, when neither the rest place nor the poop place
    /// GUI is open, item details are shown, and the gear preview is updated only in the inventory
    /// category. Deselecting hides the rectangle, previews NetSyncManagerHideout.myComponent in the
    /// decorate GUI, or else clears the details and the gear preview.
    /// </summary>
    public void SetSelected(bool _IsSelected)
    {
        if (!isInit)
        {
            Init();
        }
        this.isSelected = _IsSelected;

        if (isSelected == true)
        {
            imgRectangle.gameObject.SetActive(isSelected);
            if (GUIManager.isGUIDecorateActive)
            {
                GUIManager.GUIDecorate.ShowItem((HideoutInterior)item, true);
            }
            else if (!GUIManager.isGUIRestplaceActive && !GUIManager.isGUIPoopplaceActive)
            {
                GUISheetItemDetail.Show(item);
                if (item != null && GUIManager.isGUISheetActive && GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Inv)
                {
                    if (item.type == BaseItem.Type.Gear)
                    {
                        GUIManager.GUISheet.invmanager.ShowGear((Gear)item);
                    }
                    else
                    {
                        GUIManager.GUISheet.invmanager.ShowGear(null);
                    }
                }
            }
        }
        else
        {
            imgRectangle.gameObject.SetActive(isSelected);
            if (GUIManager.isGUIDecorateActive)
            {
                GUIManager.GUIDecorate.ShowItem(NetSyncManagerHideout.myComponent, true);
            }
            else if (!GUIManager.isGUIRestplaceActive && !GUIManager.isGUIPoopplaceActive)
            {
                GUISheetItemDetail.Show(null);
                GUIManager.GUISheet.invmanager.ShowGear(null);
            }
        }
    }

    /// <summary>
    /// A locked slot is half transparent and cannot be dragged; unlocking restores both.
    /// </summary>
    public void Lock(bool _isLock)
    {
        if (_isLock)
        {
            SetOpacity(0.5f);
            SetDragable(false);
        }
        else
        {
            SetOpacity(1f);
            SetDragable(true);
        }
    }

    /// <summary>
    /// In the fireplace category, an item with firerate 0 stays at 0.5 even when full opacity is
    /// requested, so items that cannot burn look locked. Only alpha changes; the count text keeps
    /// its RGB.
    /// </summary>
    public void SetOpacity(float opac)
    {
        if(GUIManager.GUISheet.isActive && GUIManager.GUISheet.actualManager != null && GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Fireplace && item != null && item.firerate == 0 && opac == 1f)
        {
            opac = 0.5f;
        }

        this.ItemImg.color = new Color(1f, 1f, 1f, opac);

        if (this.txtCount != null)
            this.txtCount.color = new Color(this.txtCount.color.r, this.txtCount.color.g, this.txtCount.color.b, opac);
    }

    //
    // MONOBEHAVIOUR
    //

    void Awake()
    {
        // Binding in Awake covers slots that never get an item; the lazy Init calls cover slots
        // used before they were first activated.
        this.Init();
    }

    //
    // DRAGABLE, SELECTABLE
    //

    public void SetDragable(bool dragab)
    {
        this.isDragable = dragab;
    }

    /// <summary>
    /// Called at the end of every item assignment, after the base redraw.
    /// </summary>
    public abstract void OnChangeItem();

    public void SetActive(bool active)
    {
        if (!isInit)
        {
            Init();
        }
        this.isActive = active;
        if (active)
        {
            this.gameObject.SetActive(active);
        }
        else
        {
            this.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Gates press A for both mouse clicks and subclass button handling.
    /// </summary>
    public abstract bool IsInteractiveWithPressA();
    /// <summary>
    /// Subclasses poll their input here and start interactions; the base class never calls it.
    /// </summary>
    public abstract void OnButtonDown();
    /// <summary>
    /// When false, leaving the slot does not clear the area selection; drag-exit notifications are
    /// still sent.
    /// </summary>
    public bool canPointExit = true;

    /// <summary>
    /// Ignored on inactive objects. Outside a drag, hovering selects this slot in its area and
    /// flags a scroll table as hovered. During a drag, it reports the area's dropable type and this
    /// slot to DDManager as a possible drop target.
    /// </summary>
    public virtual void OnPointerEnter(PointerEventData eventData)
    {
        if (this.gameObject.activeSelf)
        {
            if (!DDManager.inDrag)
            {
                GUISheetSelectableManager.ChangeSelectedAreaOnEnter(this.myArea, this);
                if (this.myArea.GetType() == typeof(GUISheetScrollItemTable))
                {
                    ((GUISheetScrollItemTable)this.myArea).isOnEnter = true;
                }
            }
            else
            {
                DDManager.OnEnterDropableArea(this.myArea.GetDropableType(), this);
            }
        }
    }

    /// <summary>
    /// Clicks are ignored during a drag, and only the left button counts. It runs the same animated
    /// A press as the button path.
    /// </summary>
    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if (DDManager.inDrag) return;

        if (eventData.button == PointerEventData.InputButton.Left)
        {
            if (IsInteractiveWithPressA())
            {
                WantInteractWithSlot(Press.A);
            }
        }
    }

    /// <summary>
    /// Set by Initialize; subclasses may override GetDefaultAreaForDrop to choose the area by
    /// context instead.
    /// </summary>
    [SerializeField]
    GUISheetBaseAreaWithItems defaultAreaForDrop;

    /// <summary>
    /// Only draggable slots that hold an item and have an area start a drag, and the owning area
    /// handles it.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!this.isDragable)
            return;

        if (this.item != null && this.myArea != null)
        {
            this.myArea.OnDrag(this);
        }
    }

    public virtual GUISheetBaseAreaWithItems GetDefaultAreaForDrop()
    {
        return this.defaultAreaForDrop;
    }

    /// <summary>
    /// Left empty but required: Unity sends begin-drag only to an object that also handles drag.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Identifies which of the three actions a pending animation will run.
    /// </summary>
    public enum Press
    {
        A, X, Y
    }

    /// <summary>
    /// State shared with Animate: the press to run and how many 0.05 s steps have elapsed.
    /// </summary>
    public Press actualPress;
    int howMuchStep = 0;
    /// <summary>
    /// A new press resets the step counter. Coroutines cannot start on an inactive object, so an
    /// inactive slot resets its scale and runs the action at once, while an active slot runs it
    /// after the pulse.
    /// </summary>
    void WantInteractWithSlot(Press act)
    {
        actualPress = act;
        howMuchStep = 0;
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(Animate());
        }
        else
        {
            this.transform.localScale = Vector3.one;
            switch (actualPress)
            {
                case Press.A:
                    ActionAfterPressA();
                    break;
                case Press.X:
                    ActionAfterPressX();
                    break;
                case Press.Y:
                    ActionAfterPressY();
                    break;
            }
        }
    }

    /// <summary>
    /// Parameterless entry points, usable as HelpManager.ActionOnClickHelp callbacks.
    /// </summary>
    public void WantInteractWithSlotA() { WantInteractWithSlot(Press.A); }
    public void WantInteractWithSlotX() { WantInteractWithSlot(Press.X); }
    public void WantInteractWithSlotY() { WantInteractWithSlot(Press.Y); }

    /// <summary>
    /// Runs in two steps of 0.05 s. After the first step the slot is scaled to 1.1 and a fresh
    /// Animate starts. After the second the scale returns to 1, the chosen action runs and the
    /// counter resets, so an action fires about 0.1 s after the press.
    /// </summary>
    public IEnumerator Animate()
    {
        yield return new WaitForSeconds(0.05f);
        howMuchStep += 1;
        if (howMuchStep == 1)
        {
            this.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
            StartCoroutine(Animate());
        }
        else
        {
            this.transform.localScale = Vector3.one;
            switch (actualPress)
            {
                case Press.A:
                    ActionAfterPressA();
                    break;
                case Press.X:
                    ActionAfterPressX();
                    break;
                case Press.Y:
                    ActionAfterPressY();
                    break;
            }
            howMuchStep = 0;
        }
    }

    /// <summary>
    /// Mirror of OnPointerEnter. Outside a drag it clears the hover flag and leaves the selectable
    /// area, unless canPointExit is false. During a drag it tells DDManager that this slot is no
    /// longer a drop target, whatever canPointExit is.
    /// </summary>
    public virtual void OnPointerExit(PointerEventData eventData)
    {
        if (!DDManager.inDrag)
        {
            if (this.canPointExit)
            {
                if (this.myArea.GetType() == typeof(GUISheetScrollItemTable))
                {
                    ((GUISheetScrollItemTable)this.myArea).isOnEnter = false;
                }
                GUISheetSelectableManager.PointerExitFromSelectableArea(this.myArea);
            }
        }
        else
        {
            DDManager.OnExitDropableArea(this);
        }
    }

    //
    // ACTIONS through pressing buttons.
    //

    public abstract void ActionAfterPressA();

    public abstract void ActionAfterPressY();

    public abstract void ActionAfterPressX();
}
