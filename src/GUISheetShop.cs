/*
 * Runs the shop sheet for the NPC in the current conversation. Choose builds the shop and sell
 * areas from tables chosen by the NPC archetype. The shop area is seeded with the conversation's
 * stored lastShopSeed, which is picked once while it is -1 and is also copied to the hobo data for
 * hobos. A death items tab exists only when the character has death items for that archetype. Tab
 * indexes 0 and 1 in GetStringsForSecMenu match those in SetSecondaryCategory. Unchoose hides all
 * three areas.
 */
using UnityEngine;
public class GUISheetShop : GUISheetBasePrimaryManager
{
    public int actualCatIndex;
    public override void Choose()
    {
        GUISheetItemDetail.SetPosition(GUIManager.GUISheet.itemDetail);
        SpawnItemTableShop spawnTableShop = SpawnItemTableManager.GetSpawnTableShop(GUIManager.GUIConversation.npc.Archetype());
        SpawnItemTableSell spawnTableSell = SpawnItemTableManager.GetSpawnTableSell(GUIManager.GUIConversation.npc.Archetype());
        if (GUIManager.GUIConversation.npc.GetActiveConversation().lastShopSeed == -1)
        {
            // Random.Range with int bounds excludes the upper bound, so the seed is 0 to 199.
            int seed = (GUIManager.GUIConversation.npc.GetActiveConversation().lastShopSeed = Random.Range(0, 200));
            if (GUIManager.GUIConversation.npc.GetCharType() == NPCAttributes.CharType.Hobo)
            {
                Character.GetHoboData(GUIManager.GUIConversation.npc.Archetype()).lastShopSeed = seed;
            }
        }
        // The shop area receives the stored seed, so a seed already set is reused instead of
        // picking a new one.
        GUIManager.GUISheet.shopArea.Init(spawnTableShop, GUIManager.GUIConversation.npc.GetActiveConversation().lastShopSeed);
        GUIManager.GUISheet.sellArea.Init(spawnTableSell);
        if (Character.Instance.deathItems.ContainsKey(GUIManager.GUIConversation.activeConversation.myNPC.Archetype()))
        {
            // The death item area is only initialised when this archetype has death items.
            GUIManager.GUISheet.deathitemShopArea.Init();
        }
        GUIManager.GUISheet.sellArea.gameObject.SetActive(value: true);
        base.gameObject.SetActive(value: true);
        // Opening the sheet always starts on the normal shop tab.
        SetSecondaryCategory(0);
    }
    public override GUISheetBasePrimaryManager.Category GetPrimaryCategory()
    {
        return GUISheetBasePrimaryManager.Category.Shop;
    }
    public override System.Collections.Generic.List<string> GetStringsForSecMenu()
    {
        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        list.Add(StringsManager.Get("GUISheet_Shop_Normal"));
        if (Character.Instance.deathItems.ContainsKey(GUIManager.GUIConversation.activeConversation.myNPC.Archetype()))
        {
            list.Add(StringsManager.Get("GUISheet_Shop_DeathItems"));
        }
        return list;
    }
    public override void Load()
    {
    }
    public override void SetSecondaryCategory(int newIndex)
    {
        // Indexes other than 0 and 1 are stored but switch no areas.
        actualCatIndex = newIndex;
        switch (newIndex)
        {
            case 0:
                GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.shopArea);
                if (!GUIManager.GUISheet.shopArea.gameObject.activeSelf)
                {
                    GUIManager.GUISheet.shopArea.gameObject.SetActive(value: true);
                }
                if (GUIManager.GUISheet.deathitemShopArea.gameObject.activeSelf)
                {
                    GUIManager.GUISheet.deathitemShopArea.gameObject.SetActive(value: false);
                }
                break;
            case 1:
                GUISheetSelectableManager.ChangeSelectedArea(GUIManager.GUISheet.deathitemShopArea);
                if (GUIManager.GUISheet.shopArea.gameObject.activeSelf)
                {
                    GUIManager.GUISheet.shopArea.gameObject.SetActive(value: false);
                }
                if (!GUIManager.GUISheet.deathitemShopArea.gameObject.activeSelf)
                {
                    GUIManager.GUISheet.deathitemShopArea.gameObject.SetActive(value: true);
                }
                break;
        }
    }
    public override void Unchoose()
    {
        GUISheetSelectableManager.ChangeSelectedArea(null, -50);
        base.gameObject.SetActive(value: false);
        GUIManager.GUISheet.shopArea.gameObject.SetActive(value: false);
        GUIManager.GUISheet.sellArea.gameObject.SetActive(value: false);
        GUIManager.GUISheet.deathitemShopArea.gameObject.SetActive(value: false);
        GUISheetItemDetail.SetPosition(null);
    }
}
