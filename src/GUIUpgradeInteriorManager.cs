/*
 * Screen for upgrading a hideout interior to its next stage. SetInterior stores the interior, slot
 * and hideout, then calls IsDirty. IsDirty rechecks whether an upgrade is possible, refreshes the
 * item detail, looks up the next stage's recipe and shows its requirements. Update calls IsDirty
 * again whenever the interior's stage changes. Upgrading goes through a yes/no dialog, whose
 * listener upgrades from the inventory when there is no hideout, or otherwise asks the hideout
 * network sync to do it, and then closes the screen.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIUpgradeInteriorManager : BaseGUIManager {
    /// <summary>
    /// Stage last shown; each focused frame compares it with the interior's current stage to detect
    /// changes.
    /// </summary>
    public int myInteriorActualStage = 0;
    public bool canBeUpgraded = false;
    public HideoutInterior myInterior;
    public uint slotIndex;
    public Hideout myHideout;
    public Recipe myRecipe;

    public bool haveMaterialForUpgrade;
    public GUISheetItemDetail itemDetail;
    public GUIUpgradeInteriorSlot slotBefore;
    public GUIUpgradeInteriorSlot slotAfter;
    public Image arrowImg;

    [Header("Requirements")]
    public GameObject gridOfItemRequirements;
    public GameObject gridOfOtherRequirements;
    public List<GUISheetCraftingRequirement> guiItemRequirements;
    public List<GUISheetCraftingRequirement> guiOtherRequirements;
    public TextMeshProUGUI tmp_Requirements_Title;

    [Header("HelpPosition")]
    public HelpPosition helpPosition;

    /// <summary>
    /// Collects the requirement widgets, including inactive ones, then empties and hides each of
    /// them.
    /// </summary>
    public void Load() {
        guiItemRequirements = new List<GUISheetCraftingRequirement>(gridOfItemRequirements.GetComponentsInChildren<GUISheetCraftingRequirement>(true));
        guiOtherRequirements = new List<GUISheetCraftingRequirement>(gridOfOtherRequirements.GetComponentsInChildren<GUISheetCraftingRequirement>(true));
        for(int i = 0; i < guiItemRequirements.Count; i++) {
            guiItemRequirements[i].Load(null);
            guiItemRequirements[i].gameObject.SetActive(false);
        }
        for(int i = 0; i < guiOtherRequirements.Count; i++) {
            guiOtherRequirements[i].Load(null);
            guiOtherRequirements[i].gameObject.SetActive(false);
        }
    }

    public void ShowCraftingInfo(Recipe actualRecipe) {
        // The before and after slots show the current and next stage, or are hidden together with
        // the arrow when no upgrade is possible.
        if(this.canBeUpgraded) {
            this.slotBefore.Set(myInterior, myInterior.actualStage);
            this.slotAfter.Set(myInterior, myInterior.actualStage + 1);
            arrowImg.gameObject.SetActive(true);
        }
        else {
            this.slotBefore.Set(null, 0);
            this.slotAfter.Set(null, 0);
            arrowImg.gameObject.SetActive(false);
        }

        if(actualRecipe == null) {
            tmp_Requirements_Title.text = StringsManager.Get("GUIUpgradeInterior_CantBeUpgraded");
            int i = 0;
            for(i = 0; i < guiItemRequirements.Count; i++) {
                guiItemRequirements[i].Load(null);
            }
            for(i = 0; i < guiOtherRequirements.Count; i++) {
                guiOtherRequirements[i].Load(null);
            }
        }
        else {
            tmp_Requirements_Title.text = StringsManager.Get("GUIUpgradeInterior_Requirements");
            // Primary and then secondary item requirements share one counter; null entries are
            // skipped, and entries beyond the number of widgets are dropped.
            int itemSequenceCount = 0;

            int i = 0;
            int maxItemReqs = guiItemRequirements.Count;
            for(i = 0; i < actualRecipe.requireItemsPrimary.Count; i++) {
                if(actualRecipe.requireItemsPrimary[i] == null)
                    continue;
                if(itemSequenceCount >= maxItemReqs)
                    continue;
                guiItemRequirements[itemSequenceCount].Load(actualRecipe.requireItemsPrimary[i]);
                itemSequenceCount++;
            }

            for(i = 0; i < actualRecipe.requireItemsSecondary.Count; i++) {
                if(actualRecipe.requireItemsSecondary[i] == null)
                    continue;
                if(itemSequenceCount >= maxItemReqs)
                    continue;
                guiItemRequirements[itemSequenceCount].Load(actualRecipe.requireItemsSecondary[i]);
                itemSequenceCount++;
            }
            
            int otherSequenceCount = 0;

            // Other requirements fill widgets in a fixed order: skills, statuses, requireSKs, and
            // then the hideout requirement when one is needed.
            for(i = 0; i < actualRecipe.requireSkills.Count; i++) {
                guiOtherRequirements[otherSequenceCount].Load(actualRecipe.requireSkills[i]);
                otherSequenceCount++;
            }
            for(i = 0; i < actualRecipe.requireStatuses.Count; i++) {
                guiOtherRequirements[otherSequenceCount].Load(actualRecipe.requireStatuses[i]);
                otherSequenceCount++;
            }
            for(i = 0; i < actualRecipe.requireSKs.Count; i++) {
                guiOtherRequirements[otherSequenceCount].Load(actualRecipe.requireSKs[i]);
                otherSequenceCount++;
            }

            if(actualRecipe.requireHideout.needHideout) {
                guiOtherRequirements[otherSequenceCount].Load(actualRecipe.requireHideout);
                otherSequenceCount++;
            }

            // Leftover widgets are emptied so that requirements from an earlier recipe don't stay
            // visible. Example: with 6 widgets, 2 primary and 1 secondary item, widgets 0 to 2 are
            // filled and 3 to 5 are cleared.
            for(i = itemSequenceCount; i < guiItemRequirements.Count; i++) {
                guiItemRequirements[i].Load(null);
            }

            for(i = otherSequenceCount; i < guiOtherRequirements.Count; i++) {
                guiOtherRequirements[i].Load(null);
            }
        }
    }

    public void SetInterior(HideoutInterior inter, uint _slotIndex, Hideout _ho) {
        Init();
        this.slotIndex = _slotIndex;
        this.myInterior = inter;
        this.myHideout = _ho;
        IsDirty();
    }

    private void Update() {
        // BaseUpdate runs every frame, but input and stage checks run only while the screen is
        // focused.
        BaseUpdate();
        if(isFocused) {
            if(this.myInteriorActualStage != myInterior.actualStage)
                IsDirty();
            if(canBeUpgraded && KeyManager.GetButtonDown("GUISheetSlotPressA", "Upgrade_HideoutInterior", OnClick_UpgradeIt)) {
                OnClick_UpgradeIt();
            }
            if(KeyManager.GetButtonDown("Cancel", "close", WantCloseGUI)) {
                WantCloseGUI();
            }
        }
    }


    public void OnClick_UpgradeIt() {
        // Without materials the dialog never opens; the cheat-console variant below skips this
        // check.
        if(!this.haveMaterialForUpgrade) {
            BigNotificationManager.ShowText("BigNotif_UpgradeInterior_NotEnoughMaterial", StringsManager.Get("BigNotif_UpgradeInterior_NotEnoughMaterial"));
            return;
        }
        GUIManager.CreateGUIDialogYesNo(StringsManager.Get("GUIUpgradeInterior_AreYouSureToUpgrade"), new DialogToUpgradeListener(myInterior, slotIndex, myHideout, false));
    }

    public void OnClick_UpgradeItFromCheatConsole() {
        GUIManager.CreateGUIDialogYesNo(StringsManager.Get("GUIUpgradeInterior_AreYouSureToUpgrade"), new DialogToUpgradeListener(myInterior, slotIndex, myHideout, true));
    }

    public override void CloseGUI() {
        BaseCloseGUI();
        GUIManager.CloseGUIUpgradeInterior();
    }

    public override void PermanentCloseGUI() {
        this.CloseGUI();
    }

    public override HelpPosition GetHelpPosition() {
        return helpPosition;
    }

    /// <summary>
    /// Holds the interior, slot and hideout captured when the dialog was opened, for use once the
    /// player confirms.
    /// </summary>
    public class DialogToUpgradeListener : GUIDialogManager.YesNoListener {
        public HideoutInterior item;

        public uint slotIndex;
        public Hideout myHideout;
        public bool fromCheatConsole = false;
        public DialogToUpgradeListener(HideoutInterior _item, uint _slotindex, Hideout _ho, bool _fromCheatConsole) {
            this.item = _item;
            this.slotIndex = _slotindex;
            this.myHideout = _ho;
            this.fromCheatConsole = _fromCheatConsole;
        }

        public void onNo() {
        
        }

        public void onYes() {
            // A null hideout means the interior is upgraded locally from the inventory; otherwise
            // the request goes through the hideout network sync.
            if(myHideout == null) {
                item.UpgradeFromInventory(slotIndex);                    
            }
            else {
                NetSyncManagerHideout.Instance.Action_WantUpgradeInterior(slotIndex);
            }
            GUIManager.GUIUpgradeInterior.WantCloseGUI();
        }
    }

    public void IsDirty() {
        if(myInterior == null) return;
        canBeUpgraded = myInterior.CanBeUpgraded();
        myInterior.StringsManager_LanguageChanged();

        itemDetail.mySpecificContent.ShowItem(myInterior);


        this.myInteriorActualStage = myInterior.actualStage;

        // Recipes are indexed by stage, so an interior at stage 0 looks up recipes[1], the recipe
        // for stage 1.
        this.myRecipe = canBeUpgraded ? RecipeDatabase.GetRecipe(myInterior.recipes[myInterior.actualStage + 1]) : null;

        ShowCraftingInfo(this.myRecipe);
        // Materials are checked only when a recipe exists; otherwise upgrading stays blocked.
        if(this.myRecipe != null)
            this.haveMaterialForUpgrade = this.myRecipe.IsAvaliable();
        else
            this.haveMaterialForUpgrade = false;
    }
}
