using UnityEngine;

/// <summary>
/// A place in a window where item details are shown (the sheet, the bin, the closet, the
/// conversation). There is one shared content, GUIManager's itemDetailContent, which SetPosition
/// moves into the panel in use; the static Show and Hide act on it. A panel may also carry its own
/// content (mySpecificContent) that its window fills directly.
/// </summary>
public class GUISheetItemDetail : MonoBehaviour
{
	/// <summary>
	/// The panel that holds the shared content, or null when none does.
	/// </summary>
	public static GUISheetItemDetail Instance;

	public GUISheetItemDetailContent mySpecificContent;

	public static GUISheetItemDetailContent Content
	{
		get { return GUIManager.Instance.itemDetailContent; }
	}

	/// <summary>
	/// Sets up the own content of every panel under _root, inactive ones included. The shared
	/// content is set up by GUIManager.Awake and is skipped.
	/// </summary>
	public static void InitAllDetails(GameObject _root)
	{
		GUISheetItemDetail[] details = _root.GetComponentsInChildren<GUISheetItemDetail>(true);
		for (int i = 0; i < details.Length; i++)
		{
			if (details[i].mySpecificContent != null && details[i].mySpecificContent != Content)
			{
				details[i].mySpecificContent.OnAwake(false);
			}
		}
	}

	/// <summary>
	/// Moves the shared content into _detail and shows that panel, keeping what the content shows.
	/// Null detaches it: the content is hidden and Show does nothing until the next SetPosition.
	/// </summary>
	public static void SetPosition(GUISheetItemDetail _detail)
	{
		Instance = _detail;
		if (Instance == null)
		{
			Content.Hide();
			return;
		}
		Instance.gameObject.SetActive(true);
		Transform contentTransform = Content.transform;
		contentTransform.SetParent(Instance.transform, false);
		contentTransform.localPosition = Vector3.zero;
		contentTransform.localScale = Vector3.one;
	}

	/// <summary>
	/// Shows _item in the panel in use; null shows the panel empty.
	/// </summary>
	public static void Show(BaseItem _item)
	{
		if (Instance == null)
		{
			return;
		}
		Content.ShowItem(_item);
	}

	/// <summary>
	/// Shows an entry that is not an item (garbage, shrapnel, a buffet game). With _isStringKey its
	/// title and description come from GUIItemDetail_&lt;_key&gt;_Title and _Description; otherwise
	/// _key itself is the title.
	/// </summary>
	public static void Show(string _key, bool _isStringKey)
	{
		if (Instance == null)
		{
			return;
		}
		if (_isStringKey)
		{
			Content.ShowText(StringsManager.Get("GUIItemDetail_" + _key + "_Title"), StringsManager.Get("GUIItemDetail_" + _key + "_Description"));
		}
		else
		{
			Content.ShowText(_key, string.Empty);
		}
	}

	public static void Hide()
	{
		Content.Hide();
	}
}
