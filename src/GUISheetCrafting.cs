/*
 * Runs the crafting sheet. Load collects the requirement rows under the two layout groups and
 * hides them. ShowCraftingInfo looks up the recipe by the data's ID and fills those rows.
 * StartMiniGame opens the crafting minigame and stores the recipe in actualChoosedRecipe. When the
 * minigame reports a result, the nested listener ends the skill minigame, creates that stored
 * recipe with the result through Character, and closes the minigame with StopMinigame.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GUISheetCrafting : GUISheetBasePrimaryManagerWithSelectableAreaWithoutInv
{
    private class CraftingMinigameListener : MiniGame.OnMiniGameResultListener
    {
        public void onMiniGameResult(MiniGame.Result result)
        {
            // A neutral outcome is turned into bad, so crafting only ever receives a good or bad
            // result.
            if (result == MiniGame.Result.neutral)
            {
                result = MiniGame.Result.bad;
            }
            SkillActions.EndMiniGame(Skill.Type.Crafting, result);
            // Reads the recipe that StartMiniGame stored on the shared crafting manager, not the
            // one currently shown.
            Character.CreateRecipe(GUIManager.GUISheet.craftingManager.actualChoosedRecipe, result);
            GUIManager.GUISheet.craftingManager.StopMinigame();
        }
    }
    /// <summary>
    /// Both answers set the pointer of the last active minigame moving again. Yes also ends that
    /// minigame with a bad result.
    /// </summary>
    public class DialogYesNoCraftingEscape : GUIDialogManager.YesNoListener
    {
        public void onNo()
        {
            MiniGame.LastActiveMinigame.pointer.isInMove = true;
        }
        public void onYes()
        {
            MiniGame.LastActiveMinigame.pointer.isInMove = true;
            MiniGame.LastActiveMinigame.stopMiniGame(MiniGame.Result.bad);
        }
    }
    public TextMeshProUGUI txtTitle;
    public TextMeshProUGUI txtRequired;
    public VerticalLayoutGroup gridOfItemRequirements;
    public VerticalLayoutGroup gridOfOtherRequirements;
    [Header("Not touch")]
    public Recipe actualRecipe;
    public List<GUISheetCraftingRequirement> guiItemRequirements;
    public List<GUISheetCraftingRequirement> guiOtherRequirements;
    public Recipe actualChoosedRecipe;
    public override GUISheetBasePrimaryManager.Category GetPrimaryCategory()
    {
        return GUISheetBasePrimaryManager.Category.Crafting;
    }
    public override void Load()
    {
        // includeInactive is needed because the rows are kept hidden and must still be found.
        guiItemRequirements = new List<GUISheetCraftingRequirement>(gridOfItemRequirements.GetComponentsInChildren<GUISheetCraftingRequirement>(includeInactive: true));
        guiOtherRequirements = new List<GUISheetCraftingRequirement>(gridOfOtherRequirements.GetComponentsInChildren<GUISheetCraftingRequirement>(includeInactive: true));
        for (int i = 0; i < guiItemRequirements.Count; i++)
        {
            // The argument-less Load is also what ShowCraftingInfo uses to reset rows it does not
            // fill.
            guiItemRequirements[i].Load();
            guiItemRequirements[i].gameObject.SetActive(value: false);
        }
        for (int j = 0; j < guiOtherRequirements.Count; j++)
        {
            guiOtherRequirements[j].Load();
            guiOtherRequirements[j].gameObject.SetActive(value: false);
        }
        GUIManager.GUISheet.craftingArea.Load();
    }
    public override void OnChoose()
    {
    }
    public override void OnUnchoose()
    {
    }
    public void ShowCraftingInfo(GUICraftingData _data)
    {
        if (_data == null)
        {
            actualRecipe = null;
        }
        else
        {
            actualRecipe = Character.GetRecipeFromRecipesById(_data.RecipeID);
        }
        // Reached both for null data and for an ID that Character cannot resolve, and leaves the
        // sheet blank.
        if (actualRecipe == null)
        {
            txtTitle.text = string.Empty;
            txtRequired.text = string.Empty;
            GUISheetItemDetail.Show(null);
            for (int i = 0; i < guiItemRequirements.Count; i++)
            {
                guiItemRequirements[i].Load();
            }
            for (int j = 0; j < guiOtherRequirements.Count; j++)
            {
                guiOtherRequirements[j].Load();
            }
            return;
        }
        actualRecipe = Character.GetRecipeFromRecipesById(_data.RecipeID);
        txtTitle.text = actualRecipe.title;
        txtRequired.text = StringsManager.Get("GUICrafting_RequireMaterial");
        GUISheetItemDetail.Show(actualRecipe.resultItem);
        // k is one cursor shared by primary and secondary items, so secondary entries follow the
        // primaries. Nulls are skipped and extra entries are dropped. With 3 rows, 2 primaries and
        // 2 secondaries, rows 0 and 1 take the primaries, row 2 takes the first secondary, and the
        // last secondary is not shown.
        int k = 0;
        int index = 0;
        int itemRequirementCount = guiItemRequirements.Count;
        for (index = 0; index < actualRecipe.requireItemsPrimary.Count; index++)
        {
            if (actualRecipe.requireItemsPrimary[index] != null && k < itemRequirementCount)
            {
                guiItemRequirements[k].Load(actualRecipe.requireItemsPrimary[index]);
                k++;
            }
        }
        for (index = 0; index < actualRecipe.requireItemsSecondary.Count; index++)
        {
            if (actualRecipe.requireItemsSecondary[index] != null && k < itemRequirementCount)
            {
                guiItemRequirements[k].Load(actualRecipe.requireItemsSecondary[index]);
                k++;
            }
        }
        // Other requirement rows are filled in a fixed order: skills, statuses, SKs, then the
        // hideout row only when needHideout is set.
        int otherIndex = 0;
        for (index = 0; index < actualRecipe.requireSkills.Count; index++)
        {
            guiOtherRequirements[otherIndex].Load(actualRecipe.requireSkills[index]);
            otherIndex++;
        }
        for (index = 0; index < actualRecipe.requireStatuses.Count; index++)
        {
            guiOtherRequirements[otherIndex].Load(actualRecipe.requireStatuses[index]);
            otherIndex++;
        }
        for (index = 0; index < actualRecipe.requireSKs.Count; index++)
        {
            guiOtherRequirements[otherIndex].Load(actualRecipe.requireSKs[index]);
            otherIndex++;
        }
        if (actualRecipe.requireHideout.needHideout)
        {
            guiOtherRequirements[otherIndex].Load(actualRecipe.requireHideout);
            otherIndex++;
        }
        // Rows past the last filled index are reset so entries left from a previously shown recipe
        // disappear.
        for (index = k; index < guiItemRequirements.Count; index++)
        {
            guiItemRequirements[index].Load();
        }
        for (index = otherIndex; index < guiOtherRequirements.Count; index++)
        {
            guiOtherRequirements[index].Load();
        }
    }
    public void StartMiniGame(Recipe myRecipe)
    {
        Skill skill = Character.GetSkill(Skill.Type.Crafting);
        // The second difficulty value comes from GetAvg of 11 minus the crafting level and the
        // recipe's crafting difficulty. For example, level 4 passes 7.
        GUIManager.CreateGUIMinigame(skill.GetMasterisDifficulty(), NPCDifficultyDatabase.GetAvg(11 - skill.actualLvl, myRecipe.craftingDifficulty, 0, 0), new CraftingMinigameListener(), StringsManager.Get("GUIMinigame_Crafting"), MiniGame.GameType.crafting);
        actualChoosedRecipe = myRecipe;
        GUIManager.CheckCursor();
    }
    public void StopMinigame()
    {
        GUIManager.GUIMinigame.WantCloseGUI();
        GUIManager.CheckCursor();
    }
}
