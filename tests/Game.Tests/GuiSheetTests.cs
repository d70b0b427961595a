/*
 * Exercises the character sheet's windows on an inactive root. SheetScene puts GUIManager,
 * Character and the sheet singletons into statics, and the tests call by hand the methods that
 * GUISheet.Init, GUIManager.Awake and Character.Awake would call. GUISheetSelectableManager is the
 * shared state most tests watch: its actualSelectableArea, together with each area's GetSelected,
 * shows which list has input. The crafting tests load four recipes, filter them by secondary
 * category and check which rows are active and which recipe is chosen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GuiSheetTests
{
    // What the sheet windows need from the scene: GUIManager with its windows and the Character, on
    // an inactive root: set up as a scene sets them, not awake. Dispose restores every static set.
    sealed class SheetScene : IDisposable
    {
        public readonly GameObject root = new GameObject("GUI");
        public readonly GUIManager gui;
        /// <summary>
        /// Only top-level objects are listed here; children are destroyed with their parent.
        /// </summary>
        readonly List<GameObject> objects = new List<GameObject>();
        /// <summary>
        /// Puts back every static the constructor overwrites; it runs last in Dispose.
        /// </summary>
        readonly Action restore;

        public SheetScene()
        {
            // Every static is read before any is changed, so restore returns exactly the values in
            // force before the test.
            GUIManager gui0 = GUIManager.Instance; Character character0 = Character.Instance; Hideout hideout0 = Character.myHideout;
            GUISheetSelectableManager selection0 = GUISheetSelectableManager.Instance; GUISheetItemDetail detail0 = GUISheetItemDetail.Instance;
            TranslatedStrings guiStrings0 = StringsManager.strings_gui, itemStrings0 = StringsManager.strings_items;
            GameConfiguration.GameConfigurationData config0 = GameConfiguration.goldenConfig;
            HUD_HideoutBehaviourTree tree0 = HUD_HideoutBehaviourTree.Instance; bool canChoose0 = HUD_HideoutBehaviourTree.canChoose;
            HUDMainManager hud0 = HUDMainManager.Instance;
            restore = () => {
                GUIManager.Instance = gui0; Character.Instance = character0; Character.myHideout = hideout0;
                GUISheetSelectableManager.Instance = selection0; GUISheetItemDetail.Instance = detail0;
                StringsManager.strings_gui = guiStrings0; StringsManager.strings_items = itemStrings0;
                GameConfiguration.goldenConfig = config0;
                HUD_HideoutBehaviourTree.Instance = tree0; HUD_HideoutBehaviourTree.canChoose = canChoose0; HUDMainManager.Instance = hud0;
            };
            objects.Add(root);
            // The root is deactivated before any component is added, so none of them wakes. Their
            // fields can then be filled as a scene would fill them, and the Awake-time work is
            // done by hand in the tests.
            root.SetActive(false);
            GUIManager.Instance = gui = root.AddComponent<GUIManager>();
            Character.Instance = root.AddComponent<Character>();
            // Character.AddRecipe is used on this character later, with the per-type counts
            // starting at zero for all three types.
            Character.Instance.countRecipesInCategories = new Dictionary<Recipe.Type, int> { { Recipe.Type.Item, 0 }, { Recipe.Type.Structure, 0 }, { Recipe.Type.Cook, 0 } };
            Character.myHideout = null;
            GUISheetItemDetail.Instance = null;
            GUISheetSelectableManager.Instance = new GUISheetSelectableManager();
            StringsManager.strings_gui = StringsManager.strings_items = new TranslatedStrings(); // no texts: keys show
            GameConfiguration.goldenConfig = new GameConfiguration.GameConfigurationData();
        }

        /// <summary>
        /// Without a parent, the object is recorded for Dispose; with one, it goes with that
        /// parent. SetParent with false keeps the local position.
        /// </summary>
        public T Add<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            if (parent == null) objects.Add(go); else go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Hides the detail content, destroys the recorded objects, then puts the statics back.
        /// </summary>
        public void Dispose()
        {
            gui.itemDetailContent.Hide(); // its language handler stays subscribed, and does nothing while hidden
            foreach (GameObject go in objects) UnityEngine.Object.DestroyImmediate(go);
            restore();
        }
    }

    /// <summary>
    /// Every requirement list is empty, so the recipe has no conditions. The title "recipe N" lets
    /// tests check the shown title against the id.
    /// </summary>
    static Recipe NewRecipe(uint id, Recipe.Type type)
    {
        return new Recipe { id = id, type = type, title = "recipe " + id,
            requireItemsPrimary = new List<RecipeRequireItem>(), requireItemsSecondary = new List<RecipeRequireItem>(),
            requireSkills = new List<RecipeRequireSkill>(), requireStatuses = new List<RecipeRequireStatus>(),
            requireSKs = new List<RecipeRequireSK>(), requireMasteries = new List<RecipeRequireMasteries>(),
            requireHideout = new RecipeRequireHideout() };
    }

    // The crafting tab of an open sheet, with the character's recipes 1 and 3 (items), 2
    // (structure) and 4 (cook) loaded into its list.
    static GUISheetCrafting OpenCraftingTab(SheetScene scene)
    {
        // The sheet is reached through GUIManager, which the scene set as GUIManager.Instance.
        GUISheet sheet = GUIManager.GUISheet;
        // The row prefab sits under the inactive root, so the prefab itself never wakes.
        sheet.craftingArea.elementPrefab = scene.Add<GUISheetCraftingScrollListElement>("craftingRow", scene.root.transform).transform;
        sheet.craftingArea.diameter = 8; // rows in view, set in the scene
        // Added in the order 1, 2, 3, 4; the list shows its rows in the character's order.
        foreach (Recipe recipe in new[] { NewRecipe(1, Recipe.Type.Item), NewRecipe(2, Recipe.Type.Structure), NewRecipe(3, Recipe.Type.Item), NewRecipe(4, Recipe.Type.Cook) })
            Character.AddRecipe(recipe, false);
        // Load builds the rows, one per known recipe; allElements follows Character.Recipes.
        sheet.craftingManager.Load();
        // What GUISheet.Init and SetPrimaryCategory(Crafting) leave behind.
        sheet.isActive = true;
        sheet.actualManager = sheet.craftingManager;
        // Choose makes the crafting list the selected area and applies the first secondary
        // category, items.
        sheet.craftingManager.Choose();
        return sheet.craftingManager;
    }

    /// <summary>
    /// Checks that exactly the rows in elements are active and every filtered-out row is inactive,
    /// then returns the shown ids in row order.
    /// </summary>
    static uint[] ShownRecipeIds(GUISheetScrollListFilterCrafting list)
    {
        Assert.All(list.allElements, row => Assert.Equal(list.elements.Contains(row), row.gameObject.activeSelf));
        return list.elements.Select(row => ((GUISheetCraftingScrollListElement)row).myRecipe.id).ToArray();
    }

    [Fact]
    public void SelectingAnAreaDeselectsThePreviousOneFirstAndNullOnlyClearsTheSelection()
    {
        using (var scene = new SheetScene())
        {
            GUISheetScrollItemTableInventory inventory = GUIManager.GUISheet.inventoryArea; // its Deselect clears the manager's area
            var buffs = scene.Add<GUISheetPrimStatusesScrollList>("buffs");
            // Selecting buffs after inventory deselects inventory first, and inventory's Deselect
            // also hides its object.
            GUISheetSelectableManager.ChangeSelectedArea(inventory);
            GUISheetSelectableManager.ChangeSelectedArea(buffs);
            Assert.False(inventory.GetSelected() || inventory.gameObject.activeSelf);
            Assert.Same(buffs, GUISheetSelectableManager.Instance.actualSelectableArea);
            Assert.True(buffs.GetSelected());

            // Selecting the selected area again (as GUISheet.Filter does) leaves it selected.
            GUISheetSelectableManager.ChangeSelectedArea(buffs, buffs.GetSelectedIndex());
            Assert.True(buffs.GetSelected() && buffs.gameObject.activeSelf);

            // A null area, here with index -50, deselects buffs and leaves no area selected.
            GUISheetSelectableManager.ChangeSelectedArea(null, -50);
            Assert.False(buffs.GetSelected());
            Assert.Null(GUISheetSelectableManager.Instance.actualSelectableArea);
        }
    }

    [Fact]
    public void CraftingTabShowsOnlyTheRecipesOfTheChosenTypeAndFillsThePageWithTheChosenRow()
    {
        using (var scene = new SheetScene())
        {
            GUISheetCrafting crafting = OpenCraftingTab(scene);
            GUISheetScrollListFilterCrafting list = GUIManager.GUISheet.craftingArea;
            Assert.Same(list, GUISheetSelectableManager.Instance.actualSelectableArea);
            // The items filter shows recipes 1 and 3 in the character's order. The first row,
            // recipe 1, is chosen and its title is shown.
            Assert.Equal(new uint[] { 1, 3 }, ShownRecipeIds(list));
            Assert.Equal(1u, crafting.actualRecipe.id);
            Assert.Equal("recipe 1", crafting.txtTitle.text);

            crafting.SetSecondaryCategory(1); // the secondary menu's second entry: structures
            Assert.Equal(new uint[] { 2 }, ShownRecipeIds(list));
            // The only structure row, recipe 2, becomes the chosen recipe.
            Assert.Equal(2u, crafting.actualRecipe.id);

            // A click picks a row; the list selected again with the default index keeps it.
            crafting.SetSecondaryCategory(0);
            // With items shown again, elements[1] is recipe 3, and a left click makes it the
            // active row.
            list.elements[1].OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Left });
            // Deselecting the list and selecting it again with the default index keeps row 1
            // active and recipe 3 chosen, instead of returning to the first row.
            GUISheetSelectableManager.ChangeSelectedArea(null, -50);
            GUISheetSelectableManager.ChangeSelectedArea(list);
            Assert.Same(list.elements[1], list.activeElement);
            Assert.Equal(3u, crafting.actualRecipe.id);
        }
    }

    [Fact]
    public void RecipeLearnedWhileTheCraftingListIsOpenGetsItsRowInTheCharactersOrder()
    {
        using (var scene = new SheetScene())
        {
            OpenCraftingTab(scene);
            GUISheetScrollListFilterCrafting list = GUIManager.GUISheet.craftingArea;
            // The static event is removed in finally, so the destroyed list does not stay
            // subscribed for later tests.
            Character.RecipesChanged += list.Character_RecipesChanged; // as Character.Awake subscribes it
            // Recipe 12 is a cook recipe, hidden under the items filter; recipe 0 is an item
            // recipe and must appear.
            try { Character.AddRecipe(NewRecipe(12, Recipe.Type.Cook), false); Character.AddRecipe(NewRecipe(0, Recipe.Type.Item), false); }
            finally { Character.RecipesChanged -= list.Character_RecipesChanged; }
            // allElements has one row per known recipe in Character.Recipes' order, including both
            // new ones.
            Assert.Equal(Character.Recipes.Select(r => r.id), list.allElements.Select(row => row.myRecipe.id));
            // Recipe 0 comes before 1 and 3 among the shown rows, and the first row is the active
            // one.
            Assert.Equal(new uint[] { 0, 1, 3 }, ShownRecipeIds(list));
            Assert.Same(list.elements[0], list.activeElement);
        }
    }

    [Fact]
    public void StatusesSheetOpensItsFirstPageAndSwitchingPagesClearsTheSelection()
    {
        using (var scene = new SheetScene())
        {
            // A statuses manager with two secondary pages: index 0 is the parameter page with its
            // list, and index 1 is the addictions page.
            var statuses = scene.Add<GUISheetPrimaryManagerWithSecManagers>("statuses");
            var second = scene.Add<GUISheetStatusesSecond>("second", statuses.transform);
            var list = scene.Add<GUISheetPrimStatusesScrollList>("secondList", second.transform);
            second.scrollListParameters = list;
            var addictions = scene.Add<GUISheetStatusesAdiction>("addictions", statuses.transform);
            statuses.secondaryManagers.AddRange(new GUISheetBaseSecondaryManager[] { second, addictions });
            // Choose opens page 0, activating it and selecting its list.
            statuses.Choose();
            Assert.True(second.gameObject.activeSelf && list.GetSelected());

            // Switching to the addictions page clears the selection, unselects and hides page 0,
            // and shows page 1.
            statuses.SetSecondaryCategory(1);
            Assert.Null(GUISheetSelectableManager.Instance.actualSelectableArea);
            Assert.False(list.GetSelected() || second.gameObject.activeSelf);
            Assert.True(addictions.gameObject.activeSelf);

            // Going back hides the addictions page and selects the list again.
            statuses.SetSecondaryCategory(0);
            Assert.False(addictions.gameObject.activeSelf);
            Assert.True(list.GetSelected());

            // Unchoose leaves nothing selected and hides both the page and the manager.
            statuses.Unchoose();
            Assert.Null(GUISheetSelectableManager.Instance.actualSelectableArea);
            Assert.False(second.gameObject.activeSelf || statuses.gameObject.activeSelf);
        }
    }

    [Fact]
    public void ItemDetailShowsOnlyOncePlacedAndShowsTheWholeStack()
    {
        using (var scene = new SheetScene())
        {
            GUISheetItemDetailContent content = GUISheetItemDetail.Content;
            content.OnAwake(true); // as GUIManager.Awake does
            // A stack of three, each unit weighing 0.5 and priced at 4.
            var stack = new Scrap { title = "Can", weight = 0.5f, price = 4, isStockable = true, actualStockCount = 3 };
            // Before SetPosition the content has no place in the sheet, so Show keeps it hidden.
            GUISheetItemDetail.Show(stack);
            Assert.False(content.gameObject.activeSelf);

            GUISheetItemDetail.SetPosition(GUIManager.GUISheet.itemDetail); // as GUISheet.Init does
            Assert.Same(GUIManager.GUISheet.itemDetail.transform, content.transform.parent);
            GUISheetItemDetail.Show(stack);
            Assert.True(content.gameObject.activeSelf);
            Assert.Equal("Can", content.txtTitle.text);
            // Weight and price cover the whole stack. The weight is 0.5 × 3 = 1.5, formatted with
            // "#0.0" in the current culture, and the price is 4 × 3 = 12.
            Assert.Equal(1.5f.ToString("#0.0"), content.txtWeight.text);
            Assert.Equal("12", content.txtPrice.text);

            // Show(null) keeps the window open but blanks the price.
            GUISheetItemDetail.Show(null);
            Assert.True(content.gameObject.activeSelf);
            Assert.Equal(string.Empty, content.txtPrice.text);

            GUISheetItemDetail.Hide();
            Assert.False(content.gameObject.activeSelf);
            // Unplaced after Hide, the content stays hidden on a later Show.
            GUISheetItemDetail.SetPosition(null);
            GUISheetItemDetail.Show(stack);
            Assert.False(content.gameObject.activeSelf);
        }
    }

    [Fact]
    public void HideoutTreeLetsChooseOnlyWhileTheLoadoutUnlocksMoreBehavioursThanAreChosen()
    {
        using (var scene = new SheetScene())
        {
            // One more behaviour per 100 / (4 + 1) = 20 of loadout; interiors weigh 10, 20, 30 by stage.
            GameConfiguration.goldenConfig.hideout = new GameConfiguration.GameConfigurationData.HideoutConfig
            { maxLoadout = 100, maxCountBehaviour = 4, hideoutInterior_Loadouts = new List<int> { 10, 20, 30 } };
            HUDMainManager.Instance = scene.root.AddComponent<HUDMainManager>();
            HUD_HideoutBehaviourTree tree = HUDMainManager.Instance.HO_BehaviourTree;
            tree.behaviourIcons = Enumerable.Range(0, 4).Select(i => scene.Add<Image>("icon" + i, tree.transform)).ToArray();
            tree.Load();
            var hideout = scene.Add<Hideout>("hideout");
            Character.myHideout = hideout; // entering, as Hideout.MyOnTriggerEnter does
            tree.SetHideout(hideout);

            // Interior 1 at stage 2 weighs 30 and interior 2 at stage 0 weighs 10. That makes a
            // loadout of 40, and 40 / 20 gives two unlocked behaviours.
            hideout.builtInteriors.Add(1, new HideoutInterior { actualStage = 2 });
            hideout.builtInteriors.Add(2, new HideoutInterior { actualStage = 0 });
            hideout.ActualizeLoadout(); // loadout 40: two behaviours (the hideout's own count is refreshed only later)
            Assert.True(HUD_HideoutBehaviourTree.canChoose);
            // Two unlocked and none chosen: two free slots, then two locked ones.
            Assert.Equal(new[] { tree.spriteFreeSlot, tree.spriteFreeSlot, tree.spriteLockedSlot, tree.spriteLockedSlot }, tree.behaviourIcons.Select(i => i.sprite));

            // Leaving turns canChoose off and hides the tree; entering again turns canChoose back
            // on.
            tree.SetHideout(null); // leaving
            Assert.False(HUD_HideoutBehaviourTree.canChoose || tree.gameObject.activeSelf);
            tree.SetHideout(hideout);
            Assert.True(HUD_HideoutBehaviourTree.canChoose);

            // Two chosen against two unlocked leaves nothing to choose once Actualize runs.
            hideout.hideoutBehaviours.AddRange(new uint[] { 1, 2 }); // chosen, as NetSyncManagerHideout adds them
            tree.Actualize();
            Assert.False(HUD_HideoutBehaviourTree.canChoose);
        }
    }
}
