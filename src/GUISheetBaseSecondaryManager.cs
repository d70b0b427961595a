using UnityEngine;

/// <summary>
/// One page of a primary sheet category (the statuses pages, the diary pages). The primary manager
/// loads every page once, then shows one at a time.
/// </summary>
public abstract class GUISheetBaseSecondaryManager : MonoBehaviour
{
	public enum Category
	{
		StatusesMain,
		StatusesSecond,
		StatusesAdiction,
		StatusesBuffs,
		DiaryTutor
	}

	public abstract GUISheetBaseSecondaryManager.Category GetSecondaryCategory();

	public abstract void Load();

	public abstract void Show();

	public abstract void Hide();

	/// <summary>
	/// Fills the detail side for the row chosen in the page's list; null blanks it.
	/// </summary>
	public abstract void LoadRightSite(IScrollData _data);

	/// <summary>
	/// Name of the page in the secondary menu, from the key GUISheet_SecondaryCategoryName_ plus
	/// the category name.
	/// </summary>
	public virtual string GetTitle()
	{
		return StringsManager.Get("GUISheet_SecondaryCategoryName_" + GetSecondaryCategory().ToString());
	}
}
