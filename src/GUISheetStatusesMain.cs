/*
 * Runs the main statuses page. Load subscribes to language changes so the three static
 * super-freezing strings stay localized, then builds one GUIStatusesPrimData for each primary
 * parameter type and loads them into the list. Choosing a parameter calls LoadRightSite, which
 * shows the parameter's texts and either an all-right message for the Normal stage or the status
 * tied to its current stage. Update redraws when the stage changes. While the status is
 * WarmStage1, it switches between the super-freezing texts and the status's own texts based on
 * whether the temperature is at or below 0 °C.
 */
using TMPro;
using UnityEngine;

public class GUISheetStatusesMain : GUISheetBaseSecondaryManager
{
    /// <summary>
    /// Static, so every instance shares these strings; they are refreshed whenever the language
    /// changes.
    /// </summary>
    public static string stringSuperFreezingName = string.Empty;

    public static string stringSuperFreezingDecription = string.Empty;

    public static string stringSuperFreezingResurection = string.Empty;

    public GUISheetBaseScrollList scrollListParameters;

    [Header("GlobalTxts")]
    public TextMeshProUGUI txtStatusName;

    public TextMeshProUGUI txtStatusResurectionName;

    [Header("ParameterDependencyTxts")]
    public TextMeshProUGUI txtParameterName;

    public TextMeshProUGUI txtParameterDescription;

    public TextMeshProUGUI txtStatusTitle;

    public TextMeshProUGUI txtStatusEffectsDescription;

    public TextMeshProUGUI txtStatusResurectionDescription;

    private ParameterRange actualParameter;

    /// <summary>
    /// The stage last drawn on the right side; Update compares against it so it redraws only on a
    /// change.
    /// </summary>
    private ParameterRange.Stage lastStage;

    public CharacterStatus charStatus;

    public override GUISheetBaseSecondaryManager.Category GetSecondaryCategory()
    {
        return GUISheetBaseSecondaryManager.Category.StatusesMain;
    }

    public override void Hide()
    {
        base.gameObject.SetActive(value: false);
    }

    public override void Load()
    {
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        // Called once directly so the strings are filled before any parameter is shown.
        StringsManager_LanguageChanged();
        var datas = new System.Collections.Generic.List<GUIStatusesPrimData>();
        BaseParameter.Type[] primaryParameterTypes = Character.GetPrimaryParameterTypes();
        foreach (BaseParameter.Type t in primaryParameterTypes)
        {
            datas.Add(new GUIStatusesPrimData { type = t });
        }
        scrollListParameters.Load(datas.ToArray());
    }

    private void StringsManager_LanguageChanged()
    {
        stringSuperFreezingName = StringsManager.Get("GUISheet_SuperFreezing_Name");
        stringSuperFreezingDecription = StringsManager.Get("GUISheet_SuperFreezing_Description");
        stringSuperFreezingResurection = StringsManager.Get("GUISheet_SuperFreezing_Resurection");
    }

    public override void LoadRightSite(IScrollData _data)
    {
        // _data must not be null. Addiction rows that come from the statuses list only log here
        // and leave the right side as it was.
        if (_data.GetType() == typeof(CharacterAddiction))
        {
            Debug.Log("zvolena zavislost: " + ((CharacterAddiction)_data).typeAddiction);
            return;
        }
        this.txtStatusName.text = StringsManager.Get("GUISheet_Statuses_statusName");
        this.txtStatusResurectionName.text = StringsManager.Get("GUISheet_Statuses_statusInstruction");
        // The parameter for the chosen type must be a ParameterRange for this cast to succeed.
        actualParameter = (ParameterRange)Character.GetParameter(((GUIStatusesPrimData)_data).type);
        this.txtParameterName.text = actualParameter.title;
        this.txtParameterDescription.text = actualParameter.description;
        if (actualParameter.GetStage() == ParameterRange.Stage.Normal)
        {
            charStatus = null;
            this.txtStatusTitle.text = SpriteDatabase.GetGreenText(StringsManager.Get("GUISheet_Statuses_mainAllright"));
            this.txtStatusEffectsDescription.text = string.Empty;
            this.txtStatusResurectionDescription.text = actualParameter.instructionDescription;
        }
        else
        {
            charStatus = actualParameter.GetStatus();
            // The super-freezing texts replace WarmStage1's own texts only at 0 °C or below. For
            // example, -3 shows super-freezing, while 2 shows the status's title, effects and
            // instruction.
            if (charStatus.type == CharacterStatus.Type.WarmStage1 && Character.Instance.temperatureInCelsius <= 0)
            {
                this.txtStatusTitle.text = SpriteDatabase.GetRedText(stringSuperFreezingName);
                this.txtStatusEffectsDescription.text = stringSuperFreezingDecription;
                this.txtStatusResurectionDescription.text = stringSuperFreezingResurection;
            }
            else
            {
                this.txtStatusTitle.text = SpriteDatabase.GetRedText(charStatus.title);
                this.txtStatusEffectsDescription.text = charStatus.effectsDescription;
                this.txtStatusResurectionDescription.text = charStatus.instruction;
            }
        }
        // Stored so the next Update does not redraw the stage that was just drawn.
        lastStage = actualParameter.GetStage();
    }

    public override void Show()
    {
        base.gameObject.SetActive(value: true);
        GUISheetSelectableManager.ChangeSelectedArea(scrollListParameters);
    }

    private void Update()
    {
        if (actualParameter != null)
        {
            // Redraws only when the stage moves, for example from Normal to a status stage or
            // back.
            if (actualParameter.GetStage() != lastStage)
            {
                if (actualParameter.GetStage() == ParameterRange.Stage.Normal)
                {
                    charStatus = null;
                    this.txtStatusTitle.text = SpriteDatabase.GetGreenText(StringsManager.Get("GUISheet_Statuses_mainAllright"));
                    this.txtStatusEffectsDescription.text = string.Empty;
                    this.txtStatusResurectionDescription.text = actualParameter.instructionDescription;
                }
                else
                {
                    charStatus = actualParameter.GetStatus();
                    this.txtStatusTitle.text = SpriteDatabase.GetRedText(charStatus.title);
                    this.txtStatusEffectsDescription.text = charStatus.effectsDescription;
                    this.txtStatusResurectionDescription.text = charStatus.instruction;
                }
                lastStage = actualParameter.GetStage();
            }
            // Runs every frame while the status is WarmStage1, so the texts switch as soon as the
            // temperature crosses 0 °C without waiting for a stage change.
            if (charStatus != null && charStatus.type == CharacterStatus.Type.WarmStage1)
            {
                if (Character.Instance.temperatureInCelsius <= 0)
                {
                    this.txtStatusTitle.text = SpriteDatabase.GetRedText(stringSuperFreezingName);
                    this.txtStatusEffectsDescription.text = stringSuperFreezingDecription;
                    this.txtStatusResurectionDescription.text = stringSuperFreezingResurection;
                }
                else
                {
                    this.txtStatusTitle.text = SpriteDatabase.GetRedText(charStatus.title);
                    this.txtStatusEffectsDescription.text = charStatus.effectsDescription;
                    this.txtStatusResurectionDescription.text = charStatus.instruction;
                }
            }
        }
    }
}
