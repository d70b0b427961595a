/*
 * Requirement that is met while the given character status is active. Its title is the status name
 * and its icon comes from the status entry in CharacterDatabase.
 */
using System;
using UnityEngine;


public class RecipeRequireStatus : IRecipeRequired {
    public CharacterStatus.Type statusType { get; set; }

    public bool IsAvailable() {
        return Character.IsActiveStatus(this.statusType);
    }

    public string GetTitle() {
        return Character.GetStatusName(this.statusType);
    }

    public Sprite GetSprite() {
        return CharacterDatabase.GetStatus(this.statusType).icon;
    }
}
