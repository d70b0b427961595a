/*
 * Shared data for every inventory item, plus static routines that turn an item into a compact bit
 * record for the network or into a BinaryFormatter sequence for saves, and back again. Gear,
 * sleeping bags and hideout interiors pack themselves into one 32-bit word. Every other item is
 * stored as its database id plus stack count and rebuilt through ItemDatabase.GetItem. Reader and
 * writer walk the same flag order, so changing one side shifts every later field in the stream.
 * Clone gives a memberwise copy that follows language changes, and the id tables redirect some
 * items to another id or turn them into cash.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public abstract class BaseItem : System.ICloneable {

	public enum SubCategory
	{
		Default,
		Nothing,
		CraftingMaterial,
		Food,
		Usable,
		
	}

	/// <summary>
	/// One shared generator for all cash rolls in ProcessInclusedItem.
	/// </summary>
	public static System.Random rand = new System.Random();

	/// <summary>
	/// Non-packed items write their id in 11 bits, so only ids 0 to 2047 fit the network record.
	/// </summary>
	public const int BITCOUNT_FORID = 11;
	public const int BITCOUNT_FORTYPE = 3;

	public uint id { get; set; }
	public BaseItem.Type type { get; set; }
	public NPCAttributes.Archetype npcSource{ get; set; }
	
	//values
	public int price{ get; set; }

	public int firerate{ get; set; }
	public int stealDiff{ get; set; }
	public int crimeLvl{ get; set; }

    public bool sellable
    {
        get;
        set;
    }

	public bool isStealable;

	//buffetGmae
	public bool buffetGame { get; set; }
	public int buffetDifficulty{ get; set; }

	public float priceModificator = 1f;

	public float weight{ get; set; }
	public string titleKey;
	public string title{ get; set; }
	public string descriptionKey;
    public string description { get; set; }

	public BaseItem.SubCategory subCategory { get; set; }

	public bool isForHotSlot = false;
	public Sprite icon;
	public Sprite largeIcon;

	public bool notForFire { get; set; }

	public bool isStockable = false;

	public int maxStockCount = 99;
	/// <summary>
	/// For non-packed items this is the count that both serializers write beside the id and that
	/// GetInclusedItem passes on; the network record gives it 10 bits, 0 to 1023.
	/// </summary>
	public int actualStockCount = 0;

	public abstract void Load();
	public abstract BaseItem Clone(bool wantSame);

	public enum Type
	{
		NOTHING,
		Gear,
		Bag,
		Consumable,
		HideoutInterior,
		Scrap,
		LockKey,
		SleepingBag,
		Weapon
	}

	/// <summary>
	/// Mirror of SerializeItem: a presence bit, the buffet and stealable bits, then a chain of type
	/// bits. The reader is passed by ref so the caller continues after this item's bits. A plain
	/// item costs 6 flag bits + 11 + 10 = 27 bits, a gear 4 + 32 = 36, and null just 1.
	/// </summary>
	public static BaseItem DeserializeItem(ref BitReader br)
	{
		BaseItem item = null;

		bool notNULL = br.ReadBool();
		if (notNULL == false)
		{
			return null;
		}

		bool play = br.ReadBool();
		bool steal = br.ReadBool();
		bool isGear = br.ReadBool();
		// The sleeping-bag bit exists only when the gear bit is false, and the interior bit only
		// when both are false, matching the writer's nesting.
		if(isGear == true)
		{
            item = Gear.ReadFromBits(br.ReadBits(32));
        }
		else
		{
			bool isSleepSack = br.ReadBool();
			if(isSleepSack == true)
			{
				item = SleepingBag.ReadFromBits(br.ReadBits(32));
			}
			else
			{
				bool isInterior = br.ReadBool();
				if(isInterior == true)
				{
					item = HideoutInterior.ReadFromBits(br.ReadBits(32));
				}
				else
				{
					uint id = br.ReadBits(BITCOUNT_FORID);
					// The second argument is the stack count written from actualStockCount.
					uint rareCount = br.ReadBits(10);

					item = ItemDatabase.GetItem(id, (int)rareCount);
					
				}
			}
		}

		item.buffetGame = play;
		item.isStealable = steal;
		return item;
	}

	/// <summary>
	/// isMain chooses which shared scratch writer (ItemDatabase.mainBW or threadBW) the packers
	/// fill; their 32-bit result is then copied into bw, which is the only output.
	/// </summary>
	public static void SerializeItem(BaseItem it, ref BitWriter bw, bool isMain)
	{
		BitWriter bwmy = isMain ? ItemDatabase.mainBW : ItemDatabase.threadBW;

		if(it == null)
		{
			bw.Write(false);
		}
		else
		{
			bw.Write(true);
			
			// The flags are written before the payload so the reader can pick a branch before it
			// reads the data.
			bool isGear = it.type == BaseItem.Type.Gear;
			
			bw.Write(it.buffetGame);
			bw.Write(it.isStealable);
			bw.Write (isGear);
			
			if(isGear == true)
			{
				bw.WriteBits (32,((Gear)it).WriteToBits (bwmy));
			}
			else
			{
				bool isSleepSack = it.type == BaseItem.Type.SleepingBag;
				bw.Write(isSleepSack);
				if(isSleepSack == true)
				{
					bw.WriteBits (32,((SleepingBag)it).WriteToBits (bwmy));
				}
				else
				{
					bool isInterior = it.type == BaseItem.Type.HideoutInterior;
					bw.Write(isInterior);
					if(isInterior == true)
					{
						bw.WriteBits (32,((HideoutInterior)it).WriteToBits (bwmy));
					}
					else
					{
						// 11 bits of id then 10 bits of count, the same widths DeserializeItem
						// reads.
						bw.WriteBits (BaseItem.BITCOUNT_FORID, it.id);
						bw.WriteBits (10, (uint)it.actualStockCount);
					}
				}
			}
			
		}
	}

	/// <summary>
	/// Writes an optional presence bool, the type enum, either a packed uint or the id and count,
	/// and then the optional buffet and stealable flags. When wantSaveInfoAboutStealable is false,
	/// no presence marker is written and it must not be null, since it.type is read directly.
	/// </summary>
	public static void SaveItem(BaseItem it, System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf,System.IO.FileStream stream, bool wantSaveInfoAboutStealable = true)
	{
        BitWriter bwm = ItemDatabase.autosaveBW;

		if (wantSaveInfoAboutStealable)
		{
			if (it == null)
			{
				bf.Serialize(stream, false);
				return;
			}
			else
			{
				bf.Serialize(stream, true);
			}
		}

		// The type goes first because LoadItem uses it to choose how to read the rest.
		bf.Serialize (stream, it.type);
		if(it.type == BaseItem.Type.Gear)
		{
			bf.Serialize (stream, ((Gear)it).WriteToBits(bwm));
		}
		else
		{
			if(it.type == BaseItem.Type.SleepingBag)
			{
				bf.Serialize (stream, ((SleepingBag)it).WriteToBits(bwm));
			}
			else
			{
				if(it.type == BaseItem.Type.HideoutInterior)
				{
					bf.Serialize (stream, ((HideoutInterior)it).WriteToBits(bwm));
				}
				else
				{
					// The id stays a uint and the count an int because LoadItem unboxes them back
					// to exactly those types, and unboxing to a different type throws.
					bf.Serialize(stream, it.id);
					bf.Serialize(stream, it.actualStockCount);
				}
			}
		}
	
		if(wantSaveInfoAboutStealable)
		{
			bf.Serialize(stream, it.buffetGame);
			bf.Serialize(stream, it.isStealable);
		}
	}

	/// <summary>
	/// Reads what SaveItem wrote; wantInfoAboutItem must match the flag used when saving, or every
	/// following value is read out of place.
	/// </summary>
	public static BaseItem LoadItem(System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf,System.IO.FileStream stream, float version, bool wantInfoAboutItem = true)
	{
		if(wantInfoAboutItem)
		{
			bool notNULL = (bool)bf.Deserialize(stream);
			if(notNULL == false)
			{
				return null;
			}	
		}

		Type type = (Type)bf.Deserialize(stream);
		BaseItem item;
		if((Type)type == Type.Gear)
		{
			item = Gear.ReadFromBits ((uint)bf.Deserialize (stream));
		}
		else if ((Type)type == Type.SleepingBag)
		{
			item = SleepingBag.ReadFromBits ((uint)bf.Deserialize (stream));
		}
		else if ((Type)type == Type.HideoutInterior)
		{
			// Saves older than 0.17 stored interiors as id plus count, so a 0.16 file takes this
			// branch and a 0.17 or newer file reads a packed word.
			if(version < 0.17f)
			{
				uint count = (uint)bf.Deserialize (stream);
				int rare = (int)bf.Deserialize (stream);
				item = ItemDatabase.GetItem(count, rare);
			}
			else
			{
				item = HideoutInterior.ReadFromBits((uint)bf.Deserialize (stream));
			}
		}
		else
		{
			uint id = (uint)bf.Deserialize (stream);
			int rareCount = (int)bf.Deserialize(stream);
			item = ItemDatabase.GetItem(id, rareCount);
		}

		// The trailing flags exist only when the presence marker was written, matching SaveItem.
		if(wantInfoAboutItem)
		{
			item.buffetGame = (bool)bf.Deserialize(stream);
			item.isStealable = (bool)bf.Deserialize(stream);
		}

		return item;
	}

	/// <summary>
	/// Refreshes the displayed title and description from their keys; Clone subscribes every copy
	/// to StringsManager.LanguageChanged with this handler.
	/// </summary>
	public void StringsManager_LanguageChanged()
	{
		this.title = StringsManager.GetItemText (titleKey);
		this.description = StringsManager.GetItemText (descriptionKey);
	}

	//hotovy item ke gacha z databaze
	public BaseItem Clone()
	{
		// MemberwiseClone is shallow, so lists and sprites stay shared with the source until a
		// subclass replaces them. The copy is subscribed here so its texts follow the language.
		BaseItem newCp = (BaseItem)MemberwiseClone ();
		StringsManager.LanguageChanged += newCp.StringsManager_LanguageChanged;
		return newCp;
	}

	/// <summary>
	/// This calls the non-virtual BaseItem.Clone, so a Gear cloned through ICloneable gets a plain
	/// copy without Gear's re-rolled bonuses.
	/// </summary>
	object System.ICloneable.Clone()
	{
		return this.Clone ();
	}

	/// <summary>
	/// Maps an item id to the id of the item it becomes in GetInclusedItem; several keys share one
	/// target.
	/// </summary>
	public static Dictionary<uint, uint> itemInclusion = new Dictionary<uint, uint>()
	{
		{10, 307},
		{11, 307},
		{12, 307},
		{13, 307},
		{14, 307},
		{15, 307},
		{97, 307},
		{98, 307},
		{99, 307},	
		{100,307}	,
		{302,307},
		
		{322,308},
		{323,308},
		{324,308},
		
		{102,309},
		{101,309},
		
		{104,310},
		{105,310},
		{103,310}
	};

	
	/// <summary>
	/// When the id is a key, this returns a new database item for the mapped id with the same stock
	/// count. For example, id 10 with count 3 becomes GetItem(307, 3). Otherwise the argument comes
	/// back unchanged. A null item throws on myItem.id.
	/// </summary>
	public static BaseItem GetInclusedItem(BaseItem myItem)
	{
		if(itemInclusion.ContainsKey(myItem.id) == true)
		{
			return ItemDatabase.GetItem(itemInclusion[myItem.id], myItem.actualStockCount);
		}
		
		return myItem;
	}

	/// <summary>
	/// Four ids are turned into cash and return null, so the caller receives no item; any other
	/// item is returned unchanged. Random.Next excludes its upper bound, so Next(1,6) adds 1 to 5
	/// cash.
	/// </summary>
	public static BaseItem ProcessInclusedItem(BaseItem myItem)
	{
		if(myItem.id == 352)
		{
			Character.Instance.numHolder.ChangeNum("cash", rand.Next(1,6),true);
			return null;			
		}
		
		if(myItem.id == 353)
		{
			Character.Instance.numHolder.ChangeNum("cash", rand.Next(10,30),true);
			return null;
		}
		
		if(myItem.id == 369)
		{
			Character.Instance.numHolder.ChangeNum("cash", rand.Next(6,20),true);
			return null;			
		}
		
		if(myItem.id == 371)
		{
			Character.Instance.numHolder.ChangeNum("cash", rand.Next(20,60),true);
			return null;
			
		}
		
		return myItem;
	}
}
