/*
 * Wearable item with durability, odor and three bonus parameter changes that unlock as durability
 * rises. A fresh copy rolls a config order (0 to 4) and a bonus seed (0 to 126). The seed always
 * replays the same random sequence for the three bonuses, so a gear can be rebuilt from its id,
 * durability, odor, config order and seed alone; WriteToBits and ReadFromBits pack exactly those
 * into 32 bits. OnChangeDurability turns the durability percent into actualRare, the number of
 * bonuses active in rareOrder order. While the gear is equipped, Equipe, Unequipe and
 * ActualizeParameterChanges push those values into Character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class Gear : BaseItem {

	/// <summary>
	/// Upper bound for actualOdor in ChangeSmell, shared by all gear.
	/// </summary>
	public static float SMELL_POTENTIAL;

    public enum Category
    {
        Hat,
        Jacket,
        Trousers,
        Shoes
    }

    [Serializable]
    public class ParameterChange : System.ICloneable
    {
        public BaseParameter.Type influencedParameterType { get; set; }
        public int value{ get; set; }

        public int finalValue;
        public bool isApply;

        public ParameterChange()
        {

        }
           
        /// <summary>
        /// The bonus range is 1 for values up to 5 and 2 otherwise. A bonus from 0 to that range
        /// gets a random sign, then the result is clamped to 1..value+range. For value 4 with a
        /// roll of 1 and a minus sign, the result is 3; value 1 with -1 clamps to 1. Each call
        /// consumes rnd, so the call order decides the results.
        /// </summary>
        public void Init(ref System.Random rnd)
        {
            int range = 0;
            if(value <= 5)
            {
                range = 1;
            }
            else if (value <= 10)
            {
                range = 2;
            }
            else
            {
                range = 2;
            }

            int bon = rnd.Next(0, range+1);
            
            bon = rnd.Next(0,2) == 0? -bon : bon;
            
            finalValue = UnityEngine.Mathf.Clamp(value + bon, 1, value + range);
            isApply = false;
        }

        /// <summary>
        /// The isApply guard stops a bonus from being added twice. It is set even when the
        /// parameter is not a ParameterNormal, and then nothing was added.
        /// </summary>
        public void Apply()
        {
            if (isApply == false)
            {
                BaseParameter parameter = Character.GetParameter(influencedParameterType);

                if (parameter.GetType() == typeof(ParameterNormal))
                {
                    parameter.ChangeBaseValue(finalValue, false);
                }

                isApply = true;
            }
        }

        /// <summary>
        /// Subtracts exactly the finalValue that Apply added, and only when it was applied.
        /// </summary>
        public void Unapply()
        {
            if (isApply == true)
            {
                BaseParameter parameter = Character.GetParameter(influencedParameterType);

                if (parameter.GetType() == typeof(ParameterNormal))
                {
                    parameter.ChangeBaseValue(-finalValue, false);
                }

                isApply = false;
            }
        }

        /// <summary>
        /// A shallow copy is enough here because every member is a value.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }

    public Category category { get; set; }

	public int durabilityResistance{ get; set; }
	public int warmResistance{ get; set; }
	public int wetResistance{ get; set; }

	public List<ParameterChange> parameterChanges { get; set; }
    

	/// <summary>
	/// The index points into parameterChanges; callers pass entries of rareOrder.
	/// </summary>
	public ParameterChange GetParameterChange(int index)
	{
		return this.parameterChanges[index];
	}

	/// <summary>
	/// -1 means no level has been computed yet, so the next OnChangeDurability always sees a change
	/// and rebuilds.
	/// </summary>
	public int actualRare;
	/// <summary>
	/// A permutation of 0..2 that decides which bonus unlocks first, second and third.
	/// </summary>
	public int[] rareOrder;
	public float actualOdor;
	public float actualDurability;

	public bool isEquiped;

	private uint configOrder;
	/// <summary>
	/// Seed for the bonus rolls, kept within 0..126 so it fits the 7-bit field.
	/// </summary>
	private int bonusSeed;

    /// <summary>
    /// Summary of the resistances plus the active bonuses, rebuilt only when actualRare changes.
    /// </summary>
    public Dictionary<BaseParameter.Type, int> parametersDictionary = new Dictionary<BaseParameter.Type, int>();

	/// <summary>
	/// Resets the given gear in place to full durability and zero odor, recomputes its level and
	/// returns the same instance.
	/// </summary>
	public static Gear GetDefaultItem(Gear g)
	{
		g.actualDurability = g.durabilityResistance;
		g.actualOdor = 0;
		g.actualRare = -1;

        g.OnChangeDurability();
		
		return g;
	}
	
    //hotovy item ke gacha z databaze
    public BaseItem Clone()
    {
		// base.Clone shares the template's parameter list and dictionary, so both are replaced
		// below and the template is left unchanged.
		Gear newCp = (Gear)base.Clone ();
		newCp.actualStockCount = 1;
		newCp.parametersDictionary = new Dictionary<BaseParameter.Type, int>();

		System.Random rnd = new System.Random();
		
		newCp.actualDurability = newCp.durabilityResistance;
		newCp.actualOdor = 0;
		
		// NextDouble is below 1, so the truncated product is 0 to 4; the default permutation in
		// GetOrderFromConfig is reached only from decoded values 5 to 7.
		newCp.configOrder = (uint)((float)rnd.NextDouble() * 5f);
		newCp.rareOrder = this.GetOrderFromConfig(newCp.configOrder);
		newCp.bonusSeed = rnd.Next(0,127);
		
		// The three Init calls consume this seeded sequence in the order 0, 1, 2, which is the
		// order ReadFromBits repeats to get the same final values.
		System.Random bonRnd = new System.Random (newCp.bonusSeed);
		
		newCp.parameterChanges = new List<ParameterChange>();
		// The template must hold at least three parameter changes.
		newCp.parameterChanges.Add((ParameterChange)(this.parameterChanges[0]).Clone());
		newCp.parameterChanges[0].Init(ref bonRnd);
		newCp.parameterChanges.Add((ParameterChange)(this.parameterChanges[1]).Clone());
		newCp.parameterChanges[1].Init(ref bonRnd);
		newCp.parameterChanges.Add((ParameterChange)(this.parameterChanges[2]).Clone());
		newCp.parameterChanges[2].Init(ref bonRnd);
		
		newCp.isEquiped = false;
        
		newCp.actualRare = -1;
        newCp.OnChangeDurability();
        
		return newCp;
	}

	/// <summary>
	/// Config values 0 to 4 select five permutations, and any other value gives 2, 1, 0. For
	/// example, config 3 gives [1, 2, 0], so bonus 1 unlocks first.
	/// </summary>
	public int[] GetOrderFromConfig (uint _configOrder)
	{
		int[] order = new int[3];
		
		switch(_configOrder)
		{
			case 0:
			{
				order[0] = 0;
				order[1] = 1;
				order[2] = 2;
			};break;
			case 1:
			{
				order[0] = 0;
				order[1] = 2;
				order[2] = 1;
			};break;
			case 2:
			{
				order[0] = 1;
				order[1] = 0;
				order[2] = 2;
			}break;
			case 3:
			{
				order[0] = 1;
				order[1] = 2;
				order[2] = 0;
			}break;
			case 4:
			{
				order[0] = 2;
				order[1] = 0;
				order[2] = 1;
			}break;
			default:
			{
                order[0] = 2;
				order[1] = 1;
				order[2] = 0;
			}break;
		}
		
		return order;
	}

	/// <summary>
	/// Adds the resistances and current odor to the character, then applies the bonuses for the
	/// current level. The isEquiped guard keeps these additions from being made twice.
	/// </summary>
	public void Equipe()
	{
		if(this.isEquiped == false)
		{
			this.isEquiped = true;
			Character.Instance.warmResistance.ChangeBaseValue(warmResistance,false);
			Character.Instance.wetResistance.ChangeBaseValue(wetResistance,false);
			Character.Instance.gearSmell.ChangeBaseValue(this.actualOdor, false);

            ActualizeParameterChanges();
		}
    }

	/// <summary>
	/// The first actualRare entries of rareOrder are applied and the rest are removed. For example,
	/// actualRare 2 with order [1, 2, 0] applies bonuses 1 and 2 and removes bonus 0.
	/// </summary>
	public void ActualizeParameterChanges()
    {
        for (int i = 0; i < 3; i++)
        {
            if (i < actualRare)
            {
                GetParameterChange(rareOrder[i]).Apply();
            }
            else
            {
                GetParameterChange(rareOrder[i]).Unapply();
            }
        }
    }

	/// <summary>
	/// Sums the Capacity bonuses that are unlocked at the current level, whether or not the gear is
	/// equipped.
	/// </summary>
	public float GetExtraCapacity()
	{
		float capa =0f;
		
		for (int i = 0; i < this.actualRare; i++)
		{
			Gear.ParameterChange pc = this.GetParameterChange(rareOrder[i]);
			
			if(pc.influencedParameterType == BaseParameter.Type.Capacity)
			{
				capa+=pc.finalValue;
			}
		}
		
		return capa;
	}

	/// <summary>
	/// Removes the same amounts Equipe added and unapplies all three bonuses, whatever the level.
	/// </summary>
	public void Unequipe()
	{
		if(isEquiped == true)
		{
			this.isEquiped = false;
			Character.Instance.warmResistance.ChangeBaseValue(-warmResistance,false);
			Character.Instance.wetResistance.ChangeBaseValue(-wetResistance,false);
			Character.Instance.gearSmell.ChangeBaseValue(-this.actualOdor, false);

            for(int i = 0; i < 3; i++)
            {
                GetParameterChange(rareOrder[i]).Unapply();
            }
		}
	}

	/// <summary>
	/// 0% gives level 0, up to 33% gives 1, up to 66% gives 2, and above that gives 3. For example,
	/// 30 of 60 durability is 50%, which gives level 2.
	/// </summary>
	public void OnChangeDurability()
	{
        int lastRare = actualRare;

        float durabilityPercent = GetDurabilityPercent();
		if(durabilityPercent == 0)
		{
			this.actualRare = 0;
		}
		else if(durabilityPercent <= 33)
		{
			this.actualRare = 1;
		}
		else if(durabilityPercent <= 66)
		{
			this.actualRare = 2;
		}
		else
		{
			this.actualRare = 3;
		}

        // The dictionary and the character are touched only when the level actually changes.
        if(lastRare != actualRare)
        {
            parametersDictionary.Clear();

            parametersDictionary.Add(BaseParameter.Type.WetResistance, wetResistance);
            parametersDictionary.Add(BaseParameter.Type.WarmResistance, warmResistance);

            for (int i = 0; i < actualRare; i++)
            {
                ParameterChange pC = GetParameterChange(rareOrder[i]);

                // Bonuses of the same type, or of a type matching a resistance, are summed into
                // one entry.
                if (parametersDictionary.ContainsKey(pC.influencedParameterType))
                {
                    parametersDictionary[pC.influencedParameterType] += pC.finalValue;
                }
                else
                {
                    parametersDictionary.Add(pC.influencedParameterType, pC.finalValue);
                }
            }

            if(isEquiped == true)
            {
                ActualizeParameterChanges();
            }
        }
	}
	
	public void ChangeSmell(float _value)
	{
		float lastOdor = this.actualOdor;
		// Only the change that survives the clamp is sent to the character. With odor 8, a maximum
		// of 10 and +5, odor becomes 10 and the character gets +2.
		this.actualOdor = UnityEngine.Mathf.Clamp(this.actualOdor+_value, 0f, SMELL_POTENTIAL);

		if (this.isEquiped == true)
		{
			Character.Instance.gearSmell.ChangeBaseValue(this.actualOdor - lastOdor,false);
		}
	}

	public void ChangeDurability(float _value)
	{
		// Clamped to 0..durabilityResistance; the level is then recomputed, which may unlock or
		// drop bonuses.
		this.actualDurability = UnityEngine.Mathf.Clamp (this.actualDurability + _value, 0f, this.durabilityResistance);

        OnChangeDurability();
	}

	public float GetDurabilityPercent()
	{
		return 100f * this.actualDurability / this.durabilityResistance;
	}

	/// <summary>
	/// Layout: 10-bit id, 6-bit durability/2, 6-bit odor/2, 3-bit config and 7-bit seed, 32 bits in
	/// all. Gear ids must therefore be below 1024, and durability and odor come back as even
	/// values. The stored bonus values are rebuilt by replaying the seed.
	/// </summary>
	public static Gear ReadFromBits (uint rawData)
	{
		BitReader br = new BitReader (rawData);
		
		uint iD = br.ReadBits(10);
		BaseItem item = ItemDatabase.GetItem(iD);

		if(item.type != BaseItem.Type.Gear)
		{
			Debug.LogError("nedostal jsem ve zprave gear dostal jsem: " + item.title + " s id:" + item.id);
			return null;
		}
		
		Gear gear = (Gear)item;
		
		gear.actualDurability = (int)(br.ReadBits (6) * 2);
		gear.actualOdor = (int)(br.ReadBits (6) * 2);
		
		gear.configOrder = br.ReadBits(3);
		gear.rareOrder = gear.GetOrderFromConfig(gear.configOrder);
		gear.bonusSeed = (int)br.ReadBits(7);
		
		System.Random bonRnd = new System.Random (gear.bonusSeed);
		
		gear.parameterChanges[0].Init(ref bonRnd);
		gear.parameterChanges[1].Init(ref bonRnd);
		gear.parameterChanges[2].Init(ref bonRnd);

        // -1 forces OnChangeDurability to rebuild the level and the dictionary.
        gear.actualRare = -1;

        gear.OnChangeDurability();

        // Sets the title and description for the current language from their keys.
        gear.StringsManager_LanguageChanged();
        
		return gear;
	}
	
	/// <summary>
	/// Durability and odor are rounded down to even numbers on this item itself, so it matches what
	/// a reader rebuilds. For example, 37.6 becomes 36 and is written as 18. Only values up to 126
	/// fit the 6-bit fields.
	/// </summary>
	public uint WriteToBits (BitWriter bw)
	{
		actualDurability =(int)(actualDurability/2)*2;
		actualOdor = (int)(actualOdor/ 2)*2;
		
		bw.WriteBits(10, this.id);
		
		bw.WriteBits (6, (uint)(actualDurability/2));
		bw.WriteBits (6, (uint)(actualOdor/2));
		
		bw.WriteBits (3, this.configOrder);
		bw.WriteBits (7, (uint)this.bonusSeed);
		
		return bw.WriteToUInt32 ();
	}


	public override void Load ()
	{
		
	}


	/// <summary>
	/// Two nulls are equal. Otherwise the items are equal exactly when the fields that make up the
	/// bit record match.
	/// </summary>
	public static bool Equals(Gear x, Gear y)
	{
		if(x == null && y == null)
		{
			return true;
		}
		
		if(x == null || y == null)
		{
			return false;
		}
		
		if(x.id == y.id && x.actualDurability == y.actualDurability && x.actualOdor == y.actualOdor && x.configOrder == y.configOrder && x.bonusSeed == y.bonusSeed)
		{
			return true;
		}		
		
		return false;
	}

	/// <summary>
	/// Gear.Clone re-rolls everything, so wantSame copies the state and final bonus values back
	/// from this item. Because the isApply flags are copied too, an equipped copy's
	/// ActualizeParameterChanges only changes bonuses whose state differs.
	/// </summary>
	public override BaseItem Clone(bool wantSame)
	{
		Gear gear = (Gear)this.Clone();

		if(wantSame)
		{
			gear.actualDurability = this.actualDurability;
			gear.actualOdor = this.actualOdor;
			gear.bonusSeed = this.bonusSeed;
			gear.configOrder = this.configOrder;
			gear.rareOrder = gear.GetOrderFromConfig(gear.configOrder);
            gear.isEquiped = this.isEquiped;

			gear.parameterChanges[0].finalValue = this.parameterChanges[0].finalValue;
			gear.parameterChanges[1].finalValue = this.parameterChanges[1].finalValue;
			gear.parameterChanges[2].finalValue = this.parameterChanges[2].finalValue;

			gear.parameterChanges[0].isApply = this.parameterChanges[0].isApply;
			gear.parameterChanges[1].isApply = this.parameterChanges[1].isApply;
			gear.parameterChanges[2].isApply = this.parameterChanges[2].isApply;

			gear.actualRare = -1;
			gear.OnChangeDurability();


		}

		return gear;
	}
}
