/*
 * Holds the data for one notification line: texts, a formatted signed value, an icon, a positive
 * flag and a UniqueID key. Two notifications with the same type, identifier and positive flag are
 * equal, and Merge adds their values.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class NotificationData
{
    public string strMain;
    public string signChar;
    public string strUnits;
    public int value;
    public string strValue;
    public Sprite spriteIcon;
    public bool isPositive;
    public string UniqueID;

    public NotificationData(Sprite _spr, string _main, int _value, string _units, bool _isPositive, DataType dataType, string identifier)
    {
        strMain = _main;
        // Zero takes "- ", but a zero value leaves strValue empty anyway.
        signChar = _value > 0 ? "+ " : "- ";
        if (_value == 0)
        {
            strValue = string.Empty;
        }
        else
        {
            // For example, -3 with units "x" gives "- 3x".
            strValue = signChar + Math.Abs(_value).ToString() + _units;
        }
        value = _value;
        spriteIcon = _spr;
        strUnits = _units;
        isPositive = _isPositive;
        // For example, Item type with identifier "376" and true gives "Item_376_True". A flipped
        // positive flag therefore never merges.
        UniqueID = dataType + "_" + identifier + "_" + isPositive;

        // For these types the value text is just the units string, such as a title, so no number
        // is shown.
        if (dataType == DataType.StatusChanged ||
            dataType == DataType.Status ||
            dataType == DataType.Buff ||
            dataType == DataType.Shrapnel_Smell ||
            dataType == DataType.Shrapnel_Durability ||
            dataType == DataType.FreshnessIsReady ||
            dataType == DataType.NothingFound)
        {
            strValue = strUnits;
        }
    }

    public bool Equals(NotificationData _other)
    {
        return _other.UniqueID == UniqueID;
    }

    /// <summary>
    /// Only merges equal notifications. 3 + 2 gives "+ 5" plus the units and returns true. 2 + -2
    /// leaves value 0, returns false and keeps the old strValue.
    /// </summary>
    public bool Merge(NotificationData _other)
    {
        if (Equals(_other))
        {
            value += _other.value;
            signChar = value > 0 ? "+ " : "- ";
            if (value == 0)
            {
                return false;
            }
            strValue = signChar +  Math.Abs(value).ToString() + strUnits;
            return true;
        }
        return false;
    }

    public enum DataType
    {
        Buff,
        Item,
        Recipe,
        Parameter,
        SkillExp,
        Cash,
        Status,
        StatusChanged,
        SK,
        BoolCondition,
        Masteries,
        Shrapnel_Smell,
        Shrapnel_Durability,
        FreshnessIsReady,
        Reputation,
        NothingFound
    }
}
