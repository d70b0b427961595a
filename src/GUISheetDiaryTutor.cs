using TMPro;
using UnityEngine;

/// <summary>
/// Diary page with one tutorial topic. Its texts come from the keys GUIDiaryTutor_&lt;tutorKey&gt;_Title
/// and _Description and follow language changes.
/// </summary>
public class GUISheetDiaryTutor : GUISheetBaseSecondaryManager
{
	public string tutorKey;

	public TextMeshProUGUI txtTitle;

	public TextMeshProUGUI txtDescription;

	/// <summary>
	/// Called once by GUIManager.FirstLoad, before the sheet is loaded.
	/// </summary>
	public void OnAwake()
	{
		// Removed first so a repeated call does not subscribe twice.
		StringsManager.LanguageChanged -= StringsManager_LanguageChanged;
		StringsManager.LanguageChanged += StringsManager_LanguageChanged;
		StringsManager_LanguageChanged();
	}

	private void StringsManager_LanguageChanged()
	{
		txtTitle.text = GetTitle();
		txtDescription.text = StringsManager.Get("GUIDiaryTutor_" + tutorKey + "_Description");
	}

	public override GUISheetBaseSecondaryManager.Category GetSecondaryCategory()
	{
		return GUISheetBaseSecondaryManager.Category.DiaryTutor;
	}

	/// <summary>
	/// Every tutor page shares one category, so the menu shows the topic title instead.
	/// </summary>
	public override string GetTitle()
	{
		return StringsManager.Get("GUIDiaryTutor_" + tutorKey + "_Title");
	}

	public override void Load()
	{
		StringsManager_LanguageChanged();
	}

	public override void Show()
	{
		base.gameObject.SetActive(true);
	}

	public override void Hide()
	{
		base.gameObject.SetActive(false);
	}

	/// <summary>
	/// A tutor page has no list, so no row is ever chosen on it.
	/// </summary>
	public override void LoadRightSite(IScrollData _data)
	{
	}
}
