/*
 * Runs the buffs page. Load makes this the static Instance, builds one GUIBuffsData for each
 * BuffType value, hands them to the scroll list and collects the effect rows on the right. When a
 * row is chosen, LoadRightSite looks up that buff and fills its name and description. It then
 * either lists the buff's effects in the effect rows or, for the Hideout buff, shows the hideout
 * panel instead. Update keeps that panel's active or passive state and countdown current.
 * ActualizeList and ActualizeListAll let other code refresh rows after a buff changes.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUISheetStatusesBuffs : GUISheetBaseSecondaryManager
{
    public GUISheetBaseScrollList scrollListBuffs;

    /// <summary>
    /// Assigned in Load, so it points to the page that loaded last.
    /// </summary>
    public static GUISheetStatusesBuffs Instance;

    public GUISheetStatusesBuffsRightSiteEffect[] guiEffects;

    [Header("BuffDependencyTxts")]
    [Header("GlobalTxts")]
    public TextMeshProUGUI txtBuffName;

    public TextMeshProUGUI txtBuffDescription;

    public CharacterBuff actualBuff;

    public VerticalLayoutGroup effectsGrid;

    [Header("HideoutBuff")]
    public bool HO_LastStatus;

    public GameObject HO_goBuff;

    public GUISheetStatusesBuffsHideoutElement[] HO_Elements;

    public TextMeshProUGUI HO_tmp_NameHO;

    public TextMeshProUGUI HO_tmp_Time;

    public TextMeshProUGUI HO_tmp_StavBuffu;

    public override void Load()
    {
        Instance = this;
        HO_Elements = GetComponentsInChildren<GUISheetStatusesBuffsHideoutElement>(includeInactive: true);
        scrollListBuffs.Load(GenerateActualInfos());
        // Without includeInactive, only effect rows that are active at this moment are collected;
        // rows hidden by SetEffect(null) before this call are left out.
        guiEffects = effectsGrid.GetComponentsInChildren<GUISheetStatusesBuffsRightSiteEffect>();
    }

    public void ActualizeList(CharacterBuff.BuffType _buffType)
    {
        for (int i = 0; i < scrollListBuffs.elements.Count; i++)
        {
            // Each element is cast to the buffs row type, so the list must hold only those rows.
            if (((GUISheetStatusesBuffsScrollListElement)scrollListBuffs.elements[i]).myBuff.buffType == _buffType)
            {
                ((GUISheetStatusesBuffsScrollListElement)scrollListBuffs.elements[i]).BuffWasChanged();
            }
        }
    }

    public void ActualizeListAll()
    {
        for (int i = 0; i < scrollListBuffs.elements.Count; i++)
        {
            ((GUISheetStatusesBuffsScrollListElement)scrollListBuffs.elements[i]).BuffWasChanged();
        }
    }

    public GUIBuffsData[] GenerateActualInfos()
    {
        List<GUIBuffsData> list = new List<GUIBuffsData>();
        // Enum.GetValues returns the values sorted by their underlying value, and the scroll list
        // pairs its rows with this array by index in that order.
        Array values = Enum.GetValues(typeof(CharacterBuff.BuffType));
        foreach (object item in values)
        {
            GUIBuffsData gUIBuffsData = new GUIBuffsData();
            gUIBuffsData.buffType = (CharacterBuff.BuffType)item;
            list.Add(gUIBuffsData);
        }
        return list.ToArray();
    }

    public override void Show()
    {
        base.gameObject.SetActive(value: true);
        GUISheetSelectableManager.ChangeSelectedArea(scrollListBuffs);
    }

    public override void Hide()
    {
        base.gameObject.SetActive(value: false);
    }

    public override GUISheetBaseSecondaryManager.Category GetSecondaryCategory()
    {
        return GUISheetBaseSecondaryManager.Category.StatusesBuffs;
    }

    public override void LoadRightSite(IScrollData _data)
    {
        if (_data == null)
        {
            actualBuff = null;
        }
        else
        {
            // GetBuff can yield null, and that case is handled below like a missing selection.
            actualBuff = Character.GetBuff(((GUIBuffsData)_data).buffType);
        }
        if (actualBuff == null)
        {
            HO_goBuff.SetActive(value: false);
            txtBuffName.text = string.Empty;
            txtBuffDescription.text = string.Empty;
            ActualizeEffects();
            return;
        }
        txtBuffName.text = actualBuff.title;
        txtBuffDescription.text = actualBuff.description;
        if (actualBuff.buffType == CharacterBuff.BuffType.Hideout)
        {
            for (int i = 0; i < guiEffects.Length; i++)
            {
                guiEffects[i].SetEffect(null);
            }
            // The status is set to "has effects" so that ActualizeHOInfo draws the right state
            // now. It is then inverted on the following line so the next Update sees a mismatch
            // and redraws once more with the timer. For example, with 1 effect: true is drawn, the
            // flag is set to false, and Update finds true and rebuilds.
            HO_LastStatus = Character.Instance.hideoutBuff.effects.Count != 0;
            ActualizeHOInfo();
            HO_LastStatus = Character.Instance.hideoutBuff.effects.Count == 0;
            HO_goBuff.SetActive(value: true);
        }
        else
        {
            HO_goBuff.SetActive(value: false);
            ActualizeEffects();
        }
    }

    public void ActualizeEffects()
    {
        for (int i = 0; i < guiEffects.Length; i++)
        {
            if (actualBuff == null)
            {
                guiEffects[i].SetEffect(null);
            }
            else if (i < actualBuff.effects.Count)
            {
                guiEffects[i].SetEffect(actualBuff.effects[i]);
            }
            else
            {
                guiEffects[i].SetEffect(null);
            }
        }
    }

    private void Update()
    {
        // actualBuff is read without a null check; this relies on HO_goBuff being active only
        // after LoadRightSite has set a Hideout buff.
        if (HO_goBuff.activeSelf && actualBuff.buffType == CharacterBuff.BuffType.Hideout)
        {
            bool flag = Character.Instance.hideoutBuff.effects.Count != 0;
            if (HO_LastStatus != flag)
            {
                HO_LastStatus = flag;
                ActualizeHOInfo();
            }
            if (HO_LastStatus)
            {
                // actualTime is split into whole minutes and seconds. For example, 125.7 gives 2
                // and 5, shown as "02:05". Values of 100 minutes or more show three minute digits.
                int num = (int)(Character.Instance.hideoutBuff.effects[0].actualTime / 60f);
                int num2 = (int)(Character.Instance.hideoutBuff.effects[0].actualTime % 60f);
                HO_tmp_Time.text = ((num < 10) ? ("0" + num) : num.ToString()) + ":" + ((num2 < 10) ? ("0" + num2) : num2.ToString());
            }
            else
            {
                HO_tmp_Time.text = string.Empty;
            }
        }
    }

    public void ActualizeHOInfo()
    {
        if (HO_LastStatus)
        {
            HO_tmp_StavBuffu.text = SpriteDatabase.GetGreenText(StringsManager.Get("GUISheetBuff_Hideout_Active"));
            // The name key comes from otherInformation: the text before the first ';', then the
            // part after its first '_'. For example, "A_B;C" gives "HO_Name_B". The text must
            // contain a '_' there, or indexing [1] throws.
            HO_tmp_NameHO.text = StringsManager.Get("HO_Name_" + Character.Instance.hideoutBuff.effects[0].otherInformation.Split(';')[0].Split('_')[1]);
            // Values are summed for each HideoutBehaviour, so repeated behaviours merge into one
            // entry, and Stash-category behaviours are left out.
            Dictionary<HideoutBehaviour, float> dictionary = new Dictionary<HideoutBehaviour, float>();
            for (int i = 0; i < actualBuff.HO_hideoutBehaviours.Count; i++)
            {
                float out_value;
                HideoutBehaviour valueAt = HideoutBehaviour.GetValueAt(actualBuff.HO_hideoutBehaviours, i, out out_value);
                if (valueAt.category != HideoutBehaviour.Category.Stash)
                {
                    if (dictionary.ContainsKey(valueAt))
                    {
                        dictionary[valueAt] += out_value;
                    }
                    else
                    {
                        dictionary.Add(valueAt, out_value);
                    }
                }
            }
            int num = 0;
            foreach (KeyValuePair<HideoutBehaviour, float> item in dictionary)
            {
                // The dictionary must have no more entries than there are HO_Elements, because
                // each entry takes the next element by index.
                HO_Elements[num].Set(item.Key, item.Value);
                num++;
            }
            // Elements after the last used one are cleared so rows left from an earlier draw do
            // not stay visible.
            for (int j = num; j < HO_Elements.Length; j++)
            {
                HO_Elements[j].Set(null, 0f);
            }
            return;
        }
        HO_tmp_StavBuffu.text = SpriteDatabase.GetRedText(StringsManager.Get("GUISheetBuff_Hideout_Passive"));
        for (int k = 0; k < HO_Elements.Length; k++)
        {
            HO_Elements[k].Set(null, 0f);
        }
    }
}
