using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A parameter held between 0 and actualMax, with stages. The stage follows GetPercent (the value
/// as a share of GetMax) and borderStatuses: a Primary parameter is at stage 1 below x, a
/// Secondary one at stage 1 from x and at stage 2 from y. Stage n turns on the status
/// statuses[n - 1] of the character; a parameter without statuses (GearSmell) has no stage.
/// </summary>
[Serializable]
public class ParameterRange : BaseParameter
{
    public enum Category
    {
        Primary,
        Secondary
    }

    /// <summary>
    /// Normal is stage 0 of a Primary parameter and Basic stage 0 of a Secondary one. Stage1 and
    /// Stage2 are the stages with a status.
    /// </summary>
    public enum Stage
    {
        Normal,
        Basic,
        Stage1,
        Stage2
    }

    /// <summary>
    /// The full scale of a parameter. Only a parameter loaded with a larger maximum (GearSmell,
    /// 400) has a larger scale.
    /// </summary>
    public const float FULL_MAX = 100f;

    public Category category;
    public List<CharacterStatus.Type> statuses;
    public Vector2 borderStatuses;
    public float actualMax = FULL_MAX;
    public int actualStage;

    [SerializeField]
    protected string instructionKey;

    /// <summary>
    /// The new value (base plus boost) after every change.
    /// </summary>
    public event Action<float> OnValueChanged;
    /// <summary>
    /// The new stage, raised only when it differs from the last one.
    /// </summary>
    public event Action<int> OnStageChanged;

    /// <summary>
    /// Null statuses are left out, so a Primary parameter has one status and a Secondary one two.
    /// </summary>
    public ParameterRange(Type type, string titleKey, string descriptionKey, string _instructionKey, Category _category, CharacterStatus.Type statusStage1, CharacterStatus.Type statusStage2, Vector2 _borderStatuses) : base(type, titleKey, descriptionKey)
    {
        instructionKey = _instructionKey;
        category = _category;
        borderStatuses = _borderStatuses;
        statuses = new List<CharacterStatus.Type>();
        if (statusStage1 != CharacterStatus.Type.Null)
        {
            statuses.Add(statusStage1);
        }
        if (statusStage2 != CharacterStatus.Type.Null)
        {
            statuses.Add(statusStage2);
        }
    }

    public string instructionDescription
    {
        get { return StringsManager.Get(instructionKey); }
    }

    /// <summary>
    /// Sets the values outright, with no event and no notification. The status of the stage it
    /// had is removed and the stage is 0 again; OnChangeValue then finds the stage of the new
    /// values.
    /// </summary>
    public void LoadValues(float _baseValue, float _boostValue, float _actualMax)
    {
        baseValue = _baseValue;
        boostValue = _boostValue;
        actualMax = _actualMax;
        if (actualStage != 0)
        {
            Character.DeleteStatus(statuses[actualStage - 1]);
            actualStage = 0;
        }
    }

    /// <summary>
    /// The base value stays between 0 and actualMax. A notification shows the change cut toward
    /// zero, as ParameterNormal does.
    /// </summary>
    public override void ChangeBaseValue(float _val, bool isForNotification = false)
    {
        baseValue = Mathf.Clamp(baseValue + _val, 0f, actualMax);
        if (isForNotification)
        {
            NotificationManager.ChangeParameter(type, (int)_val);
        }
        OnChangeValue(isForNotification);
    }

    public override void ChangeBoostValue(float _val, bool isForNotification)
    {
        boostValue += _val;
        if (isForNotification)
        {
            NotificationManager.ChangeParameter(type, (int)_val);
        }
        OnChangeValue(isForNotification);
    }

    /// <summary>
    /// Raises OnValueChanged and moves to the stage of the current value: the old stage's status
    /// is removed from the character, the new one added, the HUD told, and with
    /// isForNotification a notification shows what was gained, lost or changed.
    /// </summary>
    public void OnChangeValue(bool isForNotification)
    {
        if (OnValueChanged != null)
        {
            OnValueChanged(GetValue());
        }
        int newStage = CountStage();
        if (newStage == actualStage)
        {
            return;
        }
        int oldStage = actualStage;
        actualStage = newStage;
        if (oldStage != 0)
        {
            Character.DeleteStatus(statuses[oldStage - 1]);
        }
        if (newStage != 0)
        {
            Character.AddStatus(statuses[newStage - 1]);
        }
        HUDStatusManager.ChangeStatus(type, oldStage, newStage);
        if (isForNotification)
        {
            if (oldStage == 0)
            {
                NotificationManager.RecieveStatus(statuses[newStage - 1]);
            }
            else if (newStage == 0)
            {
                NotificationManager.RemoveStatus(statuses[oldStage - 1]);
            }
            else
            {
                NotificationManager.ChangeStatus(type, oldStage, newStage);
            }
        }
        if (OnStageChanged != null)
        {
            OnStageChanged(actualStage);
        }
    }

    int CountStage()
    {
        if (statuses.Count == 0)
        {
            return 0;
        }
        float percent = GetPercent();
        if (category == Category.Primary)
        {
            return percent < borderStatuses.x ? 1 : 0;
        }
        if (statuses.Count > 1 && percent >= borderStatuses.y)
        {
            return 2;
        }
        return percent >= borderStatuses.x ? 1 : 0;
    }

    public Stage GetStage()
    {
        switch (actualStage)
        {
            case 0:
                return category == Category.Primary ? Stage.Normal : Stage.Basic;
            case 1:
                return Stage.Stage1;
            default:
                return Stage.Stage2;
        }
    }

    /// <summary>
    /// A copy of the status of the current stage, null at stage 0.
    /// </summary>
    public CharacterStatus GetStatus()
    {
        if (actualStage == 0)
        {
            return null;
        }
        return CharacterDatabase.GetStatus(statuses[actualStage - 1]);
    }

    /// <summary>
    /// The full scale: FULL_MAX, or actualMax when that is larger.
    /// </summary>
    public float GetMax()
    {
        return Mathf.Max(FULL_MAX, actualMax);
    }

    public float GetActualMax()
    {
        return actualMax;
    }

    /// <summary>
    /// The value as a share of the full scale, so a lowered actualMax of 80 caps it at 80.
    /// </summary>
    public float GetPercent()
    {
        return 100f * GetValue() / GetMax();
    }

    public override string GetString()
    {
        return "  <b>" + type.ToString() + "</b> value: " + GetValue() + " / " + actualMax + " stage: " + actualStage;
    }

    /// <summary>
    /// As ParameterNormal: every clone stays subscribed to language changes. The clone has no
    /// event handlers of its own.
    /// </summary>
    public override BaseParameter Clone()
    {
        ParameterRange tmp = (ParameterRange)base.MemberwiseClone();
        tmp.OnValueChanged = null;
        tmp.OnStageChanged = null;
        StringsManager.LanguageChanged += tmp.StringsManager_LanguageChanged;
        tmp.StringsManager_LanguageChanged();
        return tmp;
    }
}
