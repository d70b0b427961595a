using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item templates of the item database, by id. GetItem always hands out a new copy, so the
/// caller may change what it gets; the templates themselves are never handed out.
/// </summary>
public class ItemDatabase
{
    /// <summary>
    /// Resources folders of the item pictures, one file per item id.
    /// </summary>
    public const string ICONS_PATH = "ItemManager/Icons/";
    public const string LARGE_ICONS_PATH = "ItemManager/LargeIcons/";

    public static Dictionary<uint, BaseItem> items = new Dictionary<uint, BaseItem>();

    /// <summary>
    /// One scratch writer for each thread that packs items: the main thread, the network thread
    /// and the autosave thread.
    /// </summary>
    public static BitWriter mainBW = new BitWriter();
    public static BitWriter threadBW = new BitWriter();
    public static BitWriter autosaveBW = new BitWriter();

    /// <summary>
    /// Replaces the templates (which follow language changes). An item without a titleKey uses its title as the key into the item
    /// strings (a missing key shows as itself), and likewise for the description. Gear, sleeping
    /// bags and hideout interiors each keep their own state and never stack; every other kind
    /// stacks, and consumables can go into a quick slot.
    /// </summary>
    public static void InitItems(List<BaseItem> _items)
    {
        foreach (BaseItem oldItem in items.Values)
        {
            StringsManager.LanguageChanged -= oldItem.StringsManager_LanguageChanged;
        }
        items = new Dictionary<uint, BaseItem>();
        for (int i = 0; i < _items.Count; i++)
        {
            BaseItem item = _items[i];
            if (string.IsNullOrEmpty(item.titleKey))
            {
                item.titleKey = item.title ?? string.Empty;
            }
            if (string.IsNullOrEmpty(item.descriptionKey))
            {
                item.descriptionKey = item.description ?? string.Empty;
            }
            item.icon = Resources.Load<Sprite>(ICONS_PATH + item.id);
            item.largeIcon = Resources.Load<Sprite>(LARGE_ICONS_PATH + item.id);
            switch (item.type)
            {
                case BaseItem.Type.Gear:
                case BaseItem.Type.SleepingBag:
                case BaseItem.Type.HideoutInterior:
                    item.isStockable = false;
                    break;
                default:
                    item.isStockable = true;
                    break;
            }
            if (item.type == BaseItem.Type.Consumable)
            {
                item.isForHotSlot = true;
            }
            item.Load();
            item.StringsManager_LanguageChanged();
            StringsManager.LanguageChanged += item.StringsManager_LanguageChanged;
            items[item.id] = item;
        }
    }

    /// <summary>
    /// A new copy of the template with count pieces (Clone(false): new gear gets its own random
    /// bonuses, an interior starts at stage 0). The copy has the texts of the current language
    /// and follows its changes. Null, with an error, for an unknown id.
    /// </summary>
    public static BaseItem GetItem(uint id, int count = 1)
    {
        BaseItem template;
        if (!items.TryGetValue(id, out template))
        {
            Debug.LogError("ItemDatabase: no item with id " + id);
            return null;
        }
        BaseItem item = template.Clone(false);
        item.actualStockCount = count;
        return item;
    }

    /// <summary>
    /// One piece of a randomly chosen item of that kind, or null when the database has none.
    /// </summary>
    public static BaseItem GetItem(BaseItem.Type type)
    {
        List<uint> ids = new List<uint>();
        foreach (KeyValuePair<uint, BaseItem> pair in items)
        {
            if (pair.Value.type == type)
            {
                ids.Add(pair.Key);
            }
        }
        if (ids.Count == 0)
        {
            return null;
        }
        return GetItem(ids[Random.Range(0, ids.Count)], 1);
    }

    /// <summary>
    /// Uses the item of a quick slot as pressing A on it in the inventory would: a consumable is
    /// eaten (one piece leaves the inventory), gear is put on and a bag is taken up. An empty slot
    /// does nothing.
    /// </summary>
    public static void QuickSlotUseItem(SlotInventory slot)
    {
        if (slot == null || slot.item == null)
        {
            return;
        }
        switch (slot.item.type)
        {
            case BaseItem.Type.Consumable:
                Character.ConsumeItem(slot.item.id);
                break;
            case BaseItem.Type.Gear:
                Character.SetGear(slot.id);
                break;
            case BaseItem.Type.Bag:
                Character.AddBag(slot.item.id, false, -1);
                break;
        }
    }
}
