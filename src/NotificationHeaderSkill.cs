/*
 * Fills a skill header with a fixed title, "LV" plus the new level, and the skill's global title
 * looked up by type.
 */
using UnityEngine;
using UnityEngine.UI;

public class NotificationHeaderSkill : BaseNotificationHeader
{
    public Text txttitle;

    public Text txtSkillTitle;
    public Text txtLvlValue;

    public void Set(NotificationSkillData skData)
    {
        txttitle.text = "SKILL INCREASED";
        txtLvlValue.text = "LV " + skData.newLevel;
        txtSkillTitle.text = Character.GetSkill(skData.type).globalTitle;
    }
}
