/*
 * Runs the character sheet window. It picks which list of primary categories applies (shop,
 * fireplace, hideout or normal), maps each category to its manager, switches between them and
 * fills the secondary menu with the chosen manager's sub-entries. Load prepares every manager and
 * item area, while Init selects the category list and opens the default category. Update reads the
 * category axis, wraps around the list, and handles closing and fireplace ignition. Filter applies
 * an item filter to the inventory and to the open stash, shop or crafting area, then moves the
 * selection to an area that still holds items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class GUISheet : BaseGUIManager
{
	public enum FilterType
	{
		All,
		GearAndBag,
		Interior,
		Crap,
		Consumable,
		CraftingItem,
		CraftingStructure,
		CraftingCook
	}

	/// <summary>
	/// These are the category lists for each context. Init copies one of them into actualPrimCats,
	/// and the order of the chosen list is the order in which categories cycle.
	/// </summary>
	public List<GUISheetBasePrimaryManager.Category> categoriesNormal;

	public List<GUISheetBasePrimaryManager.Category> categoriesFireplace;

	public List<GUISheetBasePrimaryManager.Category> categoriesHideout;

	public List<GUISheetBasePrimaryManager.Category> categoriesShop;

	[Header("OTHER:")]
	[SerializeField]
	private TextMeshProUGUI nameCategoryTxt;

	public GUISheetPrimaryMenu primaryMenu;

	public GUISheetSecondaryMenu secondaryMenuNormal;

	public GUISheetSecondaryMenu secondaryMenuScroll;

	/// <summary>
	/// actualManagerIndex is the position of actualManager inside actualPrimCats, not a value of
	/// the Category enum.
	/// </summary>
	[Header("CantTouchThis")]
	public int actualManagerIndex;

	public GUISheetBasePrimaryManager actualManager;

	public List<GUISheetBasePrimaryManager.Category> actualPrimCats;

	public GUISheetSecondaryMenu secondaryMenu;

	[Header("PrimaryManager")]
	public GUISheetPrimaryManagerWithSecManagers statusesManager;

	public GUISheetPrimaryManagerWithSecManagers charManager;

	public GUISheetPrimaryManagerWithSecManagers diaryManager;

	public GUISheetInv invmanager;

	public GUISheetFireplace fireplaceManager;

	public GUISheetStash stashManager;

	public GUISheetCrafting craftingManager;

	public GUISheetShop shopManager;

	public GUISheetItemDetail itemDetail;

	[Header("ScrollLists")]
	public GUISheetPrimStatusesScrollList statusesPrimScrollList;

	[Header("Areas")]
	public GUISheetScrollItemTableInventory inventoryArea;

	public GUISheetInventoryGearTable gearArea;

	public GUISheetScrollItemTableStash stashArea;

	public GUISheetScrollListFilterCrafting craftingArea;

	public GUISheetScrollItemTableShop shopArea;

	public GUISheetScrollItemTableSell sellArea;

	public GUISheetScrollItemTableDeathItemShop deathitemShopArea;

	[Header("DDManager")]
	public DDManager ddManager;

	/// <summary>
	/// Set by every category change and cleared only once the category axis is exactly zero again,
	/// so holding the stick changes category once per push.
	/// </summary>
	private bool isMoved;

	[Header("HelpPosition")]
	public HelpPosition helpPosition;

	/// <summary>
	/// Order of the general item filters, kept apart from the three crafting filters below.
	/// </summary>
	public static FilterType[] FilterTypeOrder = new FilterType[5]
	{
		FilterType.All,
		FilterType.Consumable,
		FilterType.GearAndBag,
		FilterType.Interior,
		FilterType.Crap
	};

	public static FilterType[] FilterCraftingTypeOrder = new FilterType[3]
	{
		FilterType.CraftingItem,
		FilterType.CraftingStructure,
		FilterType.CraftingCook
	};

	private void Update()
	{
		BaseUpdate();
		// Category switching, closing and ignition are all ignored while a quick-slot type is
		// being chosen, an item is dragged or the closing animation runs.
		if (isFocused && invmanager.quickSlotArea.choosingQSType == QuickSlot.Type.NOTHING && !DDManager.inDrag && !inEndAnimation)
		{
			float axis = KeyManager.GetAxis("GUIChoosePrimaryCategory");
			if (isMoved)
			{
				if (axis == 0f)
				{
					isMoved = false;
				}
			}
			else
			{
				if (axis > 0f)
				{
					ChooseNextPrimaryCategory();
				}
				if (axis < 0f)
				{
					ChoosePreviousPrimaryCategory();
				}
			}
			// Closing also requires that no minigame is active; either the Cancel button or the
			// Inventory button closes the sheet.
			if (MiniGame.LastActiveMinigame == null && !DDManager.inDrag && !inEndAnimation && (KeyManager.GetButtonDown("Cancel", "close", WantCloseGUI) || TeamUtility.IO.InputManager.GetButtonDown("Inventory")))
			{
				WantCloseGUI();
			}
			else if (actualManager != null && actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Fireplace && !DDManager.inDrag && !inEndAnimation && NetSyncManagerFireplace.myFireplace != null && !NetSyncManagerFireplace.myFireplace.InFire && NetSyncManagerFireplace.myFireplace.countItems != 0 && NetSyncManagerFireplace.myFireplace.lockedSlots.Count == 0 && KeyManager.GetButtonDown("GUISheetSlotPressX", "Fireplace_ignite", NetSyncManagerFireplace.Instance.Action_Ignite))
			{
				// Ignition needs the Fireplace category open, and the player's fireplace must be
				// not burning, hold at least one item and have no locked slots.
				NetSyncManagerFireplace.Instance.Action_Ignite();
			}
		}
	}

	/// <summary>
	/// With the Crafting category open, only the crafting list is filtered. Otherwise the inventory
	/// is filtered first, and its result (whether any item is left) decides where the selection
	/// goes.
	/// </summary>
	public void Filter(FilterType _fType, bool isFilterBecauseOfRemove)
	{
		if (GUIManager.isGUISheetActive && GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Crafting)
		{
			craftingArea.Filter(_fType);
			return;
		}
		bool hasInventoryItems = inventoryArea.Filter(_fType, isFilterBecauseOfRemove);
		// While the sheet is closed, the inventory filter is the only step that runs.
		if (!GUIManager.isGUISheetActive)
		{
			return;
		}
		if (GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Shop || GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Stash)
		{
			GUISheetScrollItemTable gUISheetScrollItemTable;
			if (GUIManager.GUISheet.actualManager.GetPrimaryCategory() == GUISheetBasePrimaryManager.Category.Stash)
			{
				gUISheetScrollItemTable = stashArea;
			}
			else
			{
				gUISheetScrollItemTable = shopArea;
			}
			bool hasOtherItems = gUISheetScrollItemTable.Filter(_fType, isFilterBecauseOfRemove);
			// When both sides are empty, the selection is cleared with index -50 and the item
			// detail is hidden.
			if (!hasInventoryItems && !hasOtherItems)
			{
				GUISheetSelectableManager.ChangeSelectedArea(null, -50);
				GUISheetItemDetail.Show(null);
			}
			else if (hasInventoryItems && hasOtherItems)
			{
				GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea);
			}
			else
			{
				// When only one side has items, the selection moves to that side if it currently
				// sits on the empty side or nowhere. For example, an empty stash with the stash
				// table selected moves the selection to the inventory.
				bool noSelectedArea = GUISheetSelectableManager.Instance.actualSelectableArea == null;
				if (noSelectedArea || (hasInventoryItems && GUISheetSelectableManager.Instance.actualSelectableArea == gUISheetScrollItemTable))
				{
					GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea);
				}
				else if (noSelectedArea || (hasOtherItems && GUISheetSelectableManager.Instance.actualSelectableArea == GUIManager.GUISheet.inventoryArea))
				{
					GUISheetSelectableManager.ChangeSelectedArea(gUISheetScrollItemTable);
				}
			}
		}
		else if (!hasInventoryItems)
		{
			// Outside shop and stash, an empty inventory hands the selection to the area returned
			// by its OnSelectRight. Otherwise the inventory keeps its current index.
			GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea.OnSelectRight());
		}
		else
		{
			GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.inventoryArea, GUIManager.GUISheet.inventoryArea.GetSelectedIndex());
		}
	}

	/// <summary>
	/// Walks every Category value and loads each manager that GetManagerFromPrimaryCategory
	/// returns, skipping the nulls. It then loads the item tables and initialises the gear area.
	/// </summary>
	public void Load()
	{
		// The list stays empty until Init assigns one of the category lists.
		actualPrimCats = new List<GUISheetBasePrimaryManager.Category>();
		GUIManager.GUIDecorate.Load();
		GUISheetBasePrimaryManager.Category[] array = (GUISheetBasePrimaryManager.Category[])Enum.GetValues(typeof(GUISheetBasePrimaryManager.Category));
		foreach (GUISheetBasePrimaryManager.Category category in array)
		{
			GUISheetBasePrimaryManager managerFromPrimaryCategory = GetManagerFromPrimaryCategory(category);
			if (managerFromPrimaryCategory != null)
			{
				managerFromPrimaryCategory.Load();
			}
		}
		inventoryArea.Load();
		stashArea.Load();
		shopArea.Load();
		deathitemShopArea.Load();
		sellArea.Load();
		fireplaceManager.fireplaceArea.Load();
		gearArea.Init();
	}

	/// <summary>
	/// The default category must be in the chosen list. Otherwise
	/// GetActualManagerIndexFromPrimaryCategory returns -1 and the list lookup throws.
	/// </summary>
	public void Init(GUISheetBasePrimaryManager.Category _defaultPrimaryCat)
	{
		Init();
		GUISheetItemDetail.SetPosition(GUIManager.GUISheet.itemDetail);
		// Shop and fireplace take precedence over the hideout list, which applies whenever the
		// character has a hideout.
		if (_defaultPrimaryCat == GUISheetBasePrimaryManager.Category.Shop)
		{
			actualPrimCats = categoriesShop;
		}
		else if (_defaultPrimaryCat == GUISheetBasePrimaryManager.Category.Fireplace)
		{
			actualPrimCats = categoriesFireplace;
		}
		else if (Character.myHideout != null)
		{
			actualPrimCats = categoriesHideout;
		}
		else
		{
			actualPrimCats = categoriesNormal;
		}
		primaryMenu.InitMenu(actualPrimCats);
		SetPrimaryCategory(_defaultPrimaryCat);
	}

	/// <summary>
	/// indexManager must be a valid position in actualPrimCats.
	/// </summary>
	public void SetPrimaryCategory(int indexManager)
	{
		GetManagerFromPrimaryCategory(actualPrimCats[indexManager]);
		// actualManager is cleared before Unchoose runs, so it is already null during that call.
		if (actualManager != null)
		{
			GUISheetBasePrimaryManager previousManager = actualManager;
			actualManager = null;
			previousManager.Unchoose();
		}
		actualManager = GetManagerFromPrimaryCategory(actualPrimCats[indexManager]);
		// Three or fewer sub-entries use the fixed menu and more use the scrolling one, the same
		// threshold InitMenu uses for isScroller.
		if (actualManager.GetStringsForSecMenu().Count <= 3)
		{
			secondaryMenuNormal.InitMenu(actualManager.GetStringsForSecMenu());
			secondaryMenuNormal.SetActive(true);
			secondaryMenuScroll.SetActive(false);
			secondaryMenu = secondaryMenuNormal;
		}
		else
		{
			secondaryMenuScroll.InitMenu(actualManager.GetStringsForSecMenu());
			secondaryMenuScroll.SetActive(true);
			secondaryMenuNormal.SetActive(false);
			secondaryMenu = secondaryMenuScroll;
		}
		actualManager.Choose();
		actualManagerIndex = indexManager;
		primaryMenu.Choose(actualManager.GetPrimaryCategory());
		// The key is built from the enum name, so Inv gives GUISheet_CategoryName_Inv.
		string key = "GUISheet_CategoryName_" + actualManager.GetPrimaryCategory().ToString();
		nameCategoryTxt.text = StringsManager.Get(key);
		// Makes Update wait for the axis to return to zero, also after a click or Init.
		isMoved = true;
	}

	public void SetPrimaryCategory(GUISheetBasePrimaryManager.Category _prim)
	{
		SetPrimaryCategory(GetActualManagerIndexFromPrimaryCategory(_prim));
	}

	/// <summary>
	/// Returns null for any category that has no manager here, which is how Load skips it.
	/// </summary>
	public GUISheetBasePrimaryManager GetManagerFromPrimaryCategory(GUISheetBasePrimaryManager.Category prim)
	{
		switch (prim)
		{
		case GUISheetBasePrimaryManager.Category.Statuses:
			return statusesManager;
		case GUISheetBasePrimaryManager.Category.Char:
			return charManager;
		case GUISheetBasePrimaryManager.Category.Diary:
			return diaryManager;
		case GUISheetBasePrimaryManager.Category.Inv:
			return invmanager;
		case GUISheetBasePrimaryManager.Category.Fireplace:
			return fireplaceManager;
		case GUISheetBasePrimaryManager.Category.Crafting:
			return craftingManager;
		case GUISheetBasePrimaryManager.Category.Stash:
			return stashManager;
		case GUISheetBasePrimaryManager.Category.Shop:
			return shopManager;
		default:
			return null;
		}
	}

	/// <summary>
	/// Gives the position in the active list, or -1 when the category is not in it.
	/// </summary>
	public int GetActualManagerIndexFromPrimaryCategory(GUISheetBasePrimaryManager.Category prim)
	{
		return actualPrimCats.IndexOf(prim);
	}

	/// <summary>
	/// Wraps forward: at the last index it sets -1, so the following +1 gives 0.
	/// </summary>
	private void ChooseNextPrimaryCategory()
	{
		if (actualManagerIndex == actualPrimCats.Count - 1)
		{
			actualManagerIndex = -1;
		}
		SetPrimaryCategory(actualManagerIndex + 1);
	}

	/// <summary>
	/// Wraps backward: with 4 categories, index 0 becomes 4 and the following -1 gives 3.
	/// </summary>
	private void ChoosePreviousPrimaryCategory()
	{
		if (actualManagerIndex == 0)
		{
			actualManagerIndex = actualPrimCats.Count;
		}
		SetPrimaryCategory(actualManagerIndex - 1);
	}

	public override void CloseGUI()
	{
		GUIManager.CloseGUISheet();
		BaseCloseGUI();
	}

	public override HelpPosition GetHelpPosition()
	{
		return helpPosition;
	}

	/// <summary>
	/// Ends any drag and resets the quick-slot table before the normal close.
	/// </summary>
	public override void PermanentCloseGUI()
	{
		if (DDManager.inDrag)
		{
			DDManager.Reset();
		}
		invmanager.quickSlotArea.ResetTable();
		CloseGUI();
	}
}
