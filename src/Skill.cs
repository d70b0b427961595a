using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A skill of the character: its level (one SpecificSkill per level), the experience gathered
/// toward the next level and the masteries. actualMasteris is -1 without a mastery, 0 for the
/// expert and 1 for the master mastery.
/// </summary>
[Serializable]
public class Skill : ICloneable
{
    public enum Type
    {
        NOTHING,
        Talk,
        Trading,
        Begging,
        Stealing,
        LockPicking,
        Crafting,
        Bufeting
    }

    /// <summary>
    /// Expert and master, so masterises has two entries and actualMasteris indexes it.
    /// </summary>
    public const int COUNT_MASTERIS = 2;

    public Type type;

    string globalTitleKey;
    string globalDescriptionKey;
    List<SpecificSkill> specificSkills;

    public SpecificSkill actualSkill;
    public int actualExp;
    public int actualMasteris = -1;

    /// <summary>
    /// The skill starts at its first level with no experience and no mastery.
    /// </summary>
    public Skill(string _globalTitleKey, string _globalDescriptionKey, Type _type, List<SpecificSkill> _specificSkills)
    {
        globalTitleKey = _globalTitleKey;
        globalDescriptionKey = _globalDescriptionKey;
        type = _type;
        specificSkills = _specificSkills;
        actualSkill = GetSpecificSkillByLvl(1);
        actualExp = 0;
        actualMasteris = -1;
    }

    public int actualLvl
    {
        get { return actualSkill.lvl; }
    }

    /// <summary>
    /// Read in the current language on every call.
    /// </summary>
    public string globalTitle
    {
        get { return StringsManager.Get(globalTitleKey); }
    }

    /// <summary>
    /// The mastery names, keyed "GUISkills_&lt;Type&gt;_masteris0" (expert) and "..._masteris1"
    /// (master).
    /// </summary>
    public string[] masterises
    {
        get
        {
            string[] names = new string[COUNT_MASTERIS];
            for (int i = 0; i < COUNT_MASTERIS; i++)
            {
                names[i] = StringsManager.Get("GUISkills_" + type.ToString() + "_masteris" + i);
            }
            return names;
        }
    }

    /// <summary>
    /// Used when a save is loaded and for the defaults (1, 0, -1).
    /// </summary>
    public void Init(int _lvl, int _exp, int _masteris)
    {
        actualSkill = GetSpecificSkillByLvl(_lvl);
        actualExp = _exp;
        actualMasteris = Mathf.Clamp(_masteris, -1, COUNT_MASTERIS - 1);
    }

    /// <summary>
    /// The level is clamped to the levels the skill has, so 0 gives level 1 and 11 the top level.
    /// </summary>
    public SpecificSkill GetSpecificSkillByLvl(int _lvl)
    {
        _lvl = Mathf.Clamp(_lvl, 1, specificSkills.Count);
        for (int i = 0; i < specificSkills.Count; i++)
        {
            if (specificSkills[i].lvl == _lvl)
            {
                return specificSkills[i];
            }
        }
        return specificSkills[_lvl - 1];
    }

    /// <summary>
    /// Experience beyond what a level needs carries over, so one large gain can raise several
    /// levels; each new level is announced through GUIManager.SkillLvlUp. At the top level the
    /// needed experience is 0 and the experience only accumulates.
    /// </summary>
    public void AddExp(int _value)
    {
        actualExp += _value;
        int needed = actualSkill.GetExpNeeded();
        while (needed > 0 && actualExp >= needed && actualLvl < specificSkills.Count)
        {
            actualExp -= needed;
            actualSkill = GetSpecificSkillByLvl(actualLvl + 1);
            GUIManager.SkillLvlUp(type, actualLvl);
            needed = actualSkill.GetExpNeeded();
        }
    }

    /// <summary>
    /// A reward only ever raises the mastery: a value at or below the current one is ignored.
    /// setDirectly sets it whatever it was (the cheat console), -1 removing it. The notification
    /// names the mastery reached.
    /// </summary>
    public void AddMasteris(int _masteris, bool isForNotification, bool setDirectly = false)
    {
        _masteris = Mathf.Clamp(_masteris, -1, COUNT_MASTERIS - 1);
        if (!setDirectly && _masteris <= actualMasteris)
        {
            return;
        }
        actualMasteris = _masteris;
        if (isForNotification && actualMasteris != -1)
        {
            NotificationManager.SkillAddMasteries(type, actualMasteris);
        }
    }

    /// <summary>
    /// The length of the excellent run in the minigame field: 1 without a mastery, 2 for the
    /// expert and 3 for the master.
    /// </summary>
    public int GetMasterisDifficulty()
    {
        return actualMasteris + 2;
    }

    public string GetString()
    {
        return "<b>" + type.ToString() + "</b> lvl: " + actualLvl + " exp: " + actualExp + "/" + actualSkill.GetExpNeeded() + " masteries: " + actualMasteris;
    }

    /// <summary>
    /// A shallow copy; the level entries are shared, which is safe because they never change.
    /// </summary>
    public Skill Clone()
    {
        return (Skill)MemberwiseClone();
    }

    object ICloneable.Clone()
    {
        return Clone();
    }
}
