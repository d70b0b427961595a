/*
 * Shows one buff in the buffs list. SetData looks up the buff for the row's type, sets the name
 * and icon, collects the star images and calls BuffWasChanged. BuffWasChanged writes either the
 * percent or the hideout on/off text and shows one star per effect. When the row is selected,
 * BuffWasChanged also reloads the right side so the detail view follows changes to the buff.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUISheetStatusesBuffsScrollListElement : GUISheetBaseScrollListElementOnClick
{
    [Header("GUIStatusesBuffsScrollListElement")]
    public TextMeshProUGUI txtName;

    public TextMeshProUGUI txtPercent;

    public HorizontalLayoutGroup starsGroup;

    [Header("CantTouchThis")]
    public CharacterBuff myBuff;

    public Image[] stars;

    public override void SetData(GUISheetBaseScrollList scroll, IScrollData _data)
    {
        // There is no null check, so GetBuff must return a buff for every type placed in the list.
        myBuff = Character.GetBuff(((GUIBuffsData)_data).buffType);
        myScroll = scroll;
        data = _data;
        txtName.text = myBuff.title;
        iconImg.sprite = SpriteDatabase.GetBuffIcon(myBuff.buffType.ToString());
        txtName.text = myBuff.title;
        // Unity's GetComponentsInChildren also returns an Image on starsGroup's own GameObject, if
        // it has one.
        stars = starsGroup.GetComponentsInChildren<Image>();
        BuffWasChanged();
        BaseSetData();
    }

    public void BuffWasChanged()
    {
        if (myBuff.buffType == CharacterBuff.BuffType.Hideout)
        {
            txtPercent.text = ((myBuff.sumaPercent != 0f) ? StringsManager.Get("GUISheet_Statuses_Buff_Hideout_On") : StringsManager.Get("GUISheet_Statuses_Buff_Hideout_Off"));
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].gameObject.SetActive(false);
            }
        }
        else
        {
            // actualSumaPercent is treated as a fraction and truncated. For example, 0.257 becomes
            // "25%".
            txtPercent.text = ((int)(myBuff.actualSumaPercent * 100f)).ToString() + "%";
            for (int j = 0; j < stars.Length; j++)
            {
                // Stars beyond the effect count are hidden, and effects beyond the number of stars
                // get no star.
                if (j < myBuff.effects.Count)
                {
                    stars[j].gameObject.SetActive(true);
                    if (myBuff.effects[j].isSingleton)
                    {
                        stars[j].sprite = SpriteDatabase.Instance.buffSprite_Star_Singleton;
                    }
                    else
                    {
                        stars[j].sprite = SpriteDatabase.Instance.buffSprite_Star_Normal;
                    }
                }
                else
                {
                    stars[j].gameObject.SetActive(false);
                }
            }
        }
        if (isSelected)
        {
            // The detail view is reloaded through the statuses manager's third secondary manager,
            // passing this row's data.
            GUIManager.GUISheet.statusesManager.secondaryManagers[2].LoadRightSite(data);
        }
    }

    protected override void OnSelect(bool selected)
    {
    }

    public override void MyUpdate()
    {
    }
}
