using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The crafting list: one row per recipe of the character, in the order of Character.Recipes,
/// of which the rows of the filtered recipe type are shown. Choosing a row fills the crafting page.
/// </summary>
public class GUISheetScrollListFilterCrafting : GUISheetBaseScrollList
{
	[Header("GUISheetScrollListFilterCrafting")]
	public Transform elementPrefab;

	public GUISheet.FilterType myFType = GUISheet.FilterType.CraftingItem;

	[Header("CantTouchThis")]
	public List<GUISheetCraftingScrollListElement> allElements = new List<GUISheetCraftingScrollListElement>();

	/// <summary>
	/// Input is read only while the sheet has focus, so the list stays put during the minigame.
	/// </summary>
	private void Update()
	{
		if (GUIManager.GUISheet.isFocused)
		{
			MyUpdate();
		}
	}

	/// <summary>
	/// Rebuilds the rows from the character's recipes.
	/// </summary>
	public void Load()
	{
		List<IScrollData> list = new List<IScrollData>();
		for (int i = 0; i < Character.Recipes.Count; i++)
		{
			list.Add(new GUICraftingData(Character.Recipes[i]));
		}
		Load(list.ToArray());
	}

	/// <summary>
	/// infs must hold GUICraftingData. Old rows are destroyed at once, then the current filter is
	/// applied.
	/// </summary>
	public override void Load(IScrollData[] infs)
	{
		keyForEmpty = "GUISheet_Crafting_ScrollEmpty";
		for (int i = 0; i < allElements.Count; i++)
		{
			Object.DestroyImmediate(allElements[i].gameObject);
		}
		allElements.Clear();
		elements.Clear();
		activeElement = null;
		for (int j = 0; j < infs.Length; j++)
		{
			CreateElement(infs[j], j);
		}
		Filter(myFType);
	}

	private GUISheetCraftingScrollListElement CreateElement(IScrollData _data, int _index)
	{
		Transform transform = Object.Instantiate(elementPrefab);
		transform.SetParent(elementGrid.transform);
		transform.SetSiblingIndex(_index);
		transform.localScale = Vector3.one;
		GUISheetCraftingScrollListElement element = transform.GetComponent<GUISheetCraftingScrollListElement>();
		element.SetData(this, _data);
		element.SetSelected(false);
		allElements.Insert(_index, element);
		return element;
	}

	/// <summary>
	/// A recipe added to the character gets its row at the same index as in Character.Recipes.
	/// </summary>
	public void Character_RecipesChanged(Character.RecipesChangeAction action, int index)
	{
		if (action == Character.RecipesChangeAction.Add && index >= 0 && index < Character.Recipes.Count)
		{
			CreateElement(new GUICraftingData(Character.Recipes[index]), Mathf.Min(index, allElements.Count));
			Filter(myFType);
		}
	}

	/// <summary>
	/// Shows only the rows of the recipe type that _fType names (CraftingItem, CraftingStructure,
	/// CraftingCook); any other filter shows every row. The selection goes back to the first shown
	/// row while the list is selected.
	/// </summary>
	public void Filter(GUISheet.FilterType _fType)
	{
		myFType = _fType;
		if (activeElement != null)
		{
			activeElement.SetSelected(false);
		}
		activeElement = null;
		elements.Clear();
		for (int i = 0; i < allElements.Count; i++)
		{
			GUISheetCraftingScrollListElement element = allElements[i];
			bool isShown = element.myRecipe != null && IsRecipeInFilter(element.myRecipe, _fType);
			element.gameObject.SetActive(isShown);
			if (isShown)
			{
				element.Actualize();
				elements.Add(element);
			}
		}
		if (scrollBar != null)
		{
			LayoutElement layout = (elements.Count != 0) ? elements[0].GetComponent<LayoutElement>() : null;
			scrollBar.Init(diameter, (layout != null) ? layout.preferredHeight : 60f, elementGrid.spacing);
			scrollBar.Actualize(elements.Count, 0);
		}
		activeElementIndex = 0;
		if (isSelected)
		{
			activeElementIndex = -1;
			ChooseElement(1);
		}
	}

	private static bool IsRecipeInFilter(Recipe _recipe, GUISheet.FilterType _fType)
	{
		switch (_fType)
		{
		case GUISheet.FilterType.CraftingItem:
			return _recipe.type == Recipe.Type.Item;
		case GUISheet.FilterType.CraftingStructure:
			return _recipe.type == Recipe.Type.Structure;
		case GUISheet.FilterType.CraftingCook:
			return _recipe.type == Recipe.Type.Cook;
		default:
			return true;
		}
	}

	public override void OnChooseElement()
	{
		GUIManager.GUISheet.craftingManager.ShowCraftingInfo((activeElement != null) ? ((GUICraftingData)activeElement.data) : null);
	}

	/// <summary>
	/// Index -1 keeps the row chosen before.
	/// </summary>
	public override void Select(int _index)
	{
		isSelected = true;
		base.gameObject.SetActive(true);
		activeElementIndex = ((_index == -1) ? activeElementIndex : _index) - 1;
		ChooseElement(1);
	}

	public override void Deselect()
	{
		isSelected = false;
	}
}
