using UnityEngine;

public class SleepingBag : BaseItem {
    public enum UseType {
        Sleep,
        Poop
    }
    public UseType useType { get; set; }

    public int restBonus { get; set; }

    public int warmBonus { get; set; }

    public int maxSleepCount { get; set; }
    public int actualUsedCount = 0;


    public override void Load() {

    }

    /// <summary>
    /// Shallow copy via BaseItem.Clone, which subscribes it to language changes. Stock is reset to
    /// 1 and uses to 0, so a clone starts as a fresh bag.
    /// </summary>
    public BaseItem Clone() {
        var temp = (SleepingBag)base.Clone();
        temp.actualStockCount = 1;
        temp.actualUsedCount = 0;
        return temp;
    }
    public static SleepingBag GetDefaultItem(SleepingBag slBag) {
        slBag.actualUsedCount = 0;
        return slBag;
    }

    /// <summary>
    /// Packs id and then use count into 12 bits each, so both must stay below 4096. ReadFromBits
    /// reads them in this same order.
    /// </summary>
    public uint WriteToBits(BitWriter bw) {
        bw.WriteBits(12, id);
        bw.WriteBits(12, (uint)this.actualUsedCount);
        return bw.WriteToUInt32();
    }
    /// <summary>
    /// Returns null when the id belongs to another item type. A decoded bag follows language
    /// changes as its clone does.
    /// </summary>
    public static SleepingBag ReadFromBits(uint rawData) {
        BitReader br = new BitReader(rawData);
        uint id = br.ReadBits(12);

        BaseItem i1 = ItemDatabase.GetItem(id);

        if (i1.type != Type.SleepingBag) {
            Debug.LogError("nedostal jsem ve zprave gear dostal jsem: " + i1.title + " s id:" + i1.id);
            return null;
        }
        var bagTemp = (SleepingBag)i1;
        bagTemp.actualUsedCount = (int)br.ReadBits(12);

        bagTemp.StringsManager_LanguageChanged();
        return bagTemp;
    }

    /// <summary>
    /// wantSame keeps the current use count, otherwise the clone starts unused.
    /// </summary>
    public override BaseItem Clone(bool wantSame) {
        SleepingBag clone = (SleepingBag)this.Clone();
        if (wantSame) {
            clone.actualUsedCount = this.actualUsedCount;
        }
        clone.StringsManager_LanguageChanged();
        return clone;
    }

    public static bool Equals(SleepingBag x, SleepingBag y) {
        if (x == null && y == null) return true;
        if (x == null || y == null) return false;
        if (x.id == y.id && x.actualUsedCount == y.actualUsedCount) return true;
        return false;
    }
}
