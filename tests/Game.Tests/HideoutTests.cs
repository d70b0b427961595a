using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The hideout south of the spawn (id 1): walked into backwards, the player turns round and looks down at its floor.
public class HideoutTests : SceneTest
{
    public HideoutTests()
    {
        EnterCity(60);
        Do("axis Vertical -1", "axis Run 1", "wait 120", "axis Vertical 0", "axis Run 0", "wait 10", "mouse 470 0", "mouse 470 -130", "wait 2");
    }

    // Static state that the next test's scene starts without, as the game does: outside any hideout, no slot shown as selected.
    public override void Dispose()
    {
        base.Dispose();
        Character.place = Character.Place.Null;
        Character.myHideout = null;
        GUISheetSelectableManager.wantShowSelectableSlot = false;
    }

    static Hideout Hideout { get { return NetSyncManagerHideout.Get(1); } }

    // The cardboard bed (recipe 44, no material) from the hideout recipes, tried until the minigame has given as many.
    static void CraftBed(int beds = 1)
    {
        Do("press Inventory", "wait 2", "click CategoryCrafting", "axis GUIChooseSecondaryCategory 1", "wait 2", "axis GUIChooseSecondaryCategory 0", "wait 2", "axis GUIScrollListVertical0 -1", "axis GUIScrollListVertical0 0", "wait 2");
        for (int wait = 1; wait < 40 * beds && Character.HasItem(241) < beds; wait++)
            Do("press GUISheetSlotPressA", "wait " + (wait % 39 + 1), "press GUIConversationStopMinigame", "wait 30");
        Do("press Cancel", "wait 5");
    }

    // Decorate: the table's Usable category, a click on the bed's row, put down where the player looks; back to the neutral mode.
    static void BuildBed(string row = "GUIDecorateScrollTableSlot(Clone)")
    {
        Do("press StartDecorate", "wait 2", "press DecorateHoldToChoose", "wait 3", "axis GUIChooseSecondaryCategory 1", "wait 2", "axis GUIChooseSecondaryCategory 0",
            "wait 2", "click " + row, "wait 5", "press DecorateBuildItem", "wait 3", "press Cancel", "wait 3");
    }

    // The door's trigger makes the hideout the character's (first visit noted for the big notification) and the HUD's
    // behaviour tree shows it, with the behaviour help line; walking out ends it and hides both.
    [Fact]
    public void EnteringAndLeavingTheHideout()
    {
        Assert.Same(Hideout, Character.myHideout);
        Assert.Equal(Character.Place.Hideout, Character.place);
        Assert.Contains(1u, MainManager.config.foundedHO);
        Assert.Same(Hideout, HUDMainManager.Instance.HO_BehaviourTree.myHideout);
        Do("axis Vertical 1", "axis Run 1", "wait 100", "axis Vertical 0", "axis Run 0", "wait 5");
        Assert.Null(Character.myHideout);
        Assert.False(HUDMainManager.Instance.HO_BehaviourTree.gameObject.activeSelf);
        Assert.DoesNotContain("tmp_HelpAddBehaviour", Screen());
    }

    // A crafted bed is built (turned by DecorateRotate), relocated and removed back into the inventory.
    [Fact]
    public void BuildRotateRelocateAndRemoveABed()
    {
        CraftBed();
        Do("press StartDecorate", "wait 2", "press DecorateHoldToChoose", "wait 3", "axis GUIChooseSecondaryCategory 1", "wait 2", "axis GUIChooseSecondaryCategory 0",
            "wait 2", "click GUIDecorateScrollTableSlot(Clone)", "wait 5", "axis DecorateRotate 1", "wait 6", "axis DecorateRotate 0", "press DecorateBuildItem", "wait 3", "press Cancel", "wait 3");
        HideoutInteriorModel model = Hideout.builtInteriors.Values.Single().GetModel();
        Assert.Equal(35f, model.RotationY, 2);
        Vector3 at = model.transform.position;
        Do("press DecorateInteractRelocate", "wait 3", "mouse 470 -110", "wait 2", "press DecorateBuildItem", "wait 3");
        Assert.NotEqual(at, model.transform.position);
        int beds = Character.HasItem(241);
        Do("press DecorateInteractRemove", "wait 3");
        Assert.Empty(Hideout.builtInteriors);
        Assert.Equal(beds + 1, Character.HasItem(241));
    }

    // X in the hideout opens the behaviours, none free while the loadout is below 18 (maxLoadout 150 over 7 + 1);
    // eighteen beds (1 each) give one: A on the first shows it, X asks, yes chooses it.
    [Fact]
    public void ABehaviourIsChosenWhenTheLoadoutGivesOne()
    {
        Do("press GUISheetSlotPressX", "wait 3");
        Assert.True(GUIManager.GUIHideoutBehaviour.gameObject.activeSelf);
        Assert.False(Hideout.HasFreeBehaviours());
        Do("press Cancel", "wait 3");
        CraftBed(18);
        Do("press StartDecorate", "wait 2", "press DecorateHoldToChoose", "wait 3", "axis GUIChooseSecondaryCategory 1", "wait 2", "axis GUIChooseSecondaryCategory 0", "wait 2");
        for (int i = 0; i < 18; i++) Do("click GUIDecorateScrollTableSlot(Clone)", "wait 5", "press DecorateBuildItem", "wait 3", "press DecorateHoldToChoose", "wait 3");
        Do("press Cancel", "wait 3", "press Cancel", "wait 3");
        Assert.Equal(18, Hideout.actualLoadout);
        System.Func<float> result = () => Hideout.behaviour_Boost.Values.Sum() + Hideout.behaviour_Regeneration.Values.Sum() + Hideout.behaviour_Stash;
        float before = result();
        Do("press GUISheetSlotPressX", "wait 3", "press GUISheetSlotPressA", "wait 3", "press GUISheetSlotPressX", "wait 3", "press GUIDialogConfirm", "wait 3");
        Assert.Single(Hideout.hideoutBehaviours);
        Assert.False(Hideout.HasFreeBehaviours());
        Assert.NotEqual(before, result());
    }

    // Inspecting the built bed opens its upgrade, which spends the recipe's pin for stage 1 (loadout 1 to 3).
    [Fact]
    public void InspectAndUpgradeTheBed()
    {
        CraftBed();
        BuildBed();
        Do("press DecorateInteractInspect", "wait 3");
        Assert.True(GUIManager.GUIUpgradeInterior.gameObject.activeSelf);
        Assert.Equal("2/<color=#389E3D>1</color>    " + StringsManager.GetItemText("Item_208_title"), GUIManager.GUIUpgradeInterior.guiItemRequirements[0].GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Do("press GUISheetSlotPressA", "wait 3", "press GUIDialogConfirm", "wait 3");
        Assert.Equal(1, Hideout.builtInteriors.Values.Single().actualStage);
        Assert.Equal(1, Character.HasItem(208));
        Assert.Equal(3, Hideout.actualLoadout);
    }

    // Of two beds, the first upgraded from the sheet (A on it in the inventory, A, yes) is built at stage 1 from the
    // decorate table's row of the upgraded bed; the other bed stays in the inventory at stage 0, the table's one row.
    [Fact]
    public void ABedUpgradedFromTheSheetIsBuiltUpgraded()
    {
        CraftBed(2);
        Do("press Inventory", "wait 2", "click CategoryInv", "wait 2", "click SlotInventory(Clone)#" + Character.Inventory.FindIndex(item => item.id == 241), "wait 3",
            "press GUISheetSlotPressA", "wait 3", "press GUIDialogConfirm", "wait 3", "press Cancel", "wait 3");
        BuildBed("GUIDecorateScrollTableSlot(Clone)#" + GUIManager.GUIDecorate.itemTable.allSlots.Single(slot => ((HideoutInterior)slot.item).actualStage == 1).transform.GetSiblingIndex());
        Assert.Equal(1, Hideout.builtInteriors.Values.Single().actualStage);
        Assert.Equal(0, ((HideoutInterior)Character.Inventory.Single(item => item.id == 241)).actualStage);
        Assert.Equal(0, ((HideoutInterior)GUIManager.GUIDecorate.itemTable.allSlots.Single().item).actualStage);
    }

    // A bed built at the hideout's centre (the aim lowered all the way) is in focus: inspect opens its upgrade.
    [Fact]
    public void ABedAtTheCentreIsPicked()
    {
        CraftBed();
        Do("mouse 470 -400", "wait 2");
        BuildBed();
        Assert.True((Hideout.builtInteriors.Values.Single().GetModel().transform.position - Hideout.transform.position).magnitude < 1f);
        Do("press DecorateInteractInspect", "wait 3");
        Assert.True(GUIManager.GUIUpgradeInterior.gameObject.activeSelf);
    }

    // The sheet's Stash category: a click puts the inventory's first item into the stash, a click on it takes it back;
    // put in again, a drag from the stash onto the inventory takes it back once.
    [Fact]
    public void StashAddAndTake()
    {
        Do("press Inventory", "wait 2", "click CategoryStash", "wait 2", "click SlotInventory(Clone)#0", "wait 3");
        Assert.Equal(300u, Hideout.stash.content.Single().id);
        Assert.Equal(0, Character.HasItem(300));
        Do("click SlotStash(Clone)#0", "wait 3");
        Assert.Empty(Hideout.stash.content);
        Assert.Equal(1, Character.HasItem(300));
        Do("click SlotInventory(Clone)#0", "wait 3", "drag SlotStash(Clone)#0 SlotInventory(Clone)#0", "wait 3", "press Cancel", "wait 3");
        Assert.Empty(Hideout.stash.content);
        Assert.Equal(1, Character.HasItem(300));
    }

    // Quitting to the menu saves the world with the hideout; resuming restores the built bed and the stash, and the
    // world's later parts (fireplaces, lockers, vending machines) load too.
    [Fact]
    public void ResumingRestoresTheHideout()
    {
        CraftBed();
        BuildBed();
        Do("press Cancel", "wait 3", "press Inventory", "wait 2", "click CategoryStash", "wait 2", "click SlotInventory(Clone)#0", "wait 3", "press Cancel", "wait 3");
        Vector3 at = Hideout.builtInteriors.Values.Single().GetModel().transform.position;
        var errors = new List<string>();
        Application.LogCallback log = (text, stack, type) => { if (type == LogType.Error) errors.Add(text); };
        Application.logMessageReceived += log;
        Do("key Escape", "wait 2", "click QuitToMenu", "wait 3", "click ButtonStartGame", "click ButtonHost", "wait 5", "click Creategame", "wait 30");
        Application.logMessageReceived -= log;
        Assert.Equal(at, Hideout.builtInteriors.Values.Single().GetModel().transform.position);
        Assert.Equal(300u, Hideout.stash.content.Single().id);
        Assert.DoesNotContain(errors, e => e.StartsWith("Failed to deserialize"));
    }
}
