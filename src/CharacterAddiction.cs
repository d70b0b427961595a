using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clase que representa la adicción que sufre un personaje a un objeto en concreto 
/// una vez que la haya probado por primera vez.
/// </summary>
[System.Serializable]
public class CharacterAddiction : IScrollData
{
    #region CONSTANTS
    public const int MAXADDICTVALUE = 100;
    #endregion
    #region PUBLIC_VARS
    public TypeAddiction typeAddiction;
    public int maxUses;
    public int actualUses;

    public Phase actualPhase;

    [Header("Warning")]
    public int startTimeWarning;

    [Header("Abuse")]
    public int startTimeAbuse;
    public float abuseActualValue;

    [Header("Addict Values")]
    public float addictActualValue;
    public float addictChangeValue;

    [Header("Abuse Values")]
    public List<CharacterStatus.Effect> abuseEffect;

    #endregion

    #region PRIVATE_VARS
    [Header("GUI VALUES Keys")]
    [SerializeField] private string titleKey;
    [SerializeField] private string descriptionKey;
    [SerializeField] private string instructionDescriptionKey;
    [HideInInspector] public string title;
    [HideInInspector] public string description;
    [HideInInspector] public string instructionDescription;
    #endregion

    public CharacterAddiction(TypeAddiction _type, List<CharacterStatus.Effect> _abuseEffects)
    {
        typeAddiction = _type;
        // Localization keys come from the enum name, so Alcohol gives
        // "GUIAddictions_Alcohol_title". Renaming an enum member breaks its text lookup.
        titleKey = "GUIAddictions_" + typeAddiction + "_title";
        descriptionKey = "GUIAddictions_" + typeAddiction + "_description";
        instructionDescriptionKey = "GUIAddictions_" + typeAddiction + "_instructionDescription";
        typeAddiction = _type;
        actualPhase = Phase.Nothing;
        abuseEffect = _abuseEffects;
        // This must run after typeAddiction is set, because the configuration is indexed by type.
        SetRecountConfig();
        StringsManager.LanguageChanged += StringsManager_LanguageChanged;
        // Called once by hand so the strings are filled before any language change happens.
        StringsManager_LanguageChanged();
    }

    /// <summary>
    /// Carga la adicción ya que el objeto ya lo consumió la cantidad de veces necesarias
    /// como para empezar la adicción.
    /// </summary>
    public void LoadAddiction(int _actualUses)
    {
        actualUses = _actualUses;
        // From Nothing this goes straight to Addict without resetting addictActualValue to 100,
        // which is only reset on Warning to Addict, so the stored value is kept.
        if (actualUses>=maxUses)
        {
            ChangePhase(Phase.Addict);
        }
    }

    /// <summary>
    /// Metodo que se llama cuando se cambia de idioma y actualiza las cadenas de texto
    /// accedidas como Title, description e instructionDescription
    /// </summary>
    void StringsManager_LanguageChanged()
    {
        title = StringsManager.Get(titleKey);
        description = StringsManager.Get(descriptionKey);
        instructionDescription = StringsManager.Get(instructionDescriptionKey);
    }
    

    /// <summary>
    /// Carga de la configuración el número máximo de usos y el cambio del valor de adicción.
    /// </summary>
    public void SetRecountConfig()
    {
        maxUses = GameConfiguration.addictions[typeAddiction].maxUses;
        addictChangeValue = GameConfiguration.addictions[typeAddiction].addictionChange_Percent;
    }

    /// <summary>
    /// Update each Game Minute
    /// </summary>
    public void UpdateEveryGM()
    {
        if (actualPhase == Phase.Warning)
        {
            // The warning expires once resetWarning_RS, converted to game minutes, has passed
            // since it started. Expiry clears actualUses through ChangePhase.
            if (GameTime.getTime() > startTimeWarning + GameTime.transform_RStoGM(GameConfiguration.goldenConfig.addictions.resetWarning_RS))
            {
                ChangePhase(Phase.Nothing);
            }
        }
    }
    
    /// <summary>
    /// Actualiza los valores de abuso o de adicción en cada intervalo.
    /// </summary>
    public void UpdateForInterval()
    {
        if (actualPhase == Phase.Abuse)
        {
            abuseActualValue += GameConfiguration.goldenConfig.addictions.abuseChange_Percent;
            // Going back to Nothing removes the abuse effects and clears the use count.
            if (abuseActualValue > 100)
            {
                ChangePhase(Phase.Nothing); //Para que no se quede en abuso indefinidamente
            }
        }else if(actualPhase == Phase.Addict)
        {
            // The value is not clamped here. Abuse is only reached if addictChangeValue is
            // negative enough to bring it to 0 or below.
            addictActualValue += addictChangeValue;
            if (addictActualValue <= 0)
            {
                ChangePhase(Phase.Abuse);
            }
        }
    }

    /// <summary>
    /// Cambia la fase actual de la adición a la que hemos pasado por parámetro.
    /// </summary>
    /// <param name="newPhase">Nueva fase de la adicción</param>
    public void ChangePhase(Phase newPhase)
    {
        //Phase nothing to phase warning
        if (actualPhase == Phase.Nothing && newPhase == Phase.Warning)
        {
            startTimeWarning = GameTime.getTime();
        }
        else if (actualPhase == Phase.Warning)
        {
            //Phase warning to phase nothing
            if(newPhase == Phase.Nothing)
            {
                actualUses = 0;
            }
            //Phase warning to phase addic
            else if (newPhase == Phase.Addict)
            {
                addictActualValue = 100;
            }
        }else if(actualPhase == Phase.Addict && newPhase == Phase.Abuse)
        {
            //Phase Addict to phase abuse
            abuseActualValue = 0;
            Character.AddEffects(abuseEffect);
        }else if(actualPhase == Phase.Abuse)
        {
            //Phase Abuse to Phase Nothing
            if (newPhase == Phase.Nothing)
            {
                Character.DeleteEffects(abuseEffect);
                actualUses = 0;
            }
            //Phase Abuse to Phase Addict
            else if (newPhase == Phase.Addict)
            {
                Character.DeleteEffects(abuseEffect);
            }
        }

        // The phase is stored only after the branches above, because they compare against the
        // previous phase.
        actualPhase = newPhase;
        // The list is refreshed on every call, including when the phase does not change.
        GUIManager.GUISheet.statusesPrimScrollList.ActualizeAddictionList();
    }


    /// <summary>
    /// Uso el item.
    /// </summary>
    public void UseItem()
    {
        //Phase Nothing
        if(actualPhase == Phase.Nothing)
        {
            actualUses++;
            // With maxUses 10 and countUsesToStartWarning 3, the warning starts when actualUses
            // reaches 7.
            if(maxUses - actualUses <= GameConfiguration.goldenConfig.addictions.countUsesToStartWarning)
            {
                ChangePhase(Phase.Warning);
                ShowWarningDialog();
            }
            
        }else if(actualPhase == Phase.Warning)
        {
            //Phase warning
            actualUses++;
            if(actualUses >= maxUses)
            {
                // No warning dialog is shown on the use that causes the addiction.
                ChangePhase(Phase.Addict);
            }
            else
            {
                ShowWarningDialog();
            }
        }else if(actualPhase == Phase.Addict)
        {
            //Phase Addict
            addictActualValue = Mathf.Clamp(addictActualValue + GameConfiguration.goldenConfig.addictions.changeAddictAfterUseItem, 0, 100);
        }
        else if (actualPhase == Phase.Abuse)
        {
            //Phase Abuse
            ChangePhase(Phase.Addict);
            // This runs after ChangePhase and overwrites the value instead of adding to it. With
            // changeAddictAfterUseItem 30 the result is 30.
            addictActualValue = Mathf.Clamp(GameConfiguration.goldenConfig.addictions.changeAddictAfterUseItem, 0, 100);
        }
    }

    /// <summary>
    /// Shows the warning dialog.
    /// </summary>
    public void ShowWarningDialog()
    {
        // The dialog shows the remaining uses, so 7 of 10 shows 3.
        GUIManager.CreateGUIDialogOk(StringsManager.Get("GUIDialog_Addictions_Warning1") + " " + (maxUses - actualUses).ToString() + " " + StringsManager.Get("GUIDialog_Addictions_Warning2") + " " + title, new OkDialogListener());
    }


    public class OkDialogListener : GUIDialogManager.OkListener
    {
        public OkDialogListener() { }

        /// <summary>
        /// Accepting the dialog has no effect; it only informs the player.
        /// </summary>
        public void onOk() { }
    }

    #region ENUMS

    public enum TypeAddiction
    {
        NOTHING,
        Alcohol,
        Drugs,
        Croissant,
        Cigarettes,
        Troll
    }

    public enum Phase
    {
        Nothing,
        Warning,
        Addict,
        Abuse
    }
    #endregion
}
