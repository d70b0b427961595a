/*
 * Builds, once per scene instance, the template lists of skills, parameters and buffs. Statuses
 * come from the serialized statuses list. Awake makes the first instance the static Instance and
 * fills the lists, and any later instance removes its own component. The static Get methods search
 * the lists of Instance linearly and return a clone of the first match, or null. Callers therefore
 * receive their own copy and need Awake to have run first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CharacterDatabase : MonoBehaviour
{
	public static CharacterDatabase Instance;

	#region fields
	public List<Skill> skills; 
	public List<CharacterStatus> statuses;
	public List<CharacterBuff> buffs;
	public List<BaseParameter> parameters;
	#endregion

	/// <summary>
	/// Keeps the first instance. A duplicate destroys this component at once and returns before
	/// touching any list.
	/// </summary>
	private void Awake ()
	{
		if (Instance == null) {
			Instance = this;
		} else {
			DestroyImmediate (this);
			return;
		}

		skills = new List<Skill> ();
		InitSkills ();

		parameters = new List<BaseParameter> ();
		InitParameters ();

		buffs = new List<CharacterBuff> ();
		InitBuffs ();

		InitStatuses ();
	}

	/// <summary>
	/// Returns a clone of the first skill of the given type, or null if none matches.
	/// </summary>
	public static Skill GetSkill (Skill.Type skillType)
	{
		foreach (Skill skill in Instance.skills) {
			if (skill.type == skillType)
				return skill.Clone ();
		}
		return null;
	}

	/// <summary>
	/// Creates ten specific skills for the type, numbered 1 through 10.
	/// </summary>
	List<SpecificSkill> SkillGenerateSpecSkills (Skill.Type type)
	{
		List<SpecificSkill> newSkills = new List<SpecificSkill> ();
		SpecificSkill tmpSkill;
		for (int i = 1; i <= 10; i++) {
			tmpSkill = new SpecificSkill (type, i);
			newSkills.Add (tmpSkill);
		}
		return newSkills;
	}

	string SkillGenerateTypeString (Skill.Type type)
	{
		return type.ToString ();
	}

	/// <summary>
	/// Builds two localized strings from the keys "GUISkills_&lt;Type&gt;_masteris0" and
	/// "GUISkills_&lt;Type&gt;_masteris1".
	/// </summary>
	string[] SkillGenerateMasterisDescriptions (Skill.Type typ)
	{
		List<string> masteris = new List<string> (); 
		string masterisS = "_masteris";
		string locSkill = "GUISkills_";
		for (int i = 0; i < 2; i++) {
			masteris.Add (StringsManager.Get (locSkill + SkillGenerateTypeString (typ) + masterisS + i));
		}
		return masteris.ToArray (); 
	}

	/// <summary>
	/// Creates one Skill for each value of Skill.Type, in enum order. The title key is
	/// "GUISkills_&lt;Type&gt;_globalTitle", the description key is
	/// "GUISkills_&lt;Type&gt;_globalDescr", and each skill carries its ten specific skills.
	/// </summary>
	void InitSkills ()
	{
		skills = new List<Skill> ();

		Skill.Type type;
		Skill skill;
		foreach (Skill.Type tstype in System.Enum.GetValues(typeof(Skill.Type))) {
			type = tstype;
			skill = new Skill ("GUISkills_" + SkillGenerateTypeString (type) + "_globalTitle", "GUISkills_" + SkillGenerateTypeString (type) + "_globalDescr", type, SkillGenerateSpecSkills (type));
			skills.Add (skill);
		}
	}

	/// <summary>
	/// Works on the statuses list set in the inspector. It subscribes each template status to
	/// language changes and loads its strings at once, so clones made by GetStatus start with text.
	/// </summary>
	public void InitStatuses ()
	{
		foreach (CharacterStatus status in statuses) {
			StringsManager.LanguageChanged += status.StringsManager_LanguageChanged;
			status.StringsManager_LanguageChanged ();
		}
	}

	/// <summary>
	/// Returns a memberwise clone of the first status of the given type, or null.
	/// </summary>
	public static CharacterStatus GetStatus (CharacterStatus.Type statusType)
	{
		foreach (CharacterStatus status in Instance.statuses) {
			if (status.type == statusType)
				return status.Clone ();
		}
		return null;
	}

	/// <summary>
	/// Registers one template buff for each BuffType except NOTHING. The localization keys follow
	/// the pattern "GUIBuffs_&lt;Type&gt;_title/description".
	/// </summary>
	public void InitBuffs ()
	{
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Healing, "GUIBuffs_Healing_title", "GUIBuffs_Healing_description"));
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Faith, "GUIBuffs_Faith_title", "GUIBuffs_Faith_description"));
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Confidence, "GUIBuffs_Confidence_title", "GUIBuffs_Confidence_description"));
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Cure, "GUIBuffs_Cure_title", "GUIBuffs_Cure_description"));
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Deodor, "GUIBuffs_Deodor_title", "GUIBuffs_Deodor_description"));
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Warming, "GUIBuffs_Warming_title", "GUIBuffs_Warming_description"));
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Raging, "GUIBuffs_Raging_title", "GUIBuffs_Raging_description"));
		buffs.Add (new CharacterBuff (CharacterBuff.BuffType.Hideout, "GUIBuffs_Hideout_title", "GUIBuffs_Hideout_description"));
	}

	/// <summary>
	/// Returns a clone that is subscribed to language changes, or null for a type with no template,
	/// such as NOTHING.
	/// </summary>
	public static CharacterBuff GetBuff (CharacterBuff.BuffType type)
	{
		foreach (CharacterBuff buff in Instance.buffs) {
			if (buff.buffType == type)
				return buff.Clone ();
		}
		return null;
	}

	/// <summary>
	/// Registers every parameter template. ParameterRange entries take title, description and
	/// instruction keys, a category, two status types and a Vector2. ParameterNormal entries take
	/// only title and description keys. Primary ranges use Null as the second status type.
	/// Secondary ranges name a stage 1 status and a stage 2 status.
	/// </summary>
	public void InitParameters ()
	{
		CharacterStatus.Type nullValue = CharacterStatus.Type.Null;

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Health, 
			"GUIParameters_Health_title", 
			"GUIParameters_Health_description", 
			"GUIParameters_Health_instruction", 
			ParameterRange.Category.Primary, 
			CharacterStatus.Type.HealthStage1,
			nullValue,
				new Vector2 (20f, 0f)
			)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Food,
			"GUIParameters_Food_title", 
			"GUIParameters_Food_description", 
			"GUIParameters_Food_instruction", 
			ParameterRange.Category.Primary, 
			CharacterStatus.Type.FoodStage1,
			nullValue,
				new Vector2 (20f, 0f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Morale, 
			"GUIParameters_Morale_title", 
			"GUIParameters_Morale_description", 
			"GUIParameters_Morale_instruction", 
			ParameterRange.Category.Primary, 
			CharacterStatus.Type.MoraleStage1,
			nullValue,
				new Vector2 (20f, 0f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Freshness, 
			"GUIParameters_Freshness_title", 
			"GUIParameters_Freshness_description", 
			"GUIParameters_Freshness_instruction", 
			ParameterRange.Category.Primary, 
			CharacterStatus.Type.FreshnessStage1,
			nullValue,
				new Vector2 (20f, 0f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Warm, 
			"GUIParameters_Warm_title", 
			"GUIParameters_Warm_description", 
			"GUIParameters_Warm_instruction", 
			ParameterRange.Category.Primary, 
			CharacterStatus.Type.WarmStage1,
			nullValue,
				new Vector2 (20f, 0f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Wet, 
			"GUIParameters_Wet_title", 
			"GUIParameters_Wet_description", 
			"GUIParameters_Wet_instruction", 
			ParameterRange.Category.Primary, 
			CharacterStatus.Type.WetStage1,
			nullValue,
				new Vector2 (20f, 0f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Illness, 
			"GUIParameters_Illness_title", 
			"GUIParameters_Illness_description", 
			"GUIParameters_Illness_instruction", 
			ParameterRange.Category.Secondary, 
			CharacterStatus.Type.IllnessStage1,
			CharacterStatus.Type.IllnessStage2,
				new Vector2 (40f, 70f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Toxicity, 
			"GUIParameters_Toxicity_title", 
			"GUIParameters_Toxicity_description", 
			"GUIParameters_Toxicity_instruction", 
			ParameterRange.Category.Secondary,
			CharacterStatus.Type.ToxicityStage1,
			CharacterStatus.Type.ToxicityStage2,
				new Vector2 (40f, 70f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Alcohol, 
			"GUIParameters_Alcohol_title", 
			"GUIParameters_Alcohol_description", 
			"GUIParameters_Alcohol_instruction", 
			ParameterRange.Category.Secondary, 
			CharacterStatus.Type.AlcoholStage1,
			CharacterStatus.Type.AlcoholStage2,
				new Vector2 (40f, 70f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Greatneed, 
			"GUIParameters_Greatneed_title", 
			"GUIParameters_Greatneed_description", 
			"GUIParameters_Greatneed_instruction", 
			ParameterRange.Category.Secondary, 
			CharacterStatus.Type.GreatneedStage1,
			CharacterStatus.Type.GreatneedStage2,
				new Vector2 (40f, 70f)
				)
		);

		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Smell, 
			"GUIParameters_Smell_title", 
			"GUIParameters_Smell_description", 
			"GUIParameters_Smell_instruction", 
			ParameterRange.Category.Secondary, 
			CharacterStatus.Type.SmellStage1,
			CharacterStatus.Type.SmellStage2,
				new Vector2 (40f, 80f)
				)
		);

		// GearSmell is a Primary range with no linked status in either slot.
		parameters.Add (new ParameterRange 
			(BaseParameter.Type.GearSmell, 
			"GUIParameters_GearSmell_title", 
			"GUIParameters_GearSmell_description", 
			"GUIParameters_GearSmell_instruction", 
			ParameterRange.Category.Primary, 
			nullValue,
			nullValue,
				new Vector2 (40f, 80f)
				)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.SmellResistance, 
			"GUIParameters_SmellResistance_title", 
			"GUIParameters_SmellResistance_description"
			)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.WetResistance, 
			"GUIParameters_WetResistance_title", 
			"GUIParameters_WetResistance_description"
			)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.WarmResistance, 
			"GUIParameters_WarmResistance_title", 
			"GUIParameters_WarmResistance_description"
			)
		);


		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.ToxicityResistance, 
			"GUIParameters_ToxicityResistance_title", 
			"GUIParameters_ToxicityResistance_description"
			)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.Immunity, 
			"GUIParameters_Immunity_title", 
			"GUIParameters_Immunity_description"
			)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.Attack, 
			"GUIParameters_Attack_title", 
			"GUIParameters_Attack_description"
			)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.Defense, 
			"GUIParameters_Defense_title", 
			"GUIParameters_Defense_description"
			)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.Charism, 
			"GUIParameters_Charism_title", 
			"GUIParameters_Charism_description"
			)
		);

		parameters.Add (new ParameterNormal 
			(BaseParameter.Type.Capacity, 
			"GUIParameters_Capacity_title", 
			"GUIParameters_Capacity_description"
			)
		);

		// Stamina is added last, as a Primary range with one stage status.
		parameters.Add (new ParameterRange 
			(BaseParameter.Type.Stamina, 
				"GUIParameters_Stamina_title", 
				"GUIParameters_Stamina_description", 
				"GUIParameters_Stamina_instruction", 
				ParameterRange.Category.Primary, 
				CharacterStatus.Type.StaminaStage1,
				nullValue,
				new Vector2 (40f, 80f)
			)
		);
	}

	/// <summary>
	/// Returns a clone of the first parameter of the given type. ParameterNormal's clone also
	/// subscribes to language changes. Returns null when no parameter matches.
	/// </summary>
	public static BaseParameter GetParameter (BaseParameter.Type type)
	{
		foreach (BaseParameter parameter in Instance.parameters) {
			if (parameter.type == type)
				return parameter.Clone ();
		}
		return null;
	}
}
