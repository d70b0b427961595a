using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An item that can be built into a hideout. It has stages: stage n gives the behaviour changes
/// 0..n and the loadout of stage n, and recipes[n + 1] upgrades it to stage n + 1. Built, it has
/// a model in the hideout (GetModel); each copy of the item has its own model.
/// </summary>
public class HideoutInterior : BaseItem
{
    public enum BuildType
    {
        Structure,
        Usable,
        Decorable
    }

    /// <summary>
    /// What one stage adds to the hideout: a boost or a regeneration of a parameter, or stash
    /// space, of the given value. Lightenment only lights the hideout and adds no value.
    /// </summary>
    public class HideoutBehaviourChange
    {
        public HideoutBehaviour.Category category { get; set; }
        public BaseParameter.Type parameterType { get; set; }
        public float value { get; set; }
    }

    /// <summary>
    /// The stage is sent and saved in this many bits.
    /// </summary>
    public const int BITCOUNT_FORSTAGE = 3;

    /// <summary>
    /// Resources folder of the model prefabs, one per item id. An item without a prefab gets a
    /// plain box.
    /// </summary>
    public const string MODELS_PATH = "HideoutInteriors/";

    public BuildType buildType { get; set; }
    public bool isUpgradable { get; set; }
    /// <summary>
    /// The recipe ids by stage: recipes[n] is the recipe that raises the item to stage n, so
    /// recipes[0] is never used.
    /// </summary>
    public List<uint> recipes { get; set; }
    /// <summary>
    /// One entry per stage.
    /// </summary>
    public List<HideoutBehaviourChange> behaviourChanges { get; set; }

    public int actualStage;

    public HideoutInteriorModel ActualModel { get; private set; }

    /// <summary>
    /// The loadout of the current stage, from the golden config (the last one for a higher
    /// stage).
    /// </summary>
    public int actualLoadout
    {
        get
        {
            List<int> loadouts = GameConfiguration.goldenConfig.hideout.hideoutInterior_Loadouts;
            return loadouts[Mathf.Clamp(actualStage, 0, loadouts.Count - 1)];
        }
    }

    public override void Load()
    {
        if (recipes == null)
        {
            recipes = new List<uint>();
        }
        if (behaviourChanges == null)
        {
            behaviourChanges = new List<HideoutBehaviourChange>();
        }
    }

    /// <summary>
    /// wantSame keeps the stage, otherwise the copy starts at stage 0. The copy has no model of
    /// its own yet.
    /// </summary>
    public override BaseItem Clone(bool wantSame)
    {
        HideoutInterior clone = (HideoutInterior)Clone();
        clone.ActualModel = null;
        if (!wantSame)
        {
            clone.actualStage = 0;
        }
        return clone;
    }

    /// <summary>
    /// A freshly made item starts at stage 0.
    /// </summary>
    public static HideoutInterior GetDefaultItem(HideoutInterior interior)
    {
        interior.actualStage = 0;
        return interior;
    }

    /// <summary>
    /// A new copy of the item at the given stage, null when the id is not a hideout interior.
    /// </summary>
    public static HideoutInterior GetItem(uint itemID, int actualStage)
    {
        HideoutInterior interior = ItemDatabase.GetItem(itemID, 1) as HideoutInterior;
        if (interior != null)
        {
            interior.actualStage = actualStage;
        }
        return interior;
    }

    public static bool Equals(HideoutInterior x, HideoutInterior y)
    {
        if (x == null && y == null)
        {
            return true;
        }
        if (x == null || y == null)
        {
            return false;
        }
        return x.id == y.id && x.actualStage == y.actualStage;
    }

    /// <summary>
    /// Needs a further recipe and a behaviour change for the next stage.
    /// </summary>
    public bool CanBeUpgraded()
    {
        return isUpgradable && actualStage + 1 < recipes.Count && actualStage + 1 < behaviourChanges.Count;
    }

    /// <summary>
    /// The local player pays the recipe's materials (and nothing happens if they are missing);
    /// for another player's upgrade only the stage is taken over. The hideout then counts its
    /// loadout and behaviours again.
    /// </summary>
    public bool UpgradeFromHideout(Hideout hideout, bool isLocalPlayer, int newStage)
    {
        if (isLocalPlayer && !Character.TryUpgradeHideoutInterior(this))
        {
            return false;
        }
        actualStage = newStage;
        hideout.ActualizeLoadout();
        hideout.ActualizeBehaviourResult();
        return true;
    }

    /// <summary>
    /// Upgrades the item where it lies in the inventory (slotIndex is its slot there) when the
    /// materials are there; the slot and the decorate table's row then show the new stage.
    /// Paying may remove stacks before the item, so the slot is found again by the item.
    /// </summary>
    public void UpgradeFromInventory(uint slotIndex)
    {
        if (!Character.TryUpgradeHideoutInterior(this))
        {
            return;
        }
        GUIManager.GUIDecorate.itemTable.ActualizeInventoryItems(Character.InventoryChangeAction.Remove, this);
        actualStage++;
        GUIManager.GUIDecorate.itemTable.ActualizeInventoryItems(Character.InventoryChangeAction.Add, this);
        int index = (int)slotIndex;
        if (index >= Character.Inventory.Count || Character.Inventory[index] != this)
        {
            index = Character.Inventory.IndexOf(this);
        }
        Slot slot = GUIManager.GUISheet.inventoryArea.GetAllSlots(index);
        if (slot != null)
        {
            slot.IsDirty();
        }
    }

    /// <summary>
    /// The model of this item, made on first use from its prefab (or as a plain box) on the
    /// hideout layer. A parent puts the model under that transform, keeping its local placement.
    /// </summary>
    public HideoutInteriorModel GetModel(Transform parent = null)
    {
        if (ActualModel == null)
        {
            GameObject prefab = Resources.Load<GameObject>(MODELS_PATH + id);
            GameObject model;
            if (prefab != null)
            {
                model = UnityEngine.Object.Instantiate(prefab);
            }
            else
            {
                model = new GameObject(title);
                model.AddComponent<BoxCollider>();
            }
            model.layer = Hideout.HIDEOUTLAYER;
            ActualModel = model.GetComponent<HideoutInteriorModel>();
            if (ActualModel == null)
            {
                ActualModel = model.AddComponent<HideoutInteriorModel>();
            }
            ActualModel.myInterior = this;
        }
        if (parent != null)
        {
            ActualModel.transform.SetParent(parent, false);
        }
        return ActualModel;
    }

    /// <summary>
    /// Called once the model stands in the hideout; the hideout then counts loadout and
    /// behaviours itself. A poop place starts to serve.
    /// </summary>
    public void BuildToHideout(Hideout hideout)
    {
        HideoutInteriorModel model = GetModel();
        model.actHideout = hideout;
        model.isMoving = false;
        if (model.myUseType == HideoutInteriorModel.UseType.Poopplace)
        {
            NetSyncManagerPoop.Instance.Hideout_BuildPoopplaceHO(model.myPoopSetter);
        }
    }

    /// <summary>
    /// Called before the model is destroyed: a poop place stops serving and a fireplace leaves
    /// the fireplaces (rest places are handled by the hideout).
    /// </summary>
    public void DestroyFromHideout(Hideout hideout)
    {
        HideoutInteriorModel model = GetModel();
        switch (model.myUseType)
        {
            case HideoutInteriorModel.UseType.Poopplace:
                NetSyncManagerPoop.Instance.Hideout_RemovePoopplaceHO(model.myPoopSetter);
                break;
            case HideoutInteriorModel.UseType.Fireplace:
                NetSyncManagerFireplace.Instance.allFirePlaces.Remove(model.myFire.firePlaceID);
                break;
        }
    }

    public void WriteActualStage(ref BitWriter bw)
    {
        bw.WriteBits(BITCOUNT_FORSTAGE, (uint)actualStage);
    }

    public static int ReadActualStage(ref BitReader br)
    {
        return (int)br.ReadBits(BITCOUNT_FORSTAGE);
    }

    /// <summary>
    /// Packs the id (BITCOUNT_FORID bits) and then the stage into one word; ReadFromBits reads
    /// them in this order.
    /// </summary>
    public uint WriteToBits(BitWriter bw)
    {
        bw.WriteBits(BITCOUNT_FORID, id);
        WriteActualStage(ref bw);
        return bw.WriteToUInt32();
    }

    public static HideoutInterior ReadFromBits(uint rawData)
    {
        BitReader br = new BitReader(rawData);
        uint itemID = br.ReadBits(BITCOUNT_FORID);
        int stage = ReadActualStage(ref br);
        return GetItem(itemID, stage);
    }
}
