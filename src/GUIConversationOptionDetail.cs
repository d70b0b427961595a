/*
 * Builds the detail line for one conversation option: a bold tag, then a Required list of what
 * choosing the option costs, with each entry coloured by whether the player meets it. Requirements
 * come from the option's negative patiencePoints and from its clickableConditions, which are
 * ';'-separated strings parsed into money, SK, item and skill needs. The background sprite follows
 * the option's colour, and quest options get a quest tag.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUIConversationOptionDetail : MonoBehaviour
{
    public TextMeshProUGUI tmp_ConditionText;
    public TextMeshProUGUI tmp_QuestTag;
    public Image imgBackground;

    internal void ShowDetailOption(ConversationNodeOption option)
    {
        imgBackground.sprite = SpriteDatabase.GetOptionDetailBackgroundSprite(option.colorOption);
        tmp_QuestTag.text = option.isQuest ? StringsManager.Get("GUIOptionDetail_QuestTag") : string.Empty;

        string lbl = string.Empty;
        string tab = "      ";

        // An explicit tag wins; otherwise only begging, handling and stealing game nodes get a
        // tag, looked up as GUITag_ plus the game type name.
        if (option.tag != null && option.tag != string.Empty)
        {
            lbl += "<b>" + StringsManager.Get(option.tag) + "</b>" + tab;
        }
        else if (option.GetNodeType() == BaseConversationNode.NodeType.Game)
        {
            ConversationNodeGame gameoption = (ConversationNodeGame)option;
            switch (gameoption.gameType)
            {
                case MiniGame.GameType.begging:
                case MiniGame.GameType.handling:
                case MiniGame.GameType.stealing:
                    lbl += "<b>" + StringsManager.Get("GUITag_" + gameoption.gameType.ToString()) + "</b>" + tab;
                    break;
            }
        }

        // Only a negative patiencePoints is a cost, e.g. -5 requires 5; zero or a positive value
        // requires nothing.
        int patiencePointsToPay = (option.patiencePoints < 0) ? Mathf.Abs(option.patiencePoints) : 0;
        int needMoney = 0;
        string needItem = string.Empty;
        Skill.Type needSk = Skill.Type.NOTHING;
        int needSkLvl = 0;
        BaseItem needItemItem = null;
        int needItemNum = 0;

        // Condition formats: num;cash;ME;50 needs 50 cash, sk;NAME;1 needs SK NAME, item;12;ME;3
        // needs three of item 12, and skill;Talk;ME;4 needs Talk level 4, with the enum name
        // matched case-insensitively. A later condition of the same kind overwrites an earlier
        // one, and other kinds are ignored. Fields 1 and 2 are read before the kind is known, so
        // every condition text needs at least three fields.
        for (int i = 0; i < option.clickableConditions.Count; i++)
        {
            ConversationCondition c = option.clickableConditions[i];
            string[] splitted = c.text.Split(';');
            if (splitted[0] == "num" && splitted[1] == "cash" && splitted[2] == "ME") // num;cash;ME
            {
                needMoney = int.Parse(splitted[3]);
            }
            else if (splitted[0] == "sk" && splitted[2] == "1") // sk; upper Language; 1
            {
                needItem = splitted[1];
            }
            else if (splitted[0] == "item" && splitted[2] == "ME") // item;ID_item;ME;NUM_items
            {
                needItemItem = ItemDatabase.GetItem(uint.Parse(splitted[1]));
                needItemNum = int.Parse(splitted[3]);
            }
            else if (splitted[0] == "skill" && splitted[2] == "ME") // skill;SkillType;ME;SKillLevel
            {
                needSk = (Skill.Type)System.Enum.Parse(typeof(Skill.Type), splitted[1], true);
                needSkLvl = int.Parse(splitted[3]);
            }
        }

        // With nothing required, only the tag is shown.
        if (patiencePointsToPay == 0 && needMoney == 0 && needItem == string.Empty && needItemItem == null && needSk == Skill.Type.NOTHING)
        {
            tmp_ConditionText.text = lbl;
            return;
        }

        lbl += StringsManager.Get("GUIOptionDetail_Required") + ": ";
        // The SK, item and skill entries put the localized And before themselves when already is
        // set, so the separator only appears between entries.
        bool already = false;

        // Green when the NPC has at least this much patience.
        if (patiencePointsToPay != 0)
        {
            already = true;
            lbl += "<b>";
            string s = patiencePointsToPay + "#";
            if (GUIManager.GUIConversation.activeConversation.myNPC.GetPatiencePoints() >= patiencePointsToPay)
                lbl += SpriteDatabase.GetGreenText(s);
            else if(GUIManager.GUIConversation.activeConversation.isHobo)  // u bezdomovcu se nezobrazuje BT, takze player to nemuze vedet
                lbl += SpriteDatabase.GetRedText(s);
            else // Pro NPC jsem pri dalsim nacitani urovne v BT dal, ze se neodecita bt, takze player nemuze vedet, zda uspel.
                lbl += s;

            lbl += "</b>  ";
        }
        if (needMoney != 0)
        {
            already = true; // If we have more than one needed
            // Cash is plain when affordable and red when short, followed by the cash icon.
            lbl += "<b>" + (Character.Instance.cash >= needMoney ? needMoney.ToString() : SpriteDatabase.GetRedText(needMoney.ToString())) + "</b>";
            lbl += SpriteDatabase.TMP_GetStringIcon("cash");
        }
        if (needItem != string.Empty)
        {
            if (already)
                lbl += "  " + StringsManager.Get("GUIOptionDetail_And") + "  ";
            already = true;

            // The title key is GUISK_ plus the SK name plus _Title, shown green when
            // Character.HasSK confirms it and red otherwise.
            lbl += "<b>" + (Character.HasSK(needItem) ? SpriteDatabase.GetGreenText(StringsManager.Get("GUISK_" + needItem + "_Title")) : SpriteDatabase.GetRedText(StringsManager.Get("GUISK_" + needItem + "_Title"))) + "</b>";
        }
        if (needItemItem != null && needItemNum != 0)
        {
            if (already)
                lbl += "  " + StringsManager.Get("GUIOptionDetail_And") + "  ";
            already = true;

            int countMyItems = Character.GetCountOfItemFromInventory(needItemItem.id);
            string itemString = string.Empty;
            // Shows the title, the needed count and the owned count, e.g. needing 3 with 1 owned
            // gives "title 3x (1)" in red.
            itemString += needItemItem.title + " " + needItemNum + "x (" + countMyItems + ")";
            lbl += "<b>" + ( countMyItems >= needItemNum ? itemString : SpriteDatabase.GetRedText(itemString) ) + "</b>";
        }
        // Skipped entirely when Character has no such skill; otherwise "title lvN" is green once
        // actualLvl reaches N.
        if (needSk != Skill.Type.NOTHING && needSkLvl != 0)
        {
            Skill s = Character.GetSkill(needSk);
            if (s != null)
            {
                if (already)
                    lbl += "  " + StringsManager.Get("GUIOptionDetail_And") + "  ";
                already = true;

                int skLvl = s.actualLvl;
                string skString = string.Empty;
                skString = skString + s.globalTitle + " lv" + needSkLvl;
                lbl += "<b>" + (skLvl >= needSkLvl ? SpriteDatabase.GetGreenText(skString) : SpriteDatabase.GetRedText(skString)) + "</b>";
            }
        }

        tmp_ConditionText.text = lbl;
    }
}
