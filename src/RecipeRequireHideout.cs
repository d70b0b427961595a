/*
 * Recipe requirement that is met when no hideout is needed or when the character has one. Its
 * title and icon come from the string and sprite databases.
 */
using UnityEngine;


public class RecipeRequireHideout : IRecipeRequired {
    public bool needHideout;
    public bool IsAvailable() {
        return needHideout && Character.myHideout != null || !needHideout;
    }

    public string GetTitle() {
        return StringsManager.Get("GUISheet_CategoryName_Hideout");
    }

    public Sprite GetSprite() {
        return SpriteDatabase.Instance.hideoutNeedIcon;
    }
}
