using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The recipes of the item database, by id. ItemDatabase must be filled first, because every
/// recipe takes its result item and icon from it.
/// </summary>
public class RecipeDatabase
{
    public static Dictionary<uint, Recipe> recipes = new Dictionary<uint, Recipe>();

    /// <summary>
    /// Replaces the recipes. A recipe without a titleKey uses its title as the key into the item
    /// strings, and likewise for the description. Each recipe is loaded (Recipe.Load).
    /// </summary>
    public static void InitRecipes(List<Recipe> _recipes)
    {
        foreach (Recipe oldRecipe in recipes.Values)
        {
            StringsManager.LanguageChanged -= oldRecipe.StringsManager_LanguageChanged;
        }
        recipes = new Dictionary<uint, Recipe>();
        for (int i = 0; i < _recipes.Count; i++)
        {
            Recipe recipe = _recipes[i];
            if (string.IsNullOrEmpty(recipe.titleKey))
            {
                recipe.titleKey = recipe.title ?? string.Empty;
            }
            if (string.IsNullOrEmpty(recipe.descriptionKey))
            {
                recipe.descriptionKey = recipe.description ?? string.Empty;
            }
            recipe.resultItem = ItemDatabase.GetItem(recipe.resultItemId, 1);
            recipe.icon = recipe.resultItem != null ? recipe.resultItem.icon : null;
            recipe.Load();
            recipes[recipe.id] = recipe;
        }
    }

    /// <summary>
    /// Null, with an error, for an unknown id.
    /// </summary>
    public static Recipe GetRecipe(uint id)
    {
        Recipe recipe;
        if (!recipes.TryGetValue(id, out recipe))
        {
            Debug.LogError("RecipeDatabase: no recipe with id " + id);
            return null;
        }
        return recipe;
    }
}
