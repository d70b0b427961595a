/*
 * Defines the serializable abstract base for a character's numeric parameters, each with a type
 * tag, localization keys and a base plus boost value. Subclasses supply formatting, value changes
 * and cloning. The non-generic ICloneable.Clone forwards to the typed Clone. LoadStrings resolves
 * title and description from the stored keys, and the language-changed handler simply reruns it.
 */
using UnityEngine;

/// <summary>
/// Clase base para los parámetros de los personajes
/// </summary>
[System.Serializable]
public abstract class BaseParameter : System.ICloneable
{
    public enum Type {
        Health,
        Food,
        Morale,
        Freshness,
        Warm,
        Wet,
        Illness,
        Toxicity,
        Alcohol,
        Greatneed,
        Smell,
        SmellResistance,
        WetResistance,
        WarmResistance,
        ToxicityResistance,
        Immunity,
        Attack,
        Defense,
        Charism,
        Capacity,
        Stamina,
        GearSmell,
    }

    public Type type;

    [SerializeField]
    protected string titleKey;
    [SerializeField]
    protected string descriptionKey;

    /// <summary>
    /// Hidden from the inspector; LoadStrings fills these from the keys.
    /// </summary>
    [HideInInspector]
    public string title;
    [HideInInspector]
    public string description;
    public float baseValue;
    public float boostValue;

    public abstract string GetString();
    public abstract void ChangeBaseValue(float _val, bool isForNotification = false);
    public abstract void ChangeBoostValue(float _val, bool isForNotification);
    public abstract BaseParameter Clone();


    
    public BaseParameter(Type type, string titleKey, string descriptionKey)
    {
        this.type = type;
        this.titleKey = titleKey;
        this.descriptionKey = descriptionKey;       
    }

    
    public void LoadStrings()
    {
        title = StringsManager.Get(titleKey);
        description = StringsManager.Get(descriptionKey);
    }


    public void StringsManager_LanguageChanged()
    {
        LoadStrings();
    }

    public float GetValue()
    { 
        // The effective value is the unclamped sum, e.g. base 50 and boost -10 give 40.
        return baseValue + boostValue;
    }

    object System.ICloneable.Clone()
    {
        return Clone();
    }
}
