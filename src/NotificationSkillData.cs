/*
 * Pairs a skill type with its new level, which NotificationHeaderSkill.Set reads.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NotificationSkillData
{
    public Skill.Type type;
    public int newLevel;

    public NotificationSkillData(Skill.Type _type, int _level)
    {
        type = _type;
        newLevel = _level;
    }
}
