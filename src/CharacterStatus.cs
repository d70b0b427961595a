/*
 * Describes a character status and the effects it applies to parameters. Localization keys are
 * serialized, and StringsManager_LanguageChanged fills the display strings from them. Each nested
 * Effect resolves its parameter lazily through Character.GetParameter. Apply changes a range
 * parameter's base value for Repeatable effects, or a normal parameter's boost for Infinite
 * effects. Unapply reverses only the Infinite boost. Clone is memberwise and, unlike the buff and
 * parameter clones, adds no language subscription.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class CharacterStatus : ICloneable
{
	public enum Type
	{
		Null,
		HealthStage1,
		FoodStage1,
		MoraleStage1,
		FreshnessStage1,
		WarmStage1,
		WetStage1,
		IllnessStage1,
		IllnessStage2,
		ToxicityStage1,
		ToxicityStage2,
		AlcoholStage1,
		AlcoholStage2,
		GreatneedStage1,
		GreatneedStage2,
		SmellStage1,
		SmellStage2,
		Entusiasm,
		Endurance,
		Heatedup,
		Fit,
		NOTHING,
		StaminaStage1

	}

	public BaseParameter.Type parameterType;
	public Type type;

	[SerializeField]
	string titleKey;
	[SerializeField]
	string descriptionKey;
	[SerializeField]
	string effectsDescriptionKey;
	[SerializeField]
	string instructionKey;
	public Sprite icon;

	/// <summary>
	/// Per-status parameter effects, each pairing a target parameter with a configured value kind.
	/// </summary>
	public List<Effect> effects;

	[HideInInspector]
	public string title;
	[HideInInspector]
	public string description;
	[HideInInspector]
	public string effectsDescription;
	[HideInInspector]
	public string instruction;

	[Serializable]
	public class Effect
	{
		public  enum ValueType
		{
			foodStage1_healthRepeatable,
			moraleStage1_healthRepeatable,
			freshnesStage1_healthRepeatable,
			warmStage1_healthRepeatable,
			wetStage1_healthRepeatableNOTUSED,
			illnessStage1_healthRepeatable,
			illnessStage2_healthRepeatable,
			toxicityStage1_healthRepeatable,
			toxicityStage2_healthRepeatable,

			greatNeedStage1_moraleRepeatable,
			greatNeedStage2_moraleRepeatable,

			addictionAlcohol_moraleRepeatable,
			addictionDrugs_moraleRepeatable,
			addictionCroissant_moraleRepeatable,
			addictionCigarettes_moraleRepeatable,
			addictionTroll_moraleRepeatable,
			wetStage1_warmRepeatable,
			warmStage1_illnessRepeatable
		}

		public enum ReapeatTime
		{
			Repeatable,
			Infinite
		}

		public bool isInit = false;

		public BaseParameter.Type influancedParameterType;
		public ReapeatTime repeatTime;
		public ValueType valueType;

		[HideInInspector]
		public BaseParameter influancedParameter;

		public Effect (BaseParameter.Type _influencedParameterType, ReapeatTime _repeatTime, ValueType _valueType)
		{
			isInit = false;
			influancedParameterType = _influencedParameterType;
			repeatTime = _repeatTime;
			valueType = _valueType;
			Init ();
		}

		/// <summary>
		/// The type checks compare exact types, so a Repeatable effect changes only a
		/// ParameterRange and an Infinite effect changes only a parameter that is not a
		/// ParameterRange. Repeatable effects on other parameters do nothing. Infinite effects on a
		/// range only log an error.
		/// </summary>
		public void Apply ()
		{
			if (!isInit)
				Init ();

			switch (repeatTime) {
			case ReapeatTime.Repeatable:
				if (influancedParameter.GetType () == typeof(ParameterRange)) {

					// For the two warm value types, the amount is doubled when warm is at stage 1
					// and the temperature is at or below 0 °C. For example, 5 becomes 10.
					float tmpWarmStageEfect = 1.0f;
					if (valueType == ValueType.warmStage1_healthRepeatable || valueType == ValueType.warmStage1_illnessRepeatable) {
						if (Character.Instance.warm.actualStage == 1 && Character.Instance.temperatureInCelsius <=0) {
							tmpWarmStageEfect = 2f;
						}
					}


					((ParameterRange)influancedParameter).ChangeBaseValue (GameConfiguration.config.statusRepeatingEffects.GetStatusRepeatingEffectValue (valueType) * tmpWarmStageEfect, false);
				} else {
					// pozor nelze pouzit na normalni parametry
				}
				break;
			case ReapeatTime.Infinite:
				if (influancedParameter.GetType () == typeof(ParameterRange)) {
					Debug.LogError ("pozor nelze pouzit Infinite Effect na parameterRange: " + influancedParameter.title);
				} else {
					influancedParameter.ChangeBoostValue (GameConfiguration.config.statusRepeatingEffects.GetStatusRepeatingEffectValue (valueType), false);
				}
				break;
			}
		}

		/// <summary>
		/// Reverses Apply only for Infinite effects by subtracting the same configured value from
		/// the boost. For example, Apply adds +5 and Unapply adds -5. Repeatable base changes are
		/// left in place.
		/// </summary>
		public void Unapply ()
		{
			if (!isInit)
				Init ();

			if (repeatTime == ReapeatTime.Repeatable)
				return;
			if (influancedParameter.GetType () == typeof(ParameterRange)) {
				Debug.LogError ("pozor nelze pouzit Infinite Effect na parameterRange: " + influancedParameter.title);
			} else {
				influancedParameter.ChangeBoostValue (-GameConfiguration.config.statusRepeatingEffects.GetStatusRepeatingEffectValue (valueType), false);
			}
		}

		/// <summary>
		/// Resolves the parameter once and sets isInit, so the constructor, Apply and Unapply can
		/// all call it without repeating the lookup.
		/// </summary>
		public void Init ()
		{
			if (!isInit) {
				influancedParameter = Character.GetParameter (influancedParameterType);
				isInit = true;
			}
		}
	}

	/// <summary>
	/// Fills the four display strings from their keys. Until this runs, they keep whatever was
	/// serialized.
	/// </summary>
	protected void LoadStrings ()
	{
		title = StringsManager.Get (titleKey);
		description = StringsManager.Get (descriptionKey);
		effectsDescription = StringsManager.Get (effectsDescriptionKey);
		instruction = StringsManager.Get (instructionKey);
	}

	public void StringsManager_LanguageChanged ()
	{
		LoadStrings ();
	}

	public CharacterStatus ()
	{
	}

	/// <summary>
	/// Memberwise copy. The copy is not subscribed to language changes, so it keeps the strings it
	/// had when cloned.
	/// </summary>
	public CharacterStatus Clone ()
	{
		CharacterStatus tmp = (CharacterStatus)base.MemberwiseClone ();
		return tmp;
	}

	object ICloneable.Clone ()
	{
		return Clone ();
	}
}
