/// <summary>
/// Row data of the crafting list: only the recipe id. The crafting page looks the recipe up among
/// the character's recipes each time, so a recipe the character lost shows nothing.
/// </summary>
public class GUICraftingData : IScrollData
{
	public uint RecipeID;

	public GUICraftingData(Recipe _recipe)
	{
		RecipeID = _recipe.id;
	}
}
