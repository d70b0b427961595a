/*
 * Secondary page for the addiction category. It reports the StatusesAdiction category and toggles
 * its GameObject in Show and Hide. Load and LoadRightSite are empty, so loading or choosing data
 * leaves the page unchanged.
 */
using UnityEngine;

public class GUISheetStatusesAdiction : GUISheetBaseSecondaryManager
{
    public override GUISheetBaseSecondaryManager.Category GetSecondaryCategory()
    {
        return GUISheetBaseSecondaryManager.Category.StatusesAdiction;
    }

    public override void Hide()
    {
        base.gameObject.SetActive(value: false);
    }

    public override void Load()
    {
    }

    public override void LoadRightSite(IScrollData _data)
    {
    }

    public override void Show()
    {
        base.gameObject.SetActive(value: true);
    }

    private void Start()
    {
    }

    private void Update()
    {
    }
}
