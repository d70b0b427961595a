/*
 * Crafting recipe data. Load subscribes the title to language changes, builds the hideout
 * requirement from needHO, strips placeholder entries from each requirement list, and turns each
 * masteries text into a skill type and a level. IsAvaliable then checks the hideout and every
 * remaining requirement and returns false at the first one that fails. Load must run before
 * IsAvaliable, because requireHideout is only created in Load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class Recipe {

    public uint id { get; set; }

    public enum Type {
        Structure,
        Cook,
        Item
    }
    public Type type { get; set; }

    public string title { get; set; }
    public string titleKey;
    public string description { get; set; }
    public string descriptionKey;
    public bool needHO { get; set; }
    public Sprite icon;
    public int craftingDifficulty { get; set; }
    public uint resultItemId { get; set; }
    public BaseItem resultItem;

    public List<RecipeRequireItem> requireItemsPrimary { get; set; }
    public List<RecipeRequireItem> requireItemsSecondary { get; set; }

    public List<RecipeRequireSkill> requireSkills { get; set; }

    public List<RecipeRequireStatus> requireStatuses { get; set; }

    public List<RecipeRequireSK> requireSKs { get; set; }

    public List<RecipeRequireMasteries> requireMasteries { get; set; }

    public RecipeRequireHideout requireHideout;

    public void Load() {
        // Subscribes, then calls the handler once, so title is set at once and follows later
        // language changes. Each call to Load adds another subscription.
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        StringsManager_LanguageChanged();

        requireHideout = new RecipeRequireHideout();
        requireHideout.needHideout = this.needHO;

        // Entries with itemID 0 are placeholders. After RemoveAt, i is decremented so the element
        // that shifted into slot i is checked as well.
        for (int i = 0; i < requireItemsPrimary.Count; i++) {
            if (requireItemsPrimary[i].itemID == 0) {
                requireItemsPrimary.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < requireItemsSecondary.Count; i++) {
            if (requireItemsSecondary[i].itemID == 0) {
                requireItemsSecondary.RemoveAt(i);
                i--;
            }
        }
        // The same removal pass as for items, applied to skills, statuses, SKs and masteries using
        // their NOTHING values.
        for (int i = 0; i < requireSkills.Count; i++) {

            if (requireSkills[i].skillType == Skill.Type.NOTHING) {
                requireSkills.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < requireStatuses.Count; i++) {

            if (requireStatuses[i].statusType == CharacterStatus.Type.NOTHING) {
                requireStatuses.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < requireSKs.Count; i++) {

            if (requireSKs[i].skType == "NOTHING") {
                requireSKs.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < requireMasteries.Count; i++) {

            if (requireMasteries[i].masteriesType == "NOTHING") {
                requireMasteries.RemoveAt(i);
                i--;
                continue;
            }
            // A type text containing "Master" gives level 1 and one containing "Expert" gives
            // level 2. Any other text leaves masteries unchanged.
            if (requireMasteries[i].masteriesType.Contains("Master")) {
                requireMasteries[i].masteries = 1;
            } else if (requireMasteries[i].masteriesType.Contains("Expert")) {
                requireMasteries[i].masteries = 2;
            }
            // What remains after removing both words must parse as a Skill.Type, or Enum.Parse
            // throws. For example, "Expert" followed by a skill name leaves just that name.
            string skillText = requireMasteries[i].masteriesType.Replace("Master", "");
            skillText = skillText.Replace("Expert", "");
            requireMasteries[i].skillType = (Skill.Type)Enum.Parse(typeof(Skill.Type), skillText);
        }
    }
    /// <summary>
    /// Only title is refreshed, from titleKey; descriptionKey is not read here.
    /// </summary>
    public void StringsManager_LanguageChanged() {
        title = StringsManager.GetItemText(titleKey);
    }
    /// <summary>
    /// Checks run in a fixed order and stop at the first unmet requirement. An empty list passes.
    /// </summary>
    public bool IsAvaliable() {

        if (!requireHideout.IsAvailable()) return false;

        for (int i = 0; i < requireItemsPrimary.Count; i++) {
            if (!requireItemsPrimary[i].IsAvailable()) return false;
        }
        for (int i = 0; i < requireItemsSecondary.Count; i++) {
            if (!requireItemsSecondary[i].IsAvailable()) return false;
        }
        for (int i = 0; i < requireSkills.Count; i++) {
            if (!requireSkills[i].IsAvailable()) return false;
        }
        for (int i = 0; i < requireStatuses.Count; i++) {
            if (!requireStatuses[i].IsAvailable()) return false;
        }
        for (int i = 0; i < requireSKs.Count; i++) {
            if (!requireSKs[i].IsAvailable()) return false;
        }
        for (int i = 0; i < requireMasteries.Count; i++) {
            if (!requireMasteries[i].IsAvailable()) return false;
        }
        return true;
    }
}
