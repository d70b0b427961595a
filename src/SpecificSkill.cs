using System;

/// <summary>
/// One level of a skill. The experience needed to leave it is read from the golden config's
/// expNeeded list (index lvl - 1) whenever it is asked for, so a reloaded config applies at once.
/// </summary>
[Serializable]
public class SpecificSkill
{
    public Skill.Type type;
    public int lvl;

    public SpecificSkill(Skill.Type _type, int _lvl)
    {
        type = _type;
        lvl = _lvl;
    }

    /// <summary>
    /// 0 means there is no next level.
    /// </summary>
    public int GetExpNeeded()
    {
        int[] expNeeded = GameConfiguration.goldenConfig.skill.expNeeded;
        if (lvl < 1 || lvl > expNeeded.Length)
        {
            return 0;
        }
        return expNeeded[lvl - 1];
    }
}
