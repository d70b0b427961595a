/*
 * Keeps a static table of hideout behaviours keyed by id, filled by LoadAfterConfig from
 * configuration value lists, where each entry pairs a category with a parameter type, a buff type
 * and a list of values by rank. Lookups pick a value by counting how often the same id already
 * appears in a hideout's behaviour list, clamped to the last value, so repeating a behaviour steps
 * through its values. GetBehaviourResult adds up the first optimal-count behaviours and each
 * interior's reached stages into boost, regeneration and stash totals. LoadAfterConfig must run
 * before any lookup, because the table is otherwise empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HideoutBehaviour
{
	public enum Category
	{
		Nothing,
		Boost,
		Regenerate,
		Stash,
		Lightenment
	}

	public static Dictionary<uint, HideoutBehaviour> behaviours = new Dictionary<uint, HideoutBehaviour>();

	public uint indexBehaviour;

	public HideoutBehaviour.Category category;

	public BaseParameter.Type parType;

	public CharacterBuff.BuffType buffType;

	public List<float> values;

	public HideoutBehaviour(uint _indexBehaviour, HideoutBehaviour.Category _cat, BaseParameter.Type _parType, CharacterBuff.BuffType _buffType, List<float> _values)
	{
		this.indexBehaviour = _indexBehaviour;
		this.parType = _parType;
		this.category = _cat;
		this.values = _values;
		this.buffType = _buffType;
	}

	/// <summary>
	/// Replaces the whole table, so calling it again reloads the values from the current
	/// configuration instead of failing on duplicate keys.
	/// </summary>
	public static void LoadAfterConfig()
	{
		behaviours = new Dictionary<uint, HideoutBehaviour>();
		behaviours.Add(1u, new HideoutBehaviour(1u, HideoutBehaviour.Category.Regenerate, BaseParameter.Type.Health, CharacterBuff.BuffType.Healing, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(1u)));
		behaviours.Add(2u, new HideoutBehaviour(2u, HideoutBehaviour.Category.Regenerate, BaseParameter.Type.Illness, CharacterBuff.BuffType.Cure, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(2u)));
		behaviours.Add(3u, new HideoutBehaviour(3u, HideoutBehaviour.Category.Regenerate, BaseParameter.Type.Morale, CharacterBuff.BuffType.Faith, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(3u)));
		behaviours.Add(4u, new HideoutBehaviour(4u, HideoutBehaviour.Category.Boost, BaseParameter.Type.WarmResistance, CharacterBuff.BuffType.NOTHING, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(4u)));
		behaviours.Add(5u, new HideoutBehaviour(5u, HideoutBehaviour.Category.Boost, BaseParameter.Type.WetResistance, CharacterBuff.BuffType.NOTHING, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(5u)));
		behaviours.Add(6u, new HideoutBehaviour(6u, HideoutBehaviour.Category.Boost, BaseParameter.Type.ToxicityResistance, CharacterBuff.BuffType.NOTHING, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(6u)));
		behaviours.Add(7u, new HideoutBehaviour(7u, HideoutBehaviour.Category.Boost, BaseParameter.Type.Immunity, CharacterBuff.BuffType.NOTHING, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(7u)));
		behaviours.Add(8u, new HideoutBehaviour(8u, HideoutBehaviour.Category.Stash, BaseParameter.Type.Alcohol, CharacterBuff.BuffType.NOTHING, GameConfiguration.goldenConfig.hideoutBehaviour.GetHideoutBehaviourValues(8u)));
	}

	/// <summary>
	/// Integer division in both steps: with maxLoadout 100 and maxCountBehaviour 4 each slot costs
	/// 100 / 5 = 20, so an actualLoadout of 45 gives 2. If maxLoadout is below maxCountBehaviour +
	/// 1, the inner quotient is 0 and the division throws.
	/// </summary>
	public static int ActualizeOptimalBehaviorCount(Hideout hideout)
	{
		return hideout.actualLoadout / (GameConfiguration.goldenConfig.hideout.maxLoadout / (GameConfiguration.goldenConfig.hideout.maxCountBehaviour + 1));
	}

	/// <summary>
	/// The order argument is clamped into the value list's range, so a behaviour with three values
	/// asked for order 5 returns values[2]. An unknown id gives null and a value of 0.
	/// </summary>
	public static HideoutBehaviour Get(uint id, int order, out float value)
	{
		if (behaviours.ContainsKey(id))
		{
			HideoutBehaviour hideoutBehaviour = behaviours[id];
			order = Mathf.Clamp(order, 0, hideoutBehaviour.values.Count - 1);
			value = hideoutBehaviour.values[order];
			return hideoutBehaviour;
		}
		value = 0f;
		return null;
	}

	/// <summary>
	/// The rank comes from how many entries up to and including index carry the same id. For
	/// example, with myBehav [1, 4, 1] and index 2, id 1 occurs twice, so rank 1 picks values[1].
	/// </summary>
	public static HideoutBehaviour GetValueAt(List<uint> myBehav, int index, out float value)
	{
		uint num = myBehav[index];
		if (behaviours.ContainsKey(num))
		{
			HideoutBehaviour hideoutBehaviour = behaviours[num];
			int num2 = -1;
			for (int i = 0; i <= index; i++)
			{
				if (myBehav[i] == num)
				{
					num2++;
				}
			}
			num2 = Mathf.Clamp(num2, 0, hideoutBehaviour.values.Count - 1);
			value = hideoutBehaviour.values[num2];
			return hideoutBehaviour;
		}
		value = 0f;
		return null;
	}

	/// <summary>
	/// Counts every copy of id already in the list and adds one, which gives the value a further
	/// copy would receive. With two copies of id 4 present, num ends at 1, and 1 + 1 = 2 selects
	/// values[2], clamped to the last value.
	/// </summary>
	public static HideoutBehaviour GetNextAvailable(List<uint> myBehav, uint id, out float value)
	{
		if (behaviours.ContainsKey(id))
		{
			HideoutBehaviour hideoutBehaviour = behaviours[id];
			int num = -1;
			for (int i = 0; i < myBehav.Count; i++)
			{
				if (myBehav[i] == id)
				{
					num++;
				}
			}
			num = Mathf.Clamp(num + 1, 0, hideoutBehaviour.values.Count - 1);
			value = hideoutBehaviour.values[num];
			return hideoutBehaviour;
		}
		value = 0f;
		return null;
	}

	/// <summary>
	/// No effect is produced when the hideout allows no behaviours or none are given.
	/// </summary>
	public static CharacterBuffEffect GetBuffEffectFromIDs(Hideout hide, List<uint> ids)
	{
		if (hide.optimalBehaviourCount == 0 || ids.Count == 0)
		{
			return null;
		}
		CharacterBuff.BuffType buffType = CharacterBuff.BuffType.Hideout;
		CharacterBuffEffect.SourceType srcType = CharacterBuffEffect.SourceType.Hideout;
		string data = "1_";
		data = data + hide.boolKnownKey + ";";
		// The position limit is checked against i, so an unknown id still takes up one of the
		// optimal slots. For example, ids [3, 99, 1] with an optimal count of 2, where 99 is
		// unknown, append only "3;".
		for (int i = 0; i < ids.Count; i++)
		{
			if (i < hide.optimalBehaviourCount && behaviours.ContainsKey(ids[i]))
			{
				data = data + ids[i] + ";";
			}
		}
		return new CharacterBuffEffect(buffType, srcType, CharacterBuff.Level.lvl1, CharacterBuff.Level.lvl0, data, false);
	}

	/// <summary>
	/// The three outputs are reset first, so the caller's dictionaries must be non-null and any
	/// earlier totals are discarded. Categories Nothing and Lightenment add nothing in either loop.
	/// </summary>
	public static void GetBehaviourResult(int optimalBehavCount, List<uint> hideoutBehaviours, List<HideoutInterior> interiors, ref Dictionary<BaseParameter.Type, float> behaviour_Boost, ref Dictionary<BaseParameter.Type, float> behaviour_Regeneration, ref float behaviour_Stash)
	{
		behaviour_Boost.Clear();
		behaviour_Regeneration.Clear();
		behaviour_Stash = 0f;
		for (int i = 0; i < hideoutBehaviours.Count; i++)
		{
			if (i >= optimalBehavCount)
			{
				break;
			}
			float num;
			// GetValueAt ranks repeats, so a second copy of the same behaviour adds its second
			// value and not the first one again.
			HideoutBehaviour valueAt = HideoutBehaviour.GetValueAt(hideoutBehaviours, i, out num);
			if (valueAt != null)
			{
				switch (valueAt.category)
				{
				case HideoutBehaviour.Category.Boost:
					if (behaviour_Boost.ContainsKey(valueAt.parType))
					{
						behaviour_Boost[valueAt.parType] += num;
					}
					else
					{
						behaviour_Boost.Add(valueAt.parType, num);
					}
					break;
				case HideoutBehaviour.Category.Regenerate:
					if (behaviour_Regeneration.ContainsKey(valueAt.parType))
					{
						behaviour_Regeneration[valueAt.parType] += num;
					}
					else
					{
						behaviour_Regeneration.Add(valueAt.parType, num);
					}
					break;
				case HideoutBehaviour.Category.Stash:
					behaviour_Stash += num;
					break;
				}
			}
		}
		for (int j = 0; j < interiors.Count; j++)
		{
			HideoutInterior hideoutInterior = interiors[j];
			// Stages are cumulative: every change from stage 0 through actualStage is applied, so
			// behaviourChanges needs at least actualStage + 1 entries.
			for (int k = 0; k < hideoutInterior.actualStage + 1; k++)
			{
				HideoutInterior.HideoutBehaviourChange hideoutBehaviourChange = hideoutInterior.behaviourChanges[k];
				switch (hideoutBehaviourChange.category)
				{
				case HideoutBehaviour.Category.Boost:
					if (behaviour_Boost.ContainsKey(hideoutBehaviourChange.parameterType))
					{
						behaviour_Boost[hideoutBehaviourChange.parameterType] += hideoutBehaviourChange.value;
					}
					else
					{
						behaviour_Boost.Add(hideoutBehaviourChange.parameterType, hideoutBehaviourChange.value);
					}
					break;
				case HideoutBehaviour.Category.Regenerate:
					if (behaviour_Regeneration.ContainsKey(hideoutBehaviourChange.parameterType))
					{
						behaviour_Regeneration[hideoutBehaviourChange.parameterType] += hideoutBehaviourChange.value;
					}
					else
					{
						behaviour_Regeneration.Add(hideoutBehaviourChange.parameterType, hideoutBehaviourChange.value);
					}
					break;
				case HideoutBehaviour.Category.Stash:
					behaviour_Stash += hideoutBehaviourChange.value;
					break;
				}
			}
		}
	}
}
