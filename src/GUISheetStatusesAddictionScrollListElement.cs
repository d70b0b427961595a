using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Row for one addiction, listed only while its phase is not Nothing.
/// </summary>
public class GUISheetStatusesAddictionScrollListElement : GUISheetBaseScrollListElementOnClick
{
    [Header("GUIStatusesPrimScrollListElement")]
    public TextMeshProUGUI txtName;

    public TextMeshProUGUI warningText;

    public Slider sliderAbuse;

    public Slider sliderAddict;

    [Header("CantTouchThis")]
    public CharacterAddiction.TypeAddiction typeAdiction;

    /// <summary>
    /// Set from the data passed to SetData; Update skips all refreshing while it is null.
    /// </summary>
    public CharacterAddiction myAddiction;

    /// <summary>
    /// Shows and returns true for every phase except Nothing. For a phase that no branch below
    /// matches, the row is shown with whatever icon and sliders it had before.
    /// </summary>
    public bool Actualize()
    {
        if (myAddiction.actualPhase == CharacterAddiction.Phase.Nothing)
        {
            base.gameObject.SetActive(value: false);
            return false;
        }
        if (myAddiction.actualPhase == CharacterAddiction.Phase.Addict)
        {
            iconImg.sprite = SpriteDatabase.Instance.addictionIcon_Addict;
            sliderAbuse.gameObject.SetActive(value: false);
            sliderAddict.gameObject.SetActive(value: true);
            // The warning text is cleared in every shown phase, and only Update refills it while
            // the phase is Warning.
            warningText.text = string.Empty;
        }
        else if (myAddiction.actualPhase == CharacterAddiction.Phase.Abuse)
        {
            iconImg.sprite = SpriteDatabase.Instance.addictionIcon_Abuse;
            sliderAbuse.gameObject.SetActive(value: true);
            sliderAddict.gameObject.SetActive(value: false);
            warningText.text = string.Empty;
        }
        else if (myAddiction.actualPhase == CharacterAddiction.Phase.Warning)
        {
            iconImg.sprite = SpriteDatabase.Instance.addictionIcon_Warning;
            sliderAbuse.gameObject.SetActive(value: false);
            sliderAddict.gameObject.SetActive(value: false);
            warningText.text = string.Empty;
        }
        base.gameObject.SetActive(value: true);
        return true;
    }

    public override void SetData(GUISheetBaseScrollList scroll, IScrollData _data)
    {
        myScroll = scroll;
        data = _data;
        // The data must be a CharacterAddiction, or this cast throws InvalidCastException.
        myAddiction = (CharacterAddiction)_data;
        BaseSetData();
    }

    /// <summary>
    /// Refreshes only values each frame. It does not switch icons or sliders when the phase
    /// changes; that happens on the next call to Actualize.
    /// </summary>
    private void Update()
    {
        if (myAddiction != null)
        {
            if (myAddiction.actualPhase == CharacterAddiction.Phase.Abuse)
            {
                sliderAbuse.value = myAddiction.abuseActualValue;
            }
            else if (myAddiction.actualPhase == CharacterAddiction.Phase.Addict)
            {
                sliderAddict.value = myAddiction.addictActualValue;
            }
            else if (myAddiction.actualPhase == CharacterAddiction.Phase.Warning)
            {
                // The number shown is the remaining uses, maxUses minus actualUses. For example, 5
                // and 3 give 2, placed between two localized text pieces.
                warningText.text = StringsManager.Get("GUIAddictionsWarningInList_ActiveAfter1") + " " + (myAddiction.maxUses - myAddiction.actualUses) + " " + StringsManager.Get("GUIAddictionsWarningInList_ActiveAfter2");
            }
            txtName.text = myAddiction.title;
        }
    }

    /// <summary>
    /// Left empty, so selecting this row changes nothing in its own visuals.
    /// </summary>
    protected override void OnSelect(bool selected)
    {
    }

    public override void MyUpdate()
    {
    }
}
