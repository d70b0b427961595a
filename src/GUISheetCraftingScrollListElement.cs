using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Row of the crafting list for one recipe of the character. Its title is coloured by whether the
/// recipe can be crafted now. Confirming the selected row, or clicking it again, starts crafting.
/// </summary>
public class GUISheetCraftingScrollListElement : GUISheetBaseScrollListElementOnClick
{
	[Header("GUISheetCraftingScrollListElement")]
	public TextMeshProUGUI txtTitle;

	public Color colorAvailable = Color.black;

	public Color colorUnavailable = Color.red;

	[Header("CantTouchThis")]
	public Recipe myRecipe;

	public override void SetData(GUISheetBaseScrollList scroll, IScrollData _data)
	{
		myScroll = scroll;
		data = _data;
		myRecipe = Character.GetRecipeFromRecipesById(((GUICraftingData)_data).RecipeID);
		Actualize();
		BaseSetData();
	}

	/// <summary>
	/// Refreshes title, icon and colour; availability follows the inventory, so the list calls
	/// this whenever it filters.
	/// </summary>
	public void Actualize()
	{
		if (myRecipe == null)
		{
			txtTitle.text = string.Empty;
			iconImg.sprite = SpriteDatabase.Empty;
			return;
		}
		txtTitle.text = myRecipe.title;
		iconImg.sprite = (myRecipe.resultItem != null) ? myRecipe.resultItem.icon : myRecipe.icon;
		txtTitle.color = myRecipe.IsAvaliable() ? colorAvailable : colorUnavailable;
	}

	/// <summary>
	/// Starts the crafting minigame when every requirement is met; otherwise nothing happens.
	/// </summary>
	public void ActionAfterPressA()
	{
		if (myRecipe != null && myRecipe.IsAvaliable())
		{
			GUIManager.GUISheet.craftingManager.StartMiniGame(myRecipe);
		}
	}

	protected override void OnSelect(bool selected)
	{
		if (selected)
		{
			Actualize();
		}
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		if (eventData.button == PointerEventData.InputButton.Left && isSelected)
		{
			ActionAfterPressA();
			return;
		}
		base.OnPointerClick(eventData);
	}

	public override void MyUpdate()
	{
		if (KeyManager.GetButtonDown("GUISheetSlotPressA", "Crafting_craft", ActionAfterPressA))
		{
			ActionAfterPressA();
		}
	}
}
