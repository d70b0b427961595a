using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One requirement row of a recipe (an item, skill, status, street knowledge or the hideout), with
/// its icon and title. The title colour tells whether the character meets it.
/// </summary>
public class GUISheetCraftingRequirement : MonoBehaviour
{
	public Image imgIcon;

	public TextMeshProUGUI txtTitle;

	public Color colorAvailable = Color.black;

	public Color colorUnavailable = Color.red;

	[Header("CantTouchThis")]
	public IRecipeRequired myRequirement;

	public bool isAvailable;

	/// <summary>
	/// Empties and hides the row.
	/// </summary>
	public void Load()
	{
		Load(null);
	}

	/// <summary>
	/// Shows _requirement as it stands now; null empties and hides the row. A requirement without
	/// a title or sprite leaves those empty.
	/// </summary>
	public void Load(IRecipeRequired _requirement)
	{
		myRequirement = _requirement;
		if (myRequirement == null)
		{
			isAvailable = false;
			txtTitle.text = string.Empty;
			imgIcon.sprite = SpriteDatabase.Empty;
			base.gameObject.SetActive(false);
			return;
		}
		isAvailable = myRequirement.IsAvailable();
		string title = myRequirement.GetTitle();
		txtTitle.text = (title != null) ? title : string.Empty;
		txtTitle.color = isAvailable ? colorAvailable : colorUnavailable;
		imgIcon.sprite = myRequirement.GetSprite();
		base.gameObject.SetActive(true);
	}
}
