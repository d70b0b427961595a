/*
 * Requirement that is met when Character.HasSK accepts skType. Its title and sprite are both null.
 */
using UnityEngine;


public class RecipeRequireSK : IRecipeRequired {
    public string skType { get; set; }

    public bool IsAvailable() {
        return Character.HasSK(skType);
    }

    public string GetTitle() {
        return null;
    }

    public Sprite GetSprite() {
        return null;
    }
}
