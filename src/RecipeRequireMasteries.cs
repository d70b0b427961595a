/*
 * Requirement that is met when the character's mastery in skillType is at least masteries.
 * Recipe.Load fills both fields from masteriesType, and the title and sprite are null.
 */
using System;
using UnityEngine;


public class RecipeRequireMasteries : IRecipeRequired {
    public Skill.Type skillType;
    public string masteriesType { get; set; }
    public int masteries;

    public bool IsAvailable() {
        return Character.GetSkill(skillType).actualMasteris >= masteries;
    }

    public string GetTitle() {
        return null;
    }

    public Sprite GetSprite() {
        return null;
    }
}
