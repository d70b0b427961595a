/*
 * Requirement that the character's actual level in skillType reach skillLvl. Its title is the
 * skill's global title followed by the required level, and it uses the shared skill icon.
 */
using System;
using UnityEngine;


public class RecipeRequireSkill : IRecipeRequired {
    public Skill.Type skillType { get; set; }
    public int skillLvl { get; set; }

    public bool IsAvailable() {
        return Character.GetSkill(skillType).actualLvl >= this.skillLvl;
    }

    public string GetTitle() {
        return Character.GetSkill(skillType).globalTitle + "    Lvl " + skillLvl;
    }

    public Sprite GetSprite() {
        return SpriteDatabase.Instance.skillSpriteIcon;
    }

}
