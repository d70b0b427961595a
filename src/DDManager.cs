/*
 * Runs drag-and-drop of items between slot areas of the GUI sheet through one scene instance whose
 * state is reached by static accessors. BeginDrag locks the source slot, shows the item under the
 * cursor and marks valid target slots. Update moves the image and, on mouse release, calls Drop
 * then EndDrag. Drop either moves one unit at once or opens a quantity slider whose
 * QuestionStockable callback finishes the transfer. isApproved and wasDropped carry the outcome
 * from Drop to EndDrag, which unlocks the source if nothing moved and then calls Reset.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DDManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Init call; every static accessor below dereferences it, so using them
    /// before Init throws NullReferenceException.
    /// </summary>
    public static DDManager Instance = null;
    
    public List<GUISheetDropableArea> dropableAreas;
    /// <summary>
    /// Built in Init from dropableAreas, keyed by area type; a duplicate type in the list makes
    /// Dictionary.Add throw.
    /// </summary>
    public Dictionary<GUISheetDropableArea.Type, GUISheetDropableArea> dropableAreasDictionary;
    public Image imgBlockForDD;
    /// <summary>
    /// Reset sets it true; SetNonDeleteArea, SetDeleteArea and OnDropNonDeleteArea change it
    /// through the static accessor.
    /// </summary>
    public bool _isItemForDelete;
    [SerializeField]
    private BaseItem _draggedItem = null;
    public bool _inDrag = false;
    /// <summary>
    /// Set true by Drop and the slider callbacks when the item really moved; EndDrag then skips
    /// unlocking the source slot.
    /// </summary>
    public bool _wasDropped = false;
    public Transform _DDManagerTransform;
    public GUISheetBaseAreaWithItems _sourceArea;
    public GUISheetBaseAreaWithItems _defaultAreaForDrop;
    public Slot _sourceSlot;
    public Image ItemImg;
    public Image RareItemImg;
    /// <summary>
    /// Slot under the pointer, updated by BeginDrag and the enter/exit handlers; Drop uses it as
    /// the target when it is dropable.
    /// </summary>
    public Slot _enteredSlot;
    /// <summary>
    /// Gate for EndDrag: it stays false while a quantity slider is open, so the mouse-up EndDrag
    /// leaves the drag state for the dialog callback to finish.
    /// </summary>
    public static bool isApproved;

    public void Init()
    {
        //zaregistrovanie instancie do static premennej pre prehladnejsie pouzivanie tejto triedy
        if (Instance == null) Instance = this;

        // The array holds Images on this transform and its children in hierarchy order; index 1
        // becomes ItemImg and index 0 RareItemImg, so at least two are required or indexing
        // throws.
        ItemImg = _DDManagerTransform.GetComponentsInChildren<Image>()[1];
        RareItemImg = _DDManagerTransform.GetComponentsInChildren<Image>()[0];
        
        //schovanie predmetu z pozicie kurzora pri vstupe do hry
        _DDManagerTransform.position = new Vector3(-1000, -1000);

        //priradenie vsetkych DD areas a ich schovanie
        dropableAreasDictionary = new Dictionary<GUISheetDropableArea.Type, GUISheetDropableArea>();
        foreach (var area in dropableAreas)
        {
            dropableAreasDictionary.Add(area.type, area);
            area.HideDropableArea();
        }

        //resetnutie po pripadnom otvoreni okna a nestiahnuti predmetu na koniec
        Reset();
    }

    private void Update()
    {
        // Nothing follows the cursor while a GUI dialog such as the quantity slider is open. On
        // mouse release Drop decides the outcome before EndDrag applies it, so their order
        // matters.
        if (!GUIManager.GUIDialog.isActive && inDrag)
        {
            if (Input.GetKeyUp(KeyCode.Mouse0)) { Drop(); EndDrag(); }

            //pohyb predmetu s kurzorom
            Instance._DDManagerTransform.position = Input.mousePosition;
        }
    }

    /// <summary>
    /// accessor isItemForDelete
    /// </summary>
    public static bool isItemForDelete { get { return Instance._isItemForDelete; } set { Instance._isItemForDelete = value; } }
    internal static void SetNonDeleteArea()
    {
        isItemForDelete = false;
    }

    internal static void SetDeleteArea()
    {
        isItemForDelete = true;
    }

    /// <summary>
    /// accessor draggedItem
    /// </summary>
    public static BaseItem draggedItem {
        get { return Instance._draggedItem; }
        set {
            Instance._draggedItem = value;
            
            // A non-null item shows its icon and clears RareItemImg; null clears both sprites and
            // parks the transform at (-1000, -1000), which is how Reset hides the drag image.
            if (Instance._draggedItem != null)
            {
                Instance.ItemImg.sprite = Instance._draggedItem.icon;
                Instance.RareItemImg.sprite = SpriteDatabase.Empty;
            }
            else
            {
                Instance.ItemImg.sprite = SpriteDatabase.Empty;
                Instance.RareItemImg.sprite = SpriteDatabase.Empty;
                Instance._DDManagerTransform.position = new Vector3(-1000, -1000);
            }
        }
    }

    /// <summary>
    /// accessor inDrag
    /// </summary>
    public static bool inDrag { get { return Instance._inDrag; } set { Instance._inDrag = value; } }

    /// <summary>
    /// accessor wasDropped
    /// </summary>
    public static bool wasDropped { get { return Instance._wasDropped; } set { Instance._wasDropped = value; } }

    /// <summary>
    /// accessor DDManagerTransform
    /// </summary>
    public static Transform DDManagerTransform { get { return Instance._DDManagerTransform; } set { Instance._DDManagerTransform = value; } }

    /// <summary>
    /// accessor sourceArea
    /// </summary>
    public static GUISheetBaseAreaWithItems sourceArea { get { return Instance._sourceArea; } set { Instance._sourceArea = value; } }

    /// <summary>
    /// accessor defaultAreaForDrop
    /// </summary>
    public static GUISheetBaseAreaWithItems defaultAreaForDrop { get { return Instance._defaultAreaForDrop; } set { Instance._defaultAreaForDrop = value; } }

    /// <summary>
    /// accessor sourceSlot
    /// </summary>
    public static Slot sourceSlot { get { return Instance._sourceSlot; } set { Instance._sourceSlot = value; } }

    /// <summary>
    /// accessor enteredSlot
    /// </summary>
    public static Slot enteredSlot { get { return Instance._enteredSlot; } set { Instance._enteredSlot = value; } }

    /// <summary>
    /// Tato funkcia je urcena na resetovanie drag and drop komponenty
    /// </summary>
    public static void Reset()
    {
        //nastavenie defaultnych hodnot pre DD
        isItemForDelete = true;
        wasDropped = false;
        inDrag = false;
        Instance.imgBlockForDD.gameObject.SetActive(false); //schova block na single click

        //skrytie vsetkych drop aras
        HideDropableAreas();

        //vyprazdnenie premennych pri presune
        draggedItem = null;
        // Called after draggedItem is set to null, so the detail panel receives null.
        GUISheetItemDetail.Show(draggedItem);
        sourceArea = null;
        defaultAreaForDrop = null;

        //reset vsetkych slotov equipu, quickslotu a inventara
        for (int i = 0; i < GUIManager.GUISheet.gearArea.slots.Count; i++) GUIManager.GUISheet.gearArea.slots[i].SetDropable(false);
        // Quick slots are cleared through allSlots here, while ShowDropableAreas works through
        // quickSlotArea.slots.
        for (int i = 0; i < GUIManager.GUISheet.invmanager.quickSlotArea.allSlots.Length; i++) GUIManager.GUISheet.invmanager.quickSlotArea.allSlots[i].SetDropable(false);
    }

    private static void DeleteItem(BaseItem item, Slot slot)
    {
        if (item.isStockable)
        {
            GUIManager.CreateGUIDialogYesNo(
                    StringsManager.Get("GUIDialog_Items_WantDeleteStock1") + " " + 
                    item.actualStockCount + " " + 
                    StringsManager.Get("GUIDialog_Items_WantDeleteStock2") + " " + 
                    item.title + "?", new QuestionDeleteItem(slot, item));
        }
        else
        {
            GUIManager.CreateGUIDialogYesNo(StringsManager.Get("GUIDialog_Items_WantDelete") + item.title + "?", new QuestionDeleteItem(slot, item));
        }
    }

    /// <summary>
    /// Callback from Dialog
    /// </summary>
    /// <param name="item"></param>
    public static void onYesDeleteItem(BaseItem item, Slot slot)
    {
    }

    /// <summary>
    /// Opens the quantity slider for slot sl and destination. The source slot is locked and
    /// recorded only when the slot is draggable. inDrag stays true but draggedItem is cleared, so
    /// the drag image disappears while the dialog is up.
    /// </summary>
    public static void ShowSlider(Slot sl, GUISheetBaseAreaWithItems destination)
    {
        if (sl.isDragable) {
            sl.myArea.LockSlot(sl.id);
            sourceSlot = sl;
        }

        inDrag = true;
        isApproved = false;
        sourceArea = sl.myArea;
        draggedItem = null;

        // In shop areas the slider works on a separate item: a death-item shop clones the slot
        // item with coefficient 0.5, and other shops fetch a fresh item by id, passing 20, priced
        // by the conversation NPC's archetype modifier.
        if (sl.myArea.GetDropableType() == GUISheetDropableArea.Type.Shop)
        {
            BaseItem item;
            float priceCoef = 1;

            if (sl.myArea.GetType() == typeof(GUISheetScrollItemTableDeathItemShop))
            {
                item = sl.item.Clone(true);
                priceCoef = 0.5f;
            }
            else
            {
                item = ItemDatabase.GetItem(sl.item.id, 20);
                // Requires an active conversation, since both the price modifier and npcSource
                // come from its NPC.
                priceCoef = Character.GetShopPriceModificator(GUIManager.GUIConversation.activeConversation.myNPC.Archetype());
                item.npcSource = GUIManager.GUIConversation.activeConversation.myNPC.Archetype();
            }
            
            GUIManager.CreateGUIDialogSlider(item, new QuestionStockable(sourceArea, destination, item), true, priceCoef);
        }
        else
        {
            // Outside shops the slot's own item is passed with coefficient 1.
            GUIManager.CreateGUIDialogSlider(sl.item, new QuestionStockable(sourceArea, destination, sl.item), false, 1f);
        }
    }

    /// <summary>
    /// slider sa zobrazi na zaklade stocku itemu
    /// 1. ak stock bude mat aspon 5
    /// 2. medzi cistenim inventara, shopmanagerom a hospital managerom, oddielujeme medzi inventarom a tymi zvysnymi ine casti GUNI
    /// 3. v shope sa posuvat slider bude pokazde
    /// </summary>
    /// <returns></returns>
    public static bool IsActualSituationForSlider()
    {
        // The slider is used when the item has at least 5 in stock and the sheet shows the Stash,
        // or whenever the sheet shows the Shop. Example: 7 in Stash gives true, 4 in Stash false,
        // 1 in Shop true, and any count with the sheet inactive false. draggedItem must be
        // non-null here.
        bool dragItemStockCheck = (draggedItem.actualStockCount >= 5 ? true : false);
        bool isItemForInvClean = GUIManager.isGUISheetActive ?
                                 GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Stash ?
                                 true :
                                 false :
                                 false;
        bool isItemStockCorrect = dragItemStockCheck && isItemForInvClean;
        bool isShopManager = GUIManager.isGUISheetActive ? GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Shop : false;
        return isItemStockCorrect || isShopManager;
    }

    public static void ShowDropableAreas(GUISheetDropableArea.Type _notShowArea)
    {
        // Only the Inv category marks targets; the listed categories return at once, and any other
        // category passes through the switch doing nothing.
        switch (GUIManager.GUISheet.actualManager.GetPrimaryCategory())
        {
            case GUISheetBasePrimaryManager.Category.Statuses:
            case GUISheetBasePrimaryManager.Category.Char:
            case GUISheetBasePrimaryManager.Category.Diary:
            case GUISheetBasePrimaryManager.Category.Exchange:
            case GUISheetBasePrimaryManager.Category.Fireplace:
            case GUISheetBasePrimaryManager.Category.Crafting:
            case GUISheetBasePrimaryManager.Category.Stash:
            case GUISheetBasePrimaryManager.Category.Shop:
            case GUISheetBasePrimaryManager.Category.Hideout:
                return;
            case GUISheetBasePrimaryManager.Category.Inv:
                    // zrusenie procesu aktivacie slotov
                    for (int i = 0; i < GUIManager.GUISheet.gearArea.slots.Count; i++) {
                        GUIManager.GUISheet.gearArea.slots[i].SetDropable(false);
                    }
                    // Every gear slot and quick slot is cleared first, so targets marked during an
                    // earlier drag do not linger.
                    for (int i = 0; i < GUIManager.GUISheet.invmanager.quickSlotArea.slots.Count; i++) {
                        GUIManager.GUISheet.invmanager.quickSlotArea.slots[i].SetDropable(false);
                    }

                    // proces aktivovania slotov pre equip
                    if (draggedItem.type == BaseItem.Type.Gear || draggedItem.type == BaseItem.Type.Bag) {
                        // Gear enables the one slot matching its category (Hat 0, Jacket 1,
                        // Trousers 2, Shoes 3), and other gear categories enable none; bags enable
                        // slots 4 to 6.
                        if (draggedItem.type == BaseItem.Type.Gear) {
                            // nastavenie typu gearu pre equip
                            Gear tmp = (Gear)draggedItem;
                            switch (tmp.category) {
                                case Gear.Category.Hat:
                                    GUIManager.GUISheet.gearArea.slots[0].SetDropable(true);
                                    break;
                                case Gear.Category.Jacket:
                                    GUIManager.GUISheet.gearArea.slots[1].SetDropable(true);
                                    break;
                                case Gear.Category.Trousers:
                                    GUIManager.GUISheet.gearArea.slots[2].SetDropable(true);
                                    break;
                                case Gear.Category.Shoes:
                                    GUIManager.GUISheet.gearArea.slots[3].SetDropable(true);
                                    break;
                            }
                        } else {
                            // nastavenie typu batohu pre equip
                            GUIManager.GUISheet.gearArea.slots[4].SetDropable(true);
                            GUIManager.GUISheet.gearArea.slots[5].SetDropable(true);
                            GUIManager.GUISheet.gearArea.slots[6].SetDropable(true);
                        }
                    }

                    // proces aktivovania slotov pre quickslots
                    if (draggedItem.isForHotSlot) {
                        // nastavenie typu dragnuteho itemu
                        QuickSlot.Type myType = QuickSlot.Type.NOTHING;
                        int myQuickSlotID = 0;

                        // The quick-slot type is looked up from the inventory slot behind the
                        // source. An inventory source is cast to SlotInventory; any other source
                        // is cast to QuickSlot and its mySlot is used, so that cast throws if the
                        // source is not a QuickSlot.
                        if (sourceArea.GetDropableType() == GUISheetDropableArea.Type.Inventory) {
                            Character.Instance.IsSlotAlreadyInQuickSlot((SlotInventory)sourceSlot, out myType, out myQuickSlotID);
                        } else {
                            Character.Instance.IsSlotAlreadyInQuickSlot(((QuickSlot)sourceSlot).mySlot, out myType, out myQuickSlotID);
                        }

                        // Consumables may go to quick slots 3 to 7, usables to 1 and 2, and
                        // weapons to 0; NOTHING enables none.
                        switch (myType) {
                            case QuickSlot.Type.Consumable:
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[3].SetDropable(true);
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[4].SetDropable(true);
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[5].SetDropable(true);
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[6].SetDropable(true);
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[7].SetDropable(true);
                                break;
                            case QuickSlot.Type.Usable:
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[1].SetDropable(true);
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[2].SetDropable(true);
                                break;
                            case QuickSlot.Type.Weapon:
                                GUIManager.GUISheet.invmanager.quickSlotArea.slots[0].SetDropable(true);
                                break;
                        }
                    }
                break;
        }
    }

    public static void HideDropableAreas()
    {
    }

    public static void OnEnterDropableArea(GUISheetDropableArea.Type _areaType, Slot _slot)
    {
        // Areas of type NOTHING leave the previous enteredSlot in place.
        if (_areaType == GUISheetDropableArea.Type.NOTHING) return;

        enteredSlot = _slot;
    }

    public static void OnExitDropableArea(Slot sl)
    {
        // Clears only when leaving the slot that is currently entered, so a late exit from an old
        // slot after entering a new one keeps the new target.
        if (enteredSlot == sl) enteredSlot = null;
    }

    public static void BeginDrag(Slot slot)
    {
        // Starting with enteredSlot equal to the source means a release without moving hits Drop's
        // first case and cancels the drag.
        enteredSlot = slot;

        //nastavenie obrazku podla toho co drag and dropujeme
        draggedItem = slot.item;

        //nastavenie DDmanager ako neviditelny pre primanie inputu kurzorom
        inDrag = true;
        Instance.imgBlockForDD.gameObject.SetActive(false);

        //nastavenei sourcearea a sourceslotu
        sourceArea = slot.myArea;
        // Fallback target used by Drop when the pointer is not over a dropable slot.
        defaultAreaForDrop = slot.GetDefaultAreaForDrop();

        //lock inputu zo zdrojoveho area
        slot.myArea.LockSlot(slot.id);
        // sourceSlot and sourceArea must be set before ShowDropableAreas, which reads both to find
        // the quick-slot type.
        sourceSlot = slot;

        //vypis itemu na detail
        GUISheetItemDetail.Show(draggedItem);

        //vyznacenie slotov kam je mozne item pretahnut
        ShowDropableAreas(sourceArea.GetDropableType());
    }

    internal static void OnDropNonDeleteArea()
    {
        isItemForDelete = false;
    }

    /// <summary>
    /// resetovanie DD komponenty na konci drag and drop ak item nebol hodeny nakam
    /// </summary>
    public static void EndDrag()
    {
        // When Drop has opened the slider it leaves isApproved false, so the mouse-up call returns
        // here and the slider callback later calls EndDrag with isApproved set.
        if (!isApproved) return; //lebo setreseting nastava 2krat, raz na enddrag a raz na drop...

        //reset DD ak item nebol hodeny niekam
        if (!wasDropped && sourceArea != null) sourceArea.UnlockSlot(sourceSlot.id);
        // Reset clears the drag state, hides the drag image and disables the gear and quick slot
        // targets.
        Reset();
    }

    internal static void Drop()
    {
        // Dropping back on the source slot acts as a cancel: approved but not dropped, so EndDrag
        // unlocks the source.
        if (sourceSlot == enteredSlot)
        {
            isApproved = true;
            wasDropped = false;
            return;
        }

        // A dropable entered slot overrides the default target from BeginDrag; a non-dropable one
        // leaves the default in place.
        if (enteredSlot != null)
            if (enteredSlot.isDropable)
                defaultAreaForDrop = enteredSlot.myArea;

        // With no target at all the drag is cancelled the same way.
        if (defaultAreaForDrop == null)
        {
            isApproved = true;
            wasDropped = false;
            return;
        }

        if (!IsActualSituationForSlider())
        {
            // Without a slider exactly one unit moves: the clone with stock 1 is checked for
            // space, one unit is deleted from the source, and the clone is added to the target.
            // For example, dragging a stack of 3 leaves 2 behind. When DeleteItem returns false,
            // the source slot is unlocked here.
            BaseItem temp = draggedItem.Clone(true);
            temp.actualStockCount = 1; //nastavenie maximalneho stocku naraz
            if (defaultAreaForDrop.IsFreeSpaceForItem(temp))
            {
                GUISheetDropableArea.Type sourceAreaType = sourceArea.GetDropableType();
                if (defaultAreaForDrop.GetDropableType() == sourceArea.GetDropableType()){
                    //vymazanie itemu z area
                    bool isReset = sourceArea.DeleteItem(sourceSlot.id, temp.actualStockCount); if(!isReset) sourceArea.UnlockSlot(sourceSlot.id);
                    defaultAreaForDrop.AddItem(temp);
                }else{
                    // Between different area types, the source type decides. A Fireplace or Stash
                    // source only loses one unit, with no AddItem here. A quick-slot source is
                    // unlocked and its quick slot is equipped with null. Any other source moves
                    // one unit as in the same-type case.
                    switch (sourceAreaType){
                        case GUISheetDropableArea.Type.Fireplace:
                        case GUISheetDropableArea.Type.Stash:
                            sourceArea.DeleteItem(sourceSlot.id, 1); 
                            break;
                        case GUISheetDropableArea.Type.InventoryQuickSlot:
                            sourceArea.UnlockSlot(sourceSlot.id);
                            Character.Instance.QuickSlot_Equipe(null, ((QuickSlot)sourceSlot).myType, ((QuickSlot)sourceSlot).quickSlotID);
                            break;
                        default:
                            //vymazanie itemu z area
                            bool isReset = sourceArea.DeleteItem(sourceSlot.id, 1); if(!isReset) sourceArea.UnlockSlot(sourceSlot.id);
                            defaultAreaForDrop.AddItem(temp);
                            break;
                    }
                }

                isApproved = true;
                wasDropped = true;
            }
            else
            {
                // No space in the target: cancel, so EndDrag unlocks the source.
                isApproved = true;
                wasDropped = false;
            }
        }
        else
        {
            //zobrazime slider pre prenesenie itemov
            ShowSlider(sourceSlot, defaultAreaForDrop);

            // isApproved false makes the following EndDrag return at once, leaving the
            // QuestionStockable callback to finish the drag.
            wasDropped = false;
            isApproved = false;
        }
    }

    /// <summary>
    /// Yes/no listener that keeps the slot and item, forwards a yes to onYesDeleteItem and does
    /// nothing on no.
    /// </summary>
    public class QuestionDeleteItem : GUIDialogManager.YesNoListener {
        Slot slot; 
        BaseItem item;
        public QuestionDeleteItem(Slot slot, BaseItem item)
        {
            this.item = item;
            this.slot = slot;
        }

        public void onNo()
        {
            
        }

        public void onYes()
        {
            DDManager.onYesDeleteItem(item, slot);
        }
    }

    /// <summary>
    /// Listener for the quantity slider that holds the areas and item chosen by ShowSlider; in
    /// shops the item is the separate shop copy, not the slot item.
    /// </summary>
    public class QuestionStockable : GUIDialogManager.IDialogForStockable {
        GUISheetBaseAreaWithItems source;
        GUISheetBaseAreaWithItems destination;
        BaseItem item;
        public QuestionStockable(GUISheetBaseAreaWithItems source, GUISheetBaseAreaWithItems destination, BaseItem item) {
            this.source = source;
            this.destination = destination;
            this.item = item;
        }

        public void onCancel()
        {
			// Cancel unlocks the source itself and sets wasDropped true, so EndDrag does not
			// unlock it again; isApproved true lets EndDrag reach Reset.
			source.UnlockSlot(DDManager.sourceSlot.id);
			DDManager.wasDropped = true;
			DDManager.isApproved = true;
			DDManager.EndDrag();
			GUIManager.GUIDialog.WantCloseGUI();
		}

		public bool onYes(int count)
        {	
			//kontrola ci v destination je miesto na item
            // spravit klon itemu s danym stockcountom
            BaseItem itemToTransfer = item.Clone(true);
            itemToTransfer.actualStockCount = count;
			if (destination.IsFreeSpaceForItem(itemToTransfer)) {
				//vymazanie itemu z area
				bool isReset = source.DeleteItem(DDManager.sourceSlot.id, count); if(!isReset) source.UnlockSlot(DDManager.sourceSlot.id);

				//pridanie itemu do destinacie
				destination.AddItem(itemToTransfer);

				// While the shop is shown, the sell area is rebuilt from its own table after the
				// transfer.
				if (GUIManager.isGUISheetActive && GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Shop) {
					GUIManager.GUISheet.sellArea.Init(GUIManager.GUISheet.sellArea.mySellTable);
				}

				// bugfix - nastavenie hodnot exit animacie okna
				DDManager.wasDropped = true;
				// Same ending as cancel: wasDropped true skips the extra unlock, EndDrag resets
				// the drag, and then the dialog is asked to close.
				DDManager.isApproved = true;
				DDManager.EndDrag();
                GUIManager.GUIDialog.WantCloseGUI();

                return true;
            } else {
                // Without space nothing moves and false is returned; only the Stash shows a full
                // notification.
                if (GUIManager.isGUISheetActive && GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Stash) {
                    BigNotificationManager.ShowText("BigNotif_HO_StashIsFull", StringsManager.Get("BigNotif_HO_StashIsFull"));
                }
                return false;
            }
        }
    } 
}
