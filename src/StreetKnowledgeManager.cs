/*
 * Applies and removes the stat bonuses tied to street-knowledge keys. OnAddSK and OnDeleteSK
 * mirror each other and act only when the flag is true: ResistanceSK moves warm resistance by 10,
 * and each Charming level moves charisma by 5. Any other key changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class StreetKnowledgeManager : MonoBehaviour
{
    public static List<string>  possibleKeys;

    /// <summary>
    /// With all three Charming keys added, base charisma rises by 15.
    /// </summary>
    public static string[]  availableSK = { "TacticOrdinarySK","InsolenceSK","TrollSK",
                                            "MuggerSK","StreetSellerSK","ResistanceSK",
                                            "DirtyThiefSK","CharmingSK","Charming2SK","Charming3SK" };
    public static string[]  notAvailableSK = { };

    internal static void OnAddSK(string _type, bool _wantAddParameterValue)
    {
        if(_wantAddParameterValue)
        {
            if (_type == "ResistanceSK")
            {
                Character.Instance.warmResistance.ChangeBaseValue(10.0f);
            }
            else if (_type == "CharmingSK")
            {
                Character.Instance.charism.ChangeBaseValue(5.0f);
            }
            else if (_type == "Charming2SK")
            {
                Character.Instance.charism.ChangeBaseValue(5.0f);
            }
            else if (_type == "Charming3SK")
            {
                Character.Instance.charism.ChangeBaseValue(5.0f);
            }
        }

    }

    /// <summary>
    /// Must be called with the same flag that was used when adding, or the base value stays off by
    /// the bonus.
    /// </summary>
    internal static void OnDeleteSK(string _type, bool _wantAddParameterValue)
    {
        if (_wantAddParameterValue)
        {
            if (_type == "ResistanceSK")
            {
                Character.Instance.warmResistance.ChangeBaseValue(-10.0f);
            }
            else if (_type == "CharmingSK")
            {
                Character.Instance.charism.ChangeBaseValue(-5.0f);
            }
            else if (_type == "Charming2SK")
            {
                Character.Instance.charism.ChangeBaseValue(-5.0f);
            }
            else if (_type == "Charming3SK")
            {
                Character.Instance.charism.ChangeBaseValue(-5.0f);
            }
        }
    }
}
