/*
 * Evaluates one conversation condition written as semicolon-separated fields. The first field
 * names the check, and the later fields hold a target, a comparator code and a number.
 * MeetsCondition reads live game state, such as the player's gear, skills, parameters, inventory,
 * statuses and global flags, plus the NPC currently shown in the conversation GUI. Numeric checks
 * go to CompareNum. An unknown check name, gear slot or comparator gives false. Malformed numbers
 * or enum names are not caught here, so int.Parse and Enum.Parse exceptions reach the caller.
 */
using System;

using UnityEngine;

public class ConversationCondition
{
	public string text;
	public bool hasPriority;
    public ConversationCondition(string condition){
		this.text = condition;
	}

	/// <summary>
	/// The codes are m (greater), l (less), e (equal), ne (not equal), me (greater or equal) and le
	/// (less or equal); they are matched case-insensitively. n1 is the live value and n2 the
	/// configured one. For example, smell;shoes;me;3 with a shoe odor of 5 tests 5 &gt;= 3 and
	/// returns true.
	/// </summary>
	public bool CompareNum(string comparator, int n1, int n2){
		switch (comparator.ToLower()) {
			case "m":return n1 > n2;
			case "l":return n1 < n2;
			case "e":return n1 == n2;
			case "ne":return n1 != n2;
			case "me":return n1 >= n2;
			case "le":return n1 <= n2;
			default:return false;
		}
	}

	public bool MeetsCondition(){
		string[] arrayCoditions = this.text.Split(';');
		// The check name is matched case-sensitively, unlike the gear slot and the comparator.
		switch (arrayCoditions[0]) {  //černý povinný string
			case "smell":
				Gear myGear = null;
				switch (arrayCoditions[1].ToLower()){
					case "hat":myGear = Character.Instance.hat;break;
					case "jacket":myGear = Character.Instance.jacket;break;
					case "trousers":myGear = Character.Instance.trousers;break;
					case "shoes":myGear = Character.Instance.shoes;break;
					default: return false;	//nenasel to co vypadalo ze bylo uvedeno -> jednoduchá kontrola, jestli existuje claonek
				}
				if (myGear == null)
						return false;
				// The odor is cast to int, so any fraction is dropped before the comparison.
				return CompareNum(arrayCoditions[2], (int)myGear.actualOdor, int.Parse(arrayCoditions[3]));
			case "angry":
				// angry;1 holds while the open conversation's NPC is angry and angry;0 while it is
				// not. Any other value never matches.
				return (arrayCoditions[1] == ( GUIManager.GUIConversation.npc.GetActiveConversation().IsAngry()  ? "1" :"0" ) ) ;
			case "znamjineho":
				return Character.GetKnownArchetype((NPCAttributes.Archetype)System.Enum.Parse(typeof(NPCAttributes.Archetype), arrayCoditions[1], true));	//jestli pro dané chování v konverzaci na zacatku obsahuji nutnost existovat vztahu
			case "znamho":
				return Character.GetKnownArchetype(GUIManager.GUIConversation.npc.Archetype());
            case "num":
                return CompareNum(arrayCoditions[2], Character.Instance.numHolder.GetNum(arrayCoditions[1]), int.Parse(arrayCoditions[3]));
            case "bt":
                // bt and rep put the comparator in the second field and the number in the third.
                // That is one field earlier than smell, num, skill, par and item.
                return CompareNum(arrayCoditions[1], GUIManager.GUIConversation.npc.GetPatiencePoints(), int.Parse(arrayCoditions[2]));
            case "rep":
                return CompareNum(arrayCoditions[1], Character.GetReputation(GUIManager.GUIConversation.npc.GetActiveConversation()), int.Parse(arrayCoditions[2]));
            case "otherrep":
                return false;
			case "skill":
				return CompareNum(arrayCoditions[2], Character.GetSkill((Skill.Type)System.Enum.Parse(typeof(Skill.Type), arrayCoditions[1], true)).actualLvl, int.Parse(arrayCoditions[3]));
			case "par":		//pro podporu parametru by se příslušně nutilo i zaměřit, jejich pochopitelně více typů.
				BaseParameter myPar = Character.GetParameter((BaseParameter.Type)System.Enum.Parse(typeof(BaseParameter.Type), arrayCoditions[1], true));
				// Range parameters are compared by their percentage truncated to int, and all
				// other parameters by their raw value truncated to int.
				if (myPar.GetType() == typeof(ParameterRange))
					return CompareNum(arrayCoditions[2], (int)((ParameterRange)myPar).GetPercent(), int.Parse(arrayCoditions[3]));
				else
					return CompareNum(arrayCoditions[2], (int)myPar.GetValue(), int.Parse(arrayCoditions[3]));
			case "masteries":
				//jestli zadam nula, pak se rovna mensi nez, mensi nez 0
				//jestli zadam x, pak se rovna vetsi nebo rovno x
				string comparator=(arrayCoditions[2] == "0" ? "l" : "me");
				return CompareNum(comparator, Character.GetSkill((Skill.Type)System.Enum.Parse(typeof(Skill.Type), arrayCoditions[1], true)).actualMasteris, int.Parse(arrayCoditions[2]));
			case "recipe":
				return arrayCoditions[2] == (Character.HasRecipe(uint.Parse(arrayCoditions[1])) ? "1" : "0");
			case "bool":		//jestliže se jedná o globálni proměnou
				return arrayCoditions[2] == (Character.CheckGlobalCondition(arrayCoditions[1]) ? "1" : "0");
			case "status":
				// A status name containing 0 stands for a pair. For X0, the 0 is removed and X1
				// and X2 are checked. A value of 1 requires neither to be active, and any other
				// value requires at least one.
				if (arrayCoditions[1].Contains("0")) {
					string statusType = arrayCoditions[1].Replace("0", string.Empty);
					CharacterStatus.Type type1 = (CharacterStatus.Type) System.Enum.Parse(typeof(CharacterStatus.Type), statusType+"1", true);
					CharacterStatus.Type type2 = (CharacterStatus.Type)System.Enum.Parse(typeof(CharacterStatus.Type), statusType+"2", true);
					if (arrayCoditions[2] == "1") {
						return !Character.IsActiveStatus(type1) && !Character.IsActiveStatus(type2);
					} else {
						return Character.IsActiveStatus(type1) || Character.IsActiveStatus(type2);
					}
				} else {
					return arrayCoditions[2] == (Character.IsActiveStatus((CharacterStatus.Type)System.Enum.Parse(typeof(CharacterStatus.Type), arrayCoditions[1], true)) ? "1" : "0");
				}
				case "item":
					// Compares the inventory count of the item with the given UID against the
					// number in the fourth field.
					return CompareNum(arrayCoditions[2], Character.GetCountOfItemFromInventory(uint.Parse(arrayCoditions[1])), int.Parse(arrayCoditions[3]));
				case "sk"://jestli dostanu string, jestli v using box je předmět
					return (arrayCoditions[2] == (Character.HasSK(arrayCoditions[1]) ? "1" : "0"));
				case "sellable": 
					return (arrayCoditions[1] == (Character.HasSellableItem() ? "1" : "0"));
				case "poi":
					// Compares the parsed place type with the static ConversationActive.placeType.
					// With 1 the condition holds when the player is in that place, and with 0 when
					// not.
					return (arrayCoditions[2] == ((PlaceOfInterest.PlaceType)System.Enum.Parse(typeof(PlaceOfInterest.PlaceType), arrayCoditions[1], true) == ConversationActive.placeType ? "1" : "0"));
				case "obstacle":
					return (arrayCoditions[2] == (Character.CheckConversationObstacle(arrayCoditions[1]) ? "1" : "0"));
			default:
				return false;
		}

	}
}
