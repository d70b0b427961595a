/*
 * Usable item whose effects come from a list of Change records. Load turns those records into buff
 * changes and parameter changes by mapping ParameterType names onto CharacterBuff.BuffType and
 * BaseParameter.Type names, so those enums must keep matching names. Load must run before Use. Use
 * applies every buff, then every parameter change, then records one use on the item's addiction.
 * Each value is picked by whether the character is addicted to the item's addiction type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Consumable : BaseItem
{
	public enum ParameterType
	{
		NOTHING,
		HealingBuff,
		FaithBuff,
		ConfidenceBuff,
		CureBuff,
		DeodorBuff,
		WarmingBuff,
		RagingBuff,
		Health,
		Food,
		Morale,
		Freshness,
		Warm,
		Wet,
		Illness,
		Toxicity,
		Inebriety,
		Greatneed,
		Smell,
		Stamina,
		SmellResistance,
		WetResistance,
		WarmResistance,
		ToxicityResistance,
		Immunity,
		Attack,
		Defense,
		Charism,
		Capacity
	}
	
	public enum TypeChanges
	{
		NOTHING,
		Buff,
		Primary,
		Secondary,
		Normal
	}

	public const uint SAZKARENTIER_ID = 300;

	public CharacterAddiction.TypeAddiction typeAddiction { get; set; }

	public List<Change> changes{ get; set; }

	public List<BuffChange> buffChanges;
	public List<ParameterChange> parameterChanges;

	public class Change
	{
		public ParameterType influence{ get; set; }
		public TypeChanges typeChange{ get; set; }
		public List<int> normalValues{ get; set; }
		public List<int> isAddictedValues{ get; set; }
	}
	
	public class BuffChange : IBuffEffectSource
	{


		public CharacterBuff.BuffType influencedBuffType;
		
		public int timeGM; 
		public int percent;
		public int percentAddicted;

		public uint itemID;
		public CharacterAddiction.TypeAddiction typeAddiction;

		public BuffChange(CharacterBuff.BuffType _buffType, int _percent, int _percentAddicted)
		{
            // Levels are clamped to 0..3 before being cast to CharacterBuff.Level, so 5 becomes 3
            // and -1 becomes 0; a normal level of 0 means no effect at all.
            percent = Mathf.Clamp(_percent, 0, 3);
            influencedBuffType = _buffType;
            percentAddicted = Mathf.Clamp(_percentAddicted, 0, 3);
		}

		/// <summary>
		/// Stores the source item and addiction for the effect, then adds it. Nothing is added when
		/// GetBuffEffect returns null.
		/// </summary>
		public void Apply(uint id, CharacterAddiction.TypeAddiction _typeAdiction)
		{
			itemID = id;
			typeAddiction = _typeAdiction;

			CharacterBuffEffect buffEffect = GetBuffEffect();

			if(buffEffect != null)
			{
				CharacterBuff.AddEffect(buffEffect, true, true, null);
			}
		}

        public CharacterBuffEffect GetBuffEffect()
        {
            if (percent == 0)
            {
				return null;
            }

            // Both levels are passed, and the addiction flag is evaluated now, at the moment of
            // use.
            CharacterBuffEffect cbe = new CharacterBuffEffect(this.influencedBuffType, CharacterBuffEffect.SourceType.Consumable, (CharacterBuff.Level)percent, (CharacterBuff.Level)percentAddicted,string.Empty, Character.IsAddictOnItem(typeAddiction));
			return cbe;
        }

	}

	public class ParameterChange
	{
		public BaseParameter.Type influencedParameterType;
		public List<int> normalValues;
		public List<int> isAddictedValues;

		public ParameterChange(BaseParameter.Type _influence, List<int> _isAddictVals, List<int> _normalVals)
		{
			influencedParameterType = _influence; 
			isAddictedValues = _isAddictVals;
			normalValues = _normalVals;
		}

		/// <summary>
		/// A ParameterRange picks its value by the parameter's actual stage, so both lists need an
		/// entry for every stage. A ParameterNormal uses index 0, routed through
		/// Character.ChangePermanentParameter. The GetType checks are exact, so subclasses and
		/// other parameter types change nothing.
		/// </summary>
		public void Apply(uint id, CharacterAddiction.TypeAddiction _typeAddiction)
		{		
			BaseParameter parameter = Character.GetParameter (influencedParameterType);
			
			if (parameter.GetType() == typeof(ParameterRange))
			{
				ParameterRange prParameter = (ParameterRange)parameter;
				
				float valueForChange = Character.IsAddictOnItem(_typeAddiction) == true ? isAddictedValues[prParameter.actualStage] : normalValues[prParameter.actualStage]; 

				// Greatneed, Alcohol and Toxicity are changed with isBase false; every other range
				// parameter uses true.
				bool isBase = influencedParameterType != BaseParameter.Type.Greatneed
					&& influencedParameterType != BaseParameter.Type.Alcohol
					&& influencedParameterType != BaseParameter.Type.Toxicity;
				prParameter.ChangeBaseValue (valueForChange, isBase);
			}
			else if (parameter.GetType() == typeof(ParameterNormal))
			{
				float valueForChange = Character.ChangePermanentParameter(parameter.type, Character.IsAddictOnItem(_typeAddiction) == true ? isAddictedValues[0] : normalValues[0]);
				parameter.ChangeBaseValue (valueForChange, true);
			}
		}
		
	}

	public override BaseItem Clone(bool wantSame)
	{
		return this.Clone();
	}

	/// <summary>
	/// buffChanges and parameterChanges are null until Load runs, so calling Use first throws.
	/// </summary>
	public void Use()
	{
		//buffs
		for(int i = 0; i < buffChanges.Count; i++)
		{
			buffChanges[i].Apply(this.id, this.typeAddiction);
		}
		
		for(int i = 0; i < parameterChanges.Count; i++)
		{
			parameterChanges[i].Apply(this.id, this.typeAddiction);
		}


		// The addiction use is recorded only after all effects, so the effects above see the
		// addiction state from before this use.
		if(typeAddiction != CharacterAddiction.TypeAddiction.NOTHING)
		{
			Character.Instance.GetAddiciton(typeAddiction).UseItem();
		}
	}

	public override void Load()
	{
		// The lists are rebuilt on each call, so loading twice does not duplicate effects.
		buffChanges = new List<BuffChange>();
		parameterChanges = new List<ParameterChange>();

		for(int i = 0; i < changes.Count; i++)
		{
			if(changes[i].influence == ParameterType.NOTHING)
			{
				continue;
			}

			Change pc = changes[i];

			if(pc.typeChange == TypeChanges.Buff)
			{
				// The buff type comes from the influence name with "Buff" removed and parsed
				// case-insensitively; HealingBuff becomes "Healing". Only the first normal value
				// and the first addicted value are used. Enum.Parse throws when no name matches.
				buffChanges.Add(new BuffChange((CharacterBuff.BuffType)Enum.Parse(typeof(CharacterBuff.BuffType), pc.influence.ToString().Replace("Buff", string.Empty),true), pc.normalValues[0], pc.isAddictedValues[0]));
			}
			else
			{
				string stType;
				// Inebriety maps to the Alcohol parameter; every other name is used as is, so
				// Health parses as Health.
				if(pc.influence.ToString() == "Inebriety")
				{
					stType = "Alcohol";	
				}
				else
				{
					stType = pc.influence.ToString();
				}
				// The addicted list comes before the normal list, in the constructor's parameter
				// order.
				parameterChanges.Add(new ParameterChange((BaseParameter.Type)Enum.Parse(typeof(BaseParameter.Type), stType,true), pc.isAddictedValues, pc.normalValues));
			}	
		}
	}
}
