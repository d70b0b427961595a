/*
 * Applies one conversation reward encoded as a semicolon-separated string whose first field names
 * the effect and whose later fields carry its arguments. GetReward dispatches on that first field
 * to character, NPC, inventory, buff and notification calls, and unknown keys do nothing. Numeric
 * fields go through int.Parse or uint.Parse, so a malformed value throws instead of being skipped.
 */
using UnityEngine;

public class ConversationReward
{
  public string text;
  public ConversationReward(string value)
  {
    text = value;
  }

  public void GetReward()
  {
    // For example, "smell;hat;-2" splits into the key, a gear slot and an amount.
    string[] split = text.Split(';');

    switch ( split[0] )
    {
      case "durability":

        Gear gear = null;

        // Slot names are matched case-insensitively; an unknown slot, or a slot with no gear, ends
        // the method without any effect.
        switch ( split[1].ToLower() )
        {
          case "hat":
            gear = Character.Instance.hat;
            break;

          case "jacket":
            gear = Character.Instance.jacket;
            break;

          case "trousers":
            gear = Character.Instance.trousers;
            break;

          case "shoes":
            gear = Character.Instance.shoes;
            break;

          default:
            return;
        }

        if ( gear == null )
        {
          return;
        }

        gear.actualDurability = gear.durabilityResistance;

        gear.OnChangeDurability();
        break;

      case "smell":
        Gear targetGear = null;

        switch ( split[1].ToLower() )
        {
          case "hat":
            targetGear = Character.Instance.hat;
            break;

          case "jacket":
            targetGear = Character.Instance.jacket;
            break;

          case "trousers":
            targetGear = Character.Instance.trousers;
            break;

          case "shoes":
            targetGear = Character.Instance.shoes;
            break;

          default:
            return;
        }

        if ( targetGear == null )
        {
          return;
        }

        targetGear.ChangeSmell(int.Parse(split[2]));

        break;
      case "angry":
        // Any value other than "1" counts as false.
        GUIManager.GUIConversation.npc.GetActiveConversation().ChangeAngry((split[1] == "1") ? true : false);
        break;

      case "znamjineho":
        // Archetype names parse case-insensitively here, unlike the skill, parameter and mastery
        // names below.
        Character.ChangeKnownArchetype((NPCAttributes.Archetype)System.Enum.Parse(typeof(NPCAttributes.Archetype), split[1], true), true);
        break;
      case "znamho":
        Character.ChangeKnownArchetype(GUIManager.GUIConversation.npc.Archetype(), true);
        GUIManager.GUIConversation.npc.SetKnown(true);
        break;
      case "num":
        Character.Instance.numHolder.ChangeNum(split[1], int.Parse(split[2]), true);

        break;
      case "rep":
        GUIManager.GUIConversation.npc.GetActiveConversation().ChangeReputation(int.Parse(split[1]));
        break;
      case "otherrep":
        break;

      case "skill":
        var skill = Character.GetSkill((Skill.Type)System.Enum.Parse(typeof(Skill.Type), split[1]));

        int expValue = int.Parse(split[2]);
        // The notification and the skill receive the same parsed amount.
        NotificationManager.AddExp(skill.type, expValue);
        skill.AddExp(expValue);
        break;

      case "par":
        var parameter = Character.GetParameter((BaseParameter.Type)System.Enum.Parse(typeof(BaseParameter.Type), split[1]));

        int value = int.Parse(split[2]);

        // For ParameterNormal, the raw amount is first passed through ChangePermanentParameter,
        // and its result, cast to int, is what ChangeBaseValue applies.
        if ( parameter.GetType() == typeof(ParameterNormal) )
        {
          value = (int) Character.ChangePermanentParameter(parameter.type, value);
        }

        parameter.ChangeBaseValue(value, true);
        break;

      case "masteries":
        Character.GetSkill((Skill.Type)System.Enum.Parse(typeof(Skill.Type), split[1])).AddMasteris(int.Parse(split[2]), true);
        break;

      case "recipe":
        Character.AddRecipe(RecipeDatabase.GetRecipe(uint.Parse(split[1])), true);
        break;

      case "bool":
        Character.ChangeGlobalCondition(split[1], (split[2] == "1") ? true : false, true);
        break;

      case "buff":
        // The level field is clamped to 0..3 before the cast, so a level field of 7 applies level
        // 3.
        CharacterBuff.AddEffect(new CharacterBuffEffect((CharacterBuff.BuffType) System.Enum.Parse(typeof(CharacterBuff.BuffType), split[1], true),
                                                        CharacterBuffEffect.SourceType.Conversation, (CharacterBuff.Level) Mathf.Clamp(int.Parse(split[2]), 0, 3)));
        break;

      case "item":
        int count = int.Parse(split[2]);
        // The item is fetched with the absolute count; the sign chooses between adding and
        // removing, and a count of 0 does neither.
        var item = ItemDatabase.GetItem(uint.Parse(split[1]), Mathf.Abs(count));

        if ( count > 0 )
        {
          // Notifications fire only when adding or removing succeeds.
          if ( Character.AddItemToInventory(item) )
          {
            NotificationManager.RecieveItem(item);
          }
        }
        else if ( count < 0 )
        {
          bool closed;
          if ( Character.RemoveItem(item.id, item.actualStockCount, true, out closed) )
          {
            NotificationManager.SpentItem(item);
          }
        }

        break;

      case "sk":
        Character.AddSK(split[1], true, true);
        break;

      case "obstacle":
        // A third field of "1" sets the obstacle flag true; anything else sets it false.
        Character.ChangeConversationObstacle(split[1], split[2] == "1");
        break;
    }
  }
}
