/*
 * Holds the single player character as a Unity component: survival parameters, buffs, statuses,
 * addictions, skills, gear, bags, a type-ordered inventory, recipes, conversation tables and
 * reputations. The rest of the game reaches all of it through the static Instance and static
 * helpers. Awake sets Instance, reads the conversation key files, builds the objects and runs the
 * scene-0 reset. Entering scene 1 fills defaults unless a save was loaded, activates the object
 * and starts self-restarting coroutines that age parameters, apply repeating effects and soil
 * gear, while Update ticks addictions, buffs, weather and stamina every frame. Save and Load share
 * one ordered BinaryFormatter stream whose flags and padding bools both sides must keep in step,
 * and inventory and recipe changes raise events that the GUI areas listen to.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using Steamworks;
using System.Runtime.Serialization.Formatters.Binary;
using Game;
using Game.Audio;

[Serializable]
public class Character : MonoBehaviour {
  /// <summary>
  /// Names where an item is stored; because HideoutStash is declared equal to Stash, the two share
  /// one underlying value and compare equal.
  /// </summary>
  public enum TypeOfRepository {
    Stash,
    Inventory,
    // The hideout's stash; the same value as Stash, since the source is sent in one bit.
    HideoutStash = Stash,
  }

  /// <summary>
  /// Running offset per parameter type. ChangePermanentParameter floors it at -9 once an entry
  /// exists. LoadDefaultCharParameters adds each value to the parameter's baseValue on a respawn
  /// and clears the table when the death count is 0. Saved and loaded as type/value pairs.
  /// </summary>
  public Dictionary<BaseParameter.Type, float> permanentParameterChanges = new Dictionary<BaseParameter.Type, float>();

  /// <summary>
  /// Die increments this; LoadDefaultCharParameters uses it to choose between a fresh start (0) and
  /// respawn values; SaveChar and LoadChar store it behind a presence flag.
  /// </summary>
  public int actualCountDeaths = 0;
  public const int MAXSTOCKCOUNT = 5;
  /// <summary>
  /// Set at the start of Awake; the static helpers in this class dereference it, so they fail if
  /// called before the component has woken.
  /// </summary>
  public static Character Instance;
  public static bool isShownInfoAboutCharacter = false;
  /// <summary>
  /// Only its Count is read here: while it is non-empty and the character is neither sleeping nor
  /// pooping, cold stops lowering warmth and rain stops adding wetness.
  /// </summary>
  public List<uint> nearFires = new List<uint>();
  /// <summary>
  /// Set at the end of Awake; Update returns early until then, so no tick runs against half-built
  /// state.
  /// </summary>
  public static bool isAwake = false;
  /// <summary>
  /// Items taken from the inventory at each respawn, grouped by the archetype in their npcSource
  /// and sorted by id inside each list. Cleared on a new game and stored in the save.
  /// </summary>
  public Dictionary<NPCAttributes.Archetype, List<BaseItem>> deathItems = new Dictionary<NPCAttributes.Archetype, List<BaseItem>>();
  /// <summary>
  /// True once Load has run for this session; the scene-0 reset clears it, and on scene 1 the
  /// default inventory is built only while it is still false.
  /// </summary>
  public bool isLoaded = false;
  public static bool isLightOn = false;
  /// <summary>
  /// Item id that HasLight looks for in the inventory.
  /// </summary>
  public const int ITEM_LIGHTID = 50;
  /// <summary>
  /// When true, HasMap reports a map without checking the inventory.
  /// </summary>
  public static bool IsDebug = false;
  /// <summary>
  /// Per-hobo conversation data keyed by archetype; reset by LoadDefaultHobos and written and read
  /// by SaveHobos and LoadHobos.
  /// </summary>
  public Dictionary<NPCAttributes.Archetype, HoboNPCData> dictionaryOfHobos = new Dictionary<NPCAttributes.Archetype, HoboNPCData>();

  /// <summary>
  /// One Skill per Skill.Type, taken from CharacterDatabase in InitCharSkills; GetSkill finds
  /// entries by a linear search.
  /// </summary>
  [SerializeField]
  List<Skill> skills;
  /// <summary>
  /// Each addiction carries one repeatable morale effect; Update advances all five once per game
  /// minute and AutoCheckParameters once per check interval.
  /// </summary>
  public CharacterAddiction addictionAlcohol;
  public CharacterAddiction addictionCigarettes;
  public CharacterAddiction addictionCroissant;
  public CharacterAddiction addictionDrugs;
  public CharacterAddiction addictionTroll;

  [Header("ParameterRange")]
  public ParameterRange health;
  public ParameterRange food;
  public ParameterRange morale;
  public ParameterRange freshness;
  public ParameterRange warm;
  public ParameterRange wet;
  public ParameterRange illness;
  public ParameterRange toxicity;
  public ParameterRange alcohol;
  public ParameterRange greatneed;
  public ParameterRange smell;  //aktualni pach postavy skalue se primo s pachem oblecku - idealni aktualni pach odpovida tomu ze ty oblecky jsou zavonene
  public ParameterRange stamina;

  /// <summary>
  /// Loaded with a max of 400; LoadDefaultCharParameters derives Gear.SMELL_POTENTIAL as a quarter
  /// of that max, and AutoCheckParameters scales smell growth by this parameter.
  /// </summary>
  public ParameterRange gearSmell;   //max smell je 100 * 4


  [Header("ParameterMax")]
  public ParameterNormal wetResistance;
  public ParameterNormal warmResistance;
  public ParameterNormal toxicityResistance;
  public ParameterNormal smellResistance;

  [Header("ParameterNormal")]
  public ParameterNormal immunity;
  public ParameterNormal attack;
  public ParameterNormal defense;
  public ParameterNormal charism;
  public ParameterNormal capacity;

  /// <summary>
  /// Active statuses, at most one per type, since AddStatus refuses a type that is already present.
  /// </summary>
  public List<CharacterStatus> statuses;
  /// <summary>
  /// Repeatable effects collected by AddEffects; AutoApplyingRepeatingEffects applies each of them
  /// once per interval.
  /// </summary>
  public List<CharacterStatus.Effect> repeatingEffects;

  /// <summary>
  /// Recomputed every frame from GameSettings.Temperature, converted from Fahrenheit when the
  /// configured unit is not Celsius.
  /// </summary>
  public int temperatureInCelsius;

  /// <summary>
  /// GameTime value seen in the previous Update; a difference means a new game minute began, which
  /// triggers one addiction update.
  /// </summary>
  private int lastMinute;

  [Header("Buffs")]
  public CharacterBuff healingBuff;
  public CharacterBuff faithBuff;
  public CharacterBuff confidenceBuff;
  public CharacterBuff cureBuff;
  public CharacterBuff deodorBuff;
  public CharacterBuff warmingBuff;
  public CharacterBuff ragingBuff;
  public CharacterBuff hideoutBuff;
  public CharacterBuff NOTHINGBuff;


  [Header("Inventory")]
  public List<BaseItem> inventory;
  /// <summary>
  /// Sum of weight times stock count for items added with weight counted; removals subtract it
  /// again, and isOverWeighted compares it with capacity.
  /// </summary>
  public float actualWeight = 0f;

  /// <summary>
  /// Size of each type's block in inventory. InsertToInventoryAndClassify reads it to find insert
  /// positions, so it has to change in step with every insert and removal.
  /// </summary>
  public Dictionary<BaseItem.Type, int> countItemsInCategories = null;
  /// <summary>
  /// Order of the type blocks in inventory; an item whose type is missing here has no block to go
  /// into.
  /// </summary>
  public List<BaseItem.Type> InventoryTypeOrder;

  [Header("Gear|Bags")]
  public Gear hat;
  public Gear jacket;
  public Gear trousers;
  public Gear shoes;
  /// <summary>
  /// Three bag slots, null when empty; each equipped bag adds its capacity to the capacity
  /// parameter, and SaveChar writes id 0 for an empty slot.
  /// </summary>
  public Bag[] bags;
  /// <summary>
  /// Saved like the gear pieces, but Load hands a loaded sleeping bag to the inventory instead of
  /// assigning it back to this field.
  /// </summary>
  public SleepingBag sleepingBag;



  /// <summary>
  /// Item ids whose consumption raises the max of the mapped range parameter by 10, up to 100;
  /// ConsumeItem refuses them while that max is already 100.
  /// </summary>
  public static Dictionary<uint, BaseParameter.Type> restoreItems = new Dictionary<uint, BaseParameter.Type>() {
        { 354, BaseParameter.Type.Health },
        { 355, BaseParameter.Type.Food },
        { 356, BaseParameter.Type.Morale },
        { 357, BaseParameter.Type.Freshness },
        { 358, BaseParameter.Type.Warm },
        { 359, BaseParameter.Type.Wet },

    };

  [Header("Recipes")]
  public List<Recipe> recipes;
  /// <summary>
  /// Recipe counterpart of countItemsInCategories: the size of each recipe type block in recipes.
  /// </summary>
  public Dictionary<Recipe.Type, int> countRecipesInCategories = null;
  /// <summary>
  /// Order of the recipe type blocks; InsertToRecipesAndClassify looks a recipe's type up here.
  /// </summary>
  public List<Recipe.Type> RecipesTypeOrder = new List<Recipe.Type>() {
    Recipe.Type.Item,
    Recipe.Type.Structure,
    Recipe.Type.Cook
  };


  [Header("Knowledges")]
  public List<string> streetKnowledges;

  #region Numbers

  /// <summary>
  /// Reputation for the fixed archetype list set up in InitReputations; archetypes outside it keep
  /// reputation on their ConversationActive. Load only overwrites keys already present.
  /// </summary>
  public static Dictionary<NPCAttributes.Archetype, int> reputations;

  //vsechny vlastnosti pro konverzace
  public Dictionary<string, bool> boolGlobalCondition = null;
  /// <summary>
  /// Default patience per archetype from archetypes.txt; GetDefaultPatiencePoints falls back to the
  /// configured default for archetypes not listed.
  /// </summary>
  public Dictionary<NPCAttributes.Archetype, int> DefaultArchetypesBT = null;
  /// <summary>
  /// Tolerance per archetype from archetypes.txt; IsTolerant subtracts it from charism.
  /// </summary>
  public Dictionary<NPCAttributes.Archetype, int> DefaultArchetypesTolerance = null;
  /// <summary>
  /// Read and changed through numHolder under the CASH key; a new NumHolder sets it to 20.
  /// </summary>
  public int cash;
  /// <summary>
  /// Read and changed through numHolder under the CRIME key; a new NumHolder resets it to 0.
  /// </summary>
  public static int crimeLvl = 0;
  [Serializable]
  public class NumHolder {
    /// <summary>
    /// Upper-case keys accepted by the methods below; Save writes one entry per key in this order
    /// and Load feeds them back through SetNum.
    /// </summary>
    public static List<string> PossibleKeys = new List<string>() { "CASH", "CRIME", "PATERBURIANNABOR" };
    public int PaterBurianNabor_value;

    /// <summary>
    /// Creating a holder also resets cash to 20 and crime to 0 when the character exists, so each
    /// fresh start that makes a new holder resets them.
    /// </summary>
    public NumHolder() {
      PaterBurianNabor_value = 0;
      if (Character.Instance != null) {
        Character.Instance.cash = 20;
        Character.crimeLvl = 0;
      }
    }
    /// <summary>
    /// Returns -10000 for an unknown key, after logging it, so callers can tell a missing key from
    /// a stored value.
    /// </summary>
    public int GetNum(string key) {
      if (!PossibleKeys.Contains(key.ToUpper())) {
        Debug.LogError("num s klicem " + key + " neni implementovan v unity");
        return -10000;
      }

      switch (key.ToUpper()) {
        case "CASH":
          return Instance.cash;
        case "CRIME":
          return Character.crimeLvl;
        case "PATERBURIANNABOR":
          return PaterBurianNabor_value;
        default:
          return -10000;
      }
    }
    /// <summary>
    /// Adds value to the key's number; only CASH reports the change to NotificationManager, and
    /// only when isForNotif is true.
    /// </summary>
    public void ChangeNum(string key, int value, bool isForNotif = false) {
      if (!PossibleKeys.Contains(key.ToUpper())) {
        Debug.LogError("num s klicem " + key + " neni implementovan v unity");
        return;
      }

      switch (key.ToUpper()) {
        case "CASH":
          Instance.cash += value;
          if (isForNotif)
            NotificationManager.ChangeCash(value);
          break;
        case "CRIME":
          Character.crimeLvl += value;
          break;
        case "PATERBURIANNABOR":
          PaterBurianNabor_value += value;
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Overwrites the key's number; Load uses it to restore saved numbers.
    /// </summary>
    public void SetNum(string key, int value, bool isForNotif) {
      if (!PossibleKeys.Contains(key.ToUpper())) {
        Debug.LogError("num s klicem " + key + " neni implementovan v unity");
        return;
      }

      switch (key.ToUpper()) {
        case "CASH":
          Instance.cash = value;
          break;
        case "CRIME":
          Character.crimeLvl = value;
          break;
        case "PATERBURIANNABOR":
          PaterBurianNabor_value = value;
          break;
        default:
          break;
      }
    }
  }
  /// <summary>
  /// Recreated on each scene-0 reset and on scene-1 entries without a loaded save; Load then sets
  /// its values.
  /// </summary>
  public NumHolder numHolder;
  /// <summary>
  /// One flag per archetype enum value, all false after InitKnownArchetypes or
  /// LoadDefaultKnownArchetypes.
  /// </summary>
  public Dictionary<NPCAttributes.Archetype, bool> knownArchetypes = null;
  /// <summary>
  /// Default angry time per archetype from archetypes.txt, converted from RS to GM units with
  /// GameTime.transform_RStoGM when stored.
  /// </summary>
  public static Dictionary<NPCAttributes.Archetype, int> AngryDefaultTimes_GM = null;
  #endregion



  [Header("Rest, CantTOUCH")]
  public bool inSleep = false;
  /// <summary>
  /// Id of the sleeping bag used for the current rest, 0 when none; EndRest counts one use on it.
  /// </summary>
  public uint usedSleepingBagID = 0;
  /// <summary>
  /// StartRest sets the default length, shortened by the bag's restBonus, and zeroes the actual
  /// count.
  /// </summary>
  public float sleepCountActual_RS = 0;
  public float sleepCountDefault_RS = 0;
  /// <summary>
  /// Warmth loss rate for the rest, lowered by the sleeping bag's warmBonus percent.
  /// </summary>
  public float inSleep_decreaseWarmEverySec = 0;

  /// <summary>
  /// Poop counterpart of the rest fields: set by StartPoop and cleared by EndPoop; usedPoopItemID
  /// names the item consumed at the end, 0 for none.
  /// </summary>
  public bool inPoop = false;
  public uint usedPoopItemID = 0;
  public float poopCountActual_RS = 0;
  public float poopCountDefault_RS = 0;

  public static Hideout.Mode hideoutMode = Hideout.Mode.Normal;
  /// <summary>
  /// Hideout the character is in, or null; EndRest adds the hideout's buff effect only when this is
  /// set.
  /// </summary>
  public static Hideout myHideout = null;

  /// <summary>
  /// Raised on every scene-1 entry; starting with an empty delegate lets it be invoked without a
  /// null check.
  /// </summary>
  public static event Action OnCharacterCreated = () => { };


  
  public enum Place {
    Null,
    Hideout
  }

  public static Place place = Place.Null;

  /// <summary>
  /// Archetypes marked random in archetypes.txt; their default shop seed is -1 rather than -2.
  /// </summary>
  public static List<NPCAttributes.Archetype> randomShopNPCs = new List<NPCAttributes.Archetype>() { };
  /// <summary>
  /// Sell and shop price percents per archetype from archetypes.txt, 100 when the field is empty;
  /// the modificator methods divide them by 100.
  /// </summary>
  public static Dictionary<NPCAttributes.Archetype, int> archetypesSellPrice = new Dictionary<NPCAttributes.Archetype, int>();
  public static Dictionary<NPCAttributes.Archetype, int> archetypesShopPrice = new Dictionary<NPCAttributes.Archetype, int>();

  #region Inventory Actions
  public enum InventoryChangeAction {
    Add,
    Remove,
    Update
  }
  /// <summary>
  /// Reports an inventory change together with the affected position in inventory; the inventory
  /// area subscribes in Awake.
  /// </summary>
  public static event Action<InventoryChangeAction, uint> InventoryChanged;
  private static void RaiseInventoryChangedEvent(InventoryChangeAction action, uint id) {
    if (InventoryChanged != null)
      InventoryChanged(action, id);
  }
	#endregion


	#region QuickSlot
  /// <summary>
  /// Quick slots point at GUI inventory slots. Save stores them as slot ids in this order: weapon,
  /// first usable, second usable, then every consumable slot, with -1 for an empty one.
  /// </summary>
  public QuickSlot quickSlot_Weapon;
  public QuickSlot quickSlot_Usable1;
  public QuickSlot quickSlot_Usable2;


  public QuickSlot[] quickSlot_Consumable;
	#endregion


  /// <summary>
  /// At exactly 100 great need the accident always happens; at Stage2 it happens on a 50 percent
  /// roll. It then empties great need, raises smell to 100 (from 35 that is +65) and takes 30
  /// morale.
  /// </summary>
  public void OnGreatNeedChanged(float obj) {
    bool poopOnFloor = false;
    if (greatneed.GetValue() == 100f) {
      poopOnFloor = true;
    } else if (greatneed.GetStage() == ParameterRange.Stage.Stage2) {
      poopOnFloor = UnityEngine.Random.Range(0, 100) < 50;
    }
    if (poopOnFloor) {
      BigNotificationManager.ShowText("BigNotif_posralSes", SpriteDatabase.GetRedText(StringsManager.Get("BigNotif_posralSes")));
      greatneed.ChangeBaseValue(-100, false);
      smell.ChangeBaseValue(100 - smell.GetValue(), true);
      morale.ChangeBaseValue(-30, true);
    }
  }

  /// <summary>
  /// Checks only that the interior can be upgraded and that the recipe for its next stage,
  /// recipes[actualStage + 1], is available; nothing is spent.
  /// </summary>
  public static bool HaveMaterialForUpgrade(HideoutInterior hideoutInterior) {
    if (!hideoutInterior.CanBeUpgraded())
      return false;
    Recipe rec = RecipeDatabase.GetRecipe(hideoutInterior.recipes[hideoutInterior.actualStage + 1]);
    if (!rec.IsAvaliable())
      return false;

    return true;

  }

  /// <summary>
  /// Same checks as HaveMaterialForUpgrade, then every primary and secondary requirement is spent
  /// in full; the good result keeps SpentRequireItem from handing anything back.
  /// </summary>
  internal static bool TryUpgradeHideoutInterior(HideoutInterior hideoutInterior) {
    if (!hideoutInterior.CanBeUpgraded())
      return false;
    Recipe rec = RecipeDatabase.GetRecipe(hideoutInterior.recipes[hideoutInterior.actualStage + 1]);
    if (!rec.IsAvaliable())
      return false;
    for (int i = 0; i < rec.requireItemsPrimary.Count; i++) {
      SpentRequireItem(rec.requireItemsPrimary[i], 1, MiniGame.Result.good);
    }
    for (int i = 0; i < rec.requireItemsSecondary.Count; i++) {
      SpentRequireItem(rec.requireItemsSecondary[i], 1, MiniGame.Result.good);
    }
    return true;
  }

  /// <summary>
  /// Order matters: Instance first, since the calls below reach it; conversation keys before the
  /// scene-0 reset, which resets the dictionaries InitConversationKeys creates; InitChar before the
  /// reset, which clears the lists it builds; isAwake last, to release Update.
  /// </summary>
  private void Awake() {
    Instance = this;
    MouseController.SetVisibility(false);
    InitConversationKeys();
    GUIManager.Instance.hudMainManager.Init();
    InitChar();
    Character.InventoryChanged += GUIManager.GUISheet.inventoryArea.Character_InventoryChanged;
    Character.RecipesChanged += GUIManager.GUISheet.craftingArea.Character_RecipesChanged;
    GUIManager.Instance.FirstLoad();
    Steamworks.SteamGameManager.Instance.OnSceneEntered += Instance_OnSceneEntered;
    // Runs the scene-0 reset straight away, which also deactivates this GameObject until scene 1
    // is entered.
    Instance_OnSceneEntered(0);
    isAwake = true;
  }

  /// <summary>
  /// Counts the death, hands death handling to the first-person script and opens the death menu
  /// with the GUI and chat closed.
  /// </summary>
  public void Die() {
    actualCountDeaths++;
    GUIManager.fpsScript.Die();
    GUIManager.PermanentCloseAll();
    ChatManager.ChatActive(false);
    GUIMenuManager.Instance.OnCreateDeathMenu();
  }

  /// <summary>
  /// Rebuilds the character through RespawnCharacter, shows the respawn notice and hides any open
  /// item detail.
  /// </summary>
  public static void Respawn() {
    Instance.RespawnCharacter();
    BigNotificationManager.ShowText("BigNotif_Respawn_maxParametersWasDecreased", StringsManager.Get("BigNotif_Respawn_maxParametersWasDecreased"));
    GUIManager.fpsScript.Respawn();
    GUISheetItemDetail.Content.Hide();
  }

  /// <summary>
  /// Respawn in three stages: move every inventory item that has an npcSource into deathItems;
  /// reset parameters, buffs, statuses and gear, with the six primaries 10 below their max; then
  /// empty the inventory and refill it with the default set. Items without an npcSource are lost
  /// with the cleared inventory.
  /// </summary>
  public void RespawnCharacter() {
    for (int i = 0; i < inventory.Count; i++) {
      if (inventory[i].npcSource != NPCAttributes.Archetype.Nothing) {
        if (!deathItems.ContainsKey(inventory[i].npcSource))
          deathItems.Add(inventory[i].npcSource, new List<BaseItem>());
        List<BaseItem> list = deathItems[inventory[i].npcSource];
        bool isMerged = false;

        // Looks for an entry with the same id in that archetype's list; the case below decides
        // whether the item joins it, and the first join ends the search.
        for (int j = 0; j < list.Count; j++) {
          if (list[j].id == inventory[i].id) {
            switch (list[j].type) {
              // Gear and sleeping bags are never stacked: they are appended as their own entry and
              // marked merged only so the search stops.
              case BaseItem.Type.Gear:
                isMerged = true;
                list.Add(inventory[i]);
                break;
              case BaseItem.Type.SleepingBag:
                isMerged = true;
                list.Add(inventory[i]);
                break;
              // Hideout interiors stack only when HideoutInterior.Equals treats them as the same.
              // Stack counts are capped at 99, so 60 plus 60 becomes 99 and the rest is lost.
              case BaseItem.Type.HideoutInterior:
                if (HideoutInterior.Equals((HideoutInterior)list[j], (HideoutInterior)inventory[i])) {
                  list[j].actualStockCount += inventory[i].actualStockCount;
                  isMerged = true;
                  if (list[j].actualStockCount > 99)
                    list[j].actualStockCount = 99;
                }
                break;

              // Weapons are logged and left unmerged, so the item is appended as a new entry
              // below.
              case BaseItem.Type.Weapon:
                Debug.LogError("Neimplementovane");
                break;
              // Other types add their stock to the existing entry, with the same cap of 99.
              default:
                list[j].actualStockCount += inventory[i].actualStockCount;
                isMerged = true;
                if (list[j].actualStockCount > 99)
                  list[j].actualStockCount = 99;
                break;
            }
            if (isMerged) {
              //break out from for
              break;
            }
          }
        }
        if (!isMerged) {
          deathItems[inventory[i].npcSource].Add(inventory[i]);
        }
      }
    }
    //serad itemy od NPC od nejmensich Id (abych mel konzistentni radu)
    foreach (var actual in deathItems) {
      // Bubble sort by id; the strict comparison leaves equal ids in their current order, so ids
      // 5, 2, 5 become 2, 5, 5.
      int n = actual.Value.Count;
      for (int i = 0; i < n; i++) {
        for (int j = 0; j < n - i - 1; j++) {
          if (actual.Value[j + 1].id < actual.Value[j].id) {
            BaseItem item = actual.Value[j + 1];
            actual.Value[j + 1] = actual.Value[j];
            actual.Value[j] = item;
          }
        }
      }
    }




    // Statuses and repeating effects are cleared directly, without going through DeleteStatus or
    // DeleteEffects.
    actualWeight = 0;
    statuses.Clear();
    repeatingEffects.Clear();

    // With a non-zero death count this leaves the primaries as they are and adds each permanent
    // offset to its parameter's baseValue. The six lines below then set value and max to the old
    // max minus 10: 100 becomes 90 after one death and 80 after two.
    LoadDefaultCharParameters(actualCountDeaths);
    health.LoadValues(health.actualMax - 10, 0, health.actualMax - 10);
    food.LoadValues(food.actualMax - 10, 0, food.actualMax - 10);
    morale.LoadValues(morale.actualMax - 10, 0, morale.actualMax - 10);
    freshness.LoadValues(freshness.actualMax - 10, 0, freshness.actualMax - 10);
    warm.LoadValues(warm.actualMax - 10, 0, warm.actualMax - 10);
    wet.LoadValues(wet.actualMax - 10, 0, wet.actualMax - 10);
    LoadDefaultCharBuffs();

    // Detaches the inventory area's handler before the inventory is rebuilt.
    Character.InventoryChanged -= GUIManager.GUISheet.inventoryArea.Character_InventoryChanged;
    // Capacity was already reloaded to 10 above, so dropping the bag references leaves no bag
    // capacity behind.
    bags = new Bag[3]; //0,1,2
    Instance.hat = null;
    Instance.jacket = null;
    Instance.trousers = null;
    Instance.shoes = null;
    Instance.sleepingBag = null;


    inventory.Clear();

    // Zeroes each block size so insert positions are computed from an empty list.
    List<BaseItem.Type> keys = new List<BaseItem.Type>(countItemsInCategories.Keys);
    for (int i = 0; i < keys.Count; i++) {
      countItemsInCategories[keys[i]] = 0;
    }

    // Refills the starting gear and items; the GUI is then rebuilt and the HUD refreshed while
    // hidden.
    FillDefaultInventory();


    GUIManager.Instance.LoadGUI();
    GUIManager.Instance.hudParts.gameObject.SetActive(false);

    // Resets the minute marker so Update does not fire an extra addiction update for time that
    // passed during the respawn.
    lastMinute = GameTime.getTime();
    HUDStatusManager.ActualizeAllParameters();
    GUIManager.Instance.hudParts.gameObject.SetActive(true);
  }

  /// <summary>
  /// Creates the status lists and the skill, parameter, buff and addiction objects; the LoadDefault
  /// methods later reset their values in place.
  /// </summary>
  public void InitChar() {
    statuses = new List<CharacterStatus>();
    repeatingEffects = new List<CharacterStatus.Effect>();

    InitCharSkills();
    InitCharParameters();
    InitCharBuffs();
    InitCharAddictions();

    bags = new Bag[3]; //0,1,2
    inventory = new List<BaseItem>();
    // Starts a block size of zero for seven item types; Load rebuilds this table with every
    // BaseItem.Type value.
    countItemsInCategories = new Dictionary<BaseItem.Type, int>();
    countItemsInCategories.Add(BaseItem.Type.Gear, 0);
    countItemsInCategories.Add(BaseItem.Type.Bag, 0);
    countItemsInCategories.Add(BaseItem.Type.Consumable, 0);
    countItemsInCategories.Add(BaseItem.Type.HideoutInterior, 0);
    countItemsInCategories.Add(BaseItem.Type.Scrap, 0);
    countItemsInCategories.Add(BaseItem.Type.LockKey, 0);
    countItemsInCategories.Add(BaseItem.Type.SleepingBag, 0);


    recipes = new List<Recipe>();
    countRecipesInCategories = new Dictionary<Recipe.Type, int>();
    countRecipesInCategories.Add(Recipe.Type.Item, 0);
    countRecipesInCategories.Add(Recipe.Type.Structure, 0);
    countRecipesInCategories.Add(Recipe.Type.Cook, 0);


  }

  /// <summary>
  /// New-game reset: clears death items, the death count, statuses, knowledge, skills, parameters,
  /// buffs, gear, bags, inventory and recipes, and zeroes the block counts. Unlike RespawnCharacter
  /// it does not refill the inventory; entering scene 1 does that.
  /// </summary>
  public void LoadDefaultChar() {
    deathItems.Clear();
    actualCountDeaths = 0;

    actualWeight = 0;
    statuses.Clear();
    repeatingEffects.Clear();
    streetKnowledges.Clear();

    LoadDefaultCharSkills();
    LoadDefaultCharParameters(actualCountDeaths);
    LoadDefaultCharBuffs();

    Character.InventoryChanged -= GUIManager.GUISheet.inventoryArea.Character_InventoryChanged;
    bags = new Bag[3]; //0,1,2
    Instance.hat = null;
    Instance.jacket = null;
    Instance.trousers = null;
    Instance.shoes = null;
    Instance.sleepingBag = null;

    inventory.Clear();
    List<BaseItem.Type> keys = new List<BaseItem.Type>(countItemsInCategories.Keys);
    for (int i = 0; i < keys.Count; i++) {
      countItemsInCategories[keys[i]] = 0;
    }

    recipes.Clear();
    List<Recipe.Type> keysRec = new List<Recipe.Type>(countRecipesInCategories.Keys);
    for (int i = 0; i < keysRec.Count; i++) {
      countRecipesInCategories[keysRec[i]] = 0;
    }

  }

  /// <summary>
  /// Equips three pieces of starting gear with full durability and no odor, adds two starting items
  /// to the inventory and clears every quick slot.
  /// </summary>
  public void FillDefaultInventory() {
    Gear hat = (Gear)ItemDatabase.GetItem(296, 1);
    hat.actualDurability = hat.durabilityResistance;
    hat.OnChangeDurability();
    hat.actualOdor = 0;
    Gear jacket = (Gear)ItemDatabase.GetItem(297, 1);
    jacket.actualDurability = jacket.durabilityResistance;
    jacket.OnChangeDurability();
    jacket.actualOdor = 0;
    Gear trousers = (Gear)ItemDatabase.GetItem(298, 1);
    trousers.actualDurability = trousers.durabilityResistance;
    trousers.OnChangeDurability();
    trousers.actualOdor = 0;

    // The parameter path runs each piece's Equipe and moves whatever the slot held back to the
    // inventory.
    SetGear(hat, true);
    SetGear(jacket, true);
    SetGear(trousers, true);


    AddItemToInventory(ItemDatabase.GetItem(Consumable.SAZKARENTIER_ID, 1));
    AddItemToInventory(ItemDatabase.GetItem(GUILockManager.BOBBYPIN_ITEMID, 2));//pins

    // Clears the weapon slot, both usable slots and every consumable slot.
    Instance.QuickSlot_Equipe(null, QuickSlot.Type.Weapon);
    Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable);
    Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable, 1);
    for (int j = 0; j < Instance.quickSlot_Consumable.Length; j++) {
      Instance.QuickSlot_Equipe(null, QuickSlot.Type.Consumable, j);
    }

  }
  /// <summary>
  /// Grants the starting recipes by id; AddRecipe skips known ids, so running this on every scene-1
  /// entry adds no duplicates.
  /// </summary>
  public void FillDefaultRecipes() {
    AddRecipe(42);
    AddRecipe(31);
    AddRecipe(48);
    AddRecipe(44);
    AddRecipe(3);
    AddRecipe(4);
    AddRecipe(7);
    AddRecipe(8);
    AddRecipe(51);
    AddRecipe(52);
    AddRecipe(53);
    AddRecipe(36);
  }

  /// <summary>
  /// Scene 0 resets the whole character and hides it. Scene 1 adds the starting recipes, builds a
  /// default inventory unless a save was loaded, shows the character and HUD, raises
  /// OnCharacterCreated and starts the three periodic coroutines. Other scene ids do nothing here.
  /// </summary>
  public void Instance_OnSceneEntered(uint sceneID) {
    if (sceneID == 0) {
      GUIManager.GUIDecorate.Load();

      GUIManager.PermanentCloseAll();
      ChatManager.ChatActive(false);

      // Deactivating the GameObject stops Update and, in Unity, any running coroutines, so each
      // later scene-1 entry starts one chain of each coroutine.
      gameObject.SetActive(false);
      GUIManager.Instance.hudMainManager.lastSmellValue = -1;
      LoadDefaultChar();
      LoadDefaultSK();
      LoadDefaultInsiders();
      LoadDefaultKnownArchetypes();
      LoadDefaultBoolGlobalCondition();
      LoadDefaultHobos();
      isLoaded = false;
      // A new NumHolder also resets cash to 20 and crime to 0.
      numHolder = new NumHolder();
      GUIManager.Instance.hudParts.gameObject.SetActive(false);
      nearFires = new List<uint>();
    } else if (sceneID == 1) {//load city...
      GUIManager.PermanentCloseAll();
      NotificationManager.Instance.HideAll();
      BigNotificationManager.Instance.HideNow();
      FillDefaultRecipes();

      // Load sets isLoaded, so a loaded save keeps its own inventory, death items and numbers
      // here.
      if (!isLoaded) {
        deathItems.Clear();
        FillDefaultInventory();
        numHolder = new NumHolder();
        GUIManager.Instance.LoadGUI();
      }

      gameObject.SetActive(true);

      lastMinute = GameTime.getTime();
      HUDStatusManager.ActualizeAllParameters();
      GUIManager.Instance.hudParts.gameObject.SetActive(true);
      OnCharacterCreated();
      // Each coroutine waits its interval, does its work and starts itself again.
      StartCoroutine(AutoCheckParameters());
      StartCoroutine(AutoApplyingRepeatingEffects());
      StartCoroutine(AutoGearDegradation());
      HelpManager.SetPosition(null);
    }
  }

  /// <summary>
  /// Writes the character block that LoadChar reads back field for field; any change to the order
  /// or number of writes needs the same change in LoadChar.
  /// </summary>
  private void SaveChar(BinaryFormatter bf, FileStream stream) {
    BitWriter bw = new BitWriter();

    // Skills are written as a count, then per type: type, level, experience and mastery.
    bf.Serialize(stream, Enum.GetValues(typeof(Skill.Type)).Length);
    foreach (Skill.Type vals in Enum.GetValues(typeof(Skill.Type))) {
      Skill sk = GetSkill(vals);
      bf.Serialize(stream, vals);
      bf.Serialize(stream, sk.actualLvl);
      bf.Serialize(stream, sk.actualExp);
      bf.Serialize(stream, sk.actualMasteris);
    }

    // Each parameter is written with its type, then four ints for a ParameterRange (base, boost,
    // max, 0) or two for any other class, all cut to int.
    bf.Serialize(stream, Enum.GetValues(typeof(BaseParameter.Type)).Length);
    foreach (BaseParameter.Type vals in Enum.GetValues(typeof(BaseParameter.Type))) {
      BaseParameter bp = GetParameter(vals);
      bf.Serialize(stream, vals);
      if (bp.GetType() == typeof(ParameterRange)) {
        ParameterRange pr = (ParameterRange)bp;
        bf.Serialize(stream, (int)pr.baseValue);
        bf.Serialize(stream, (int)pr.boostValue);
        bf.Serialize(stream, (int)pr.actualMax);
        // Placeholder so range entries have four values; LoadChar reads it and does nothing with
        // it.
        bf.Serialize(stream, 0);
      } else {
        bf.Serialize(stream, (int)bp.baseValue);
        bf.Serialize(stream, (int)bp.boostValue);
      }
    }

    // The count excludes NOTHING, which the loop skips; each buff writes its effects with source,
    // level, extra text, addictive flag and remaining time cut to int.
    bf.Serialize(stream, Enum.GetValues(typeof(CharacterBuff.BuffType)).Length - 1);
    foreach (CharacterBuff.BuffType vals in Enum.GetValues(typeof(CharacterBuff.BuffType))) {
      if (vals == CharacterBuff.BuffType.NOTHING)
        continue;
      CharacterBuff buff = GetBuff(vals);
      bf.Serialize(stream, vals);

      bf.Serialize(stream, buff.effects.Count);
      for (int i = 0; i < buff.effects.Count; i++) {
        CharacterBuffEffect e = buff.effects[i];
        bf.Serialize(stream, e.mySourceType);
        bf.Serialize(stream, e.buffLvl);
        bf.Serialize(stream, e.otherInformation);
        bf.Serialize(stream, e.isAddictive);
        bf.Serialize(stream, (int)e.actualTime);
      }

    }

    //save BAGS
    bf.Serialize(stream, bags.Length);
    // An empty slot is written as id 0, which LoadChar turns back into null.
    for (int i = 0; i < bags.Length; i++) {
      if (bags[i] == null) {
        bf.Serialize(stream, (uint)0);
      } else {
        bf.Serialize(stream, bags[i].id);
      }
    }
    //save gears
    bf.Serialize(stream, hat != null);
    // Each piece is a presence bool followed, when true, by the value that WriteToBits returns;
    // one BitWriter is shared by all five calls.
    if (hat != null) {
      bf.Serialize(stream, hat.WriteToBits(bw));
    }
    bf.Serialize(stream, jacket != null);
    if (jacket != null) {
      bf.Serialize(stream, jacket.WriteToBits(bw));
    }
    bf.Serialize(stream, trousers != null);
    if (trousers != null) {
      bf.Serialize(stream, trousers.WriteToBits(bw));
    }
    bf.Serialize(stream, shoes != null);
    if (shoes != null) {
      bf.Serialize(stream, shoes.WriteToBits(bw));
    }
    bf.Serialize(stream, sleepingBag != null);
    if (sleepingBag != null) {
      bf.Serialize(stream, sleepingBag.WriteToBits(bw));
    }

    // Four padding bools, read back into the status1 to status4 locals by LoadChar.
    bf.Serialize(stream, false);
    bf.Serialize(stream, false);
    bf.Serialize(stream, false);
    bf.Serialize(stream, false);

    //save inventory
    bf.Serialize(stream, inventory.Count);
    // Inventory entries are saved one by one in list order through BaseItem.SaveItem.
    for (int i = 0; i < inventory.Count; i++) {
      BaseItem.SaveItem(inventory[i], bf, stream, false);
    }

    //save recepty
    bf.Serialize(stream, recipes.Count);
    // Only recipe ids are stored; LoadChar looks them up in RecipeDatabase.
    for (int i = 0; i < recipes.Count; i++) {
      bf.Serialize(stream, recipes[i].id);
    }


    //death count
    bf.Serialize(stream, true);
    // The true before the count tells LoadChar that a death count follows; with false there it
    // resets the count to 0.
    bf.Serialize(stream, actualCountDeaths);

    //save death list
    bf.Serialize(stream, true);
    // Death items sit behind the same kind of flag: number of archetypes, then per archetype its
    // key, its item count and each item.
    bf.Serialize(stream, deathItems.Count);
    foreach (var pair in deathItems) {
      bf.Serialize(stream, pair.Key);
      bf.Serialize(stream, pair.Value.Count);
      for (int j = 0; j < pair.Value.Count; j++) {
        BaseItem.SaveItem(pair.Value[j], bf, stream, false);
      }
    }


    // Three trailing bools, read back into status5 to status7.
    bf.Serialize(stream, false);
    bf.Serialize(stream, false);
    bf.Serialize(stream, false);
  }

  /// <summary>
  /// Writes a flag, the number of insiders and, per insider, its key, angry time, patience points,
  /// reputation and last shop seed, then four padding bools; LoadInsiders reads them in this order.
  /// </summary>
  private void SaveInsiders(BinaryFormatter bf, FileStream stream) {
    bf.Serialize(stream, true);
    bf.Serialize(stream, Props_Manager.Instance.allInsiders.Count);
    foreach (var inAct in Props_Manager.Instance.allInsiders) {
      bf.Serialize(stream, inAct.Key);
      bf.Serialize(stream, inAct.Value.myActiveConversation.angryTime);
      bf.Serialize(stream, inAct.Value.myActiveConversation.patiencePoints);
      bf.Serialize(stream, inAct.Value.myActiveConversation.reputation);
      bf.Serialize(stream, inAct.Value.myActiveConversation.lastShopSeed);

      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);

    }
  }


  /// <summary>
  /// Ukladani Charu prvniho, potom reputace, neco s knowledges
  /// </summary>
  /// <param name="bf"></param>
  /// <param name="stream"></param>
  public void Save(BinaryFormatter bf, FileStream stream) {
    // Writes the whole character state in a fixed order: character block, reputations, insiders,
    // knowledge, known archetypes, global bools, numbers, quick slots, permanent changes and
    // hobos. Load must read the same sequence, including each flag and padding bool.
    SaveChar(bf, stream);



    // Reputations are a count plus key/value pairs followed by three padding bools; Load reads
    // this block only from save version 0.23 on.
    bf.Serialize(stream, reputations.Count);
    foreach (var pair in reputations) {
      bf.Serialize(stream, pair.Key);
      bf.Serialize(stream, pair.Value);
    }
    bf.Serialize(stream, false);
    bf.Serialize(stream, false);
    bf.Serialize(stream, false);



    SaveInsiders(bf, stream);


    // From here each block starts with a true flag that Load checks before reading the block.
    bf.Serialize(stream, true);
    bf.Serialize(stream, streetKnowledges.Count);
    foreach (var sk in streetKnowledges) {
      bf.Serialize(stream, sk);
    }

    bf.Serialize(stream, true);
    bf.Serialize(stream, knownArchetypes.Count);
    foreach (var pair in knownArchetypes) {
      bf.Serialize(stream, pair.Key);
      bf.Serialize(stream, pair.Value);
    }

    bf.Serialize(stream, true);
    bf.Serialize(stream, boolGlobalCondition.Count);
    foreach (var pair in boolGlobalCondition) {
      bf.Serialize(stream, pair.Key);
      bf.Serialize(stream, pair.Value);
    }

    bf.Serialize(stream, true);
    // Numbers are stored as key and current value for every key in NumHolder.PossibleKeys.
    bf.Serialize(stream, NumHolder.PossibleKeys.Count);
    foreach (var key in NumHolder.PossibleKeys) {
      bf.Serialize(stream, key);
      bf.Serialize(stream, numHolder.GetNum(key));
    }


    // Lone placeholder, read by Load into bullShit3.
    bf.Serialize(stream, false);


    //equiped slots
    bf.Serialize(stream, true);
    // Quick slot ids in the order weapon, first usable, second usable, consumables, with -1 for an
    // empty slot; Load maps positions 0, 1, 2 and 3 onwards back in that order.
    List<int> slotIDs = new List<int>();
    if (Instance.quickSlot_Weapon.mySlot != null)
      slotIDs.Add((int)Instance.quickSlot_Weapon.mySlot.id);
    else
      slotIDs.Add(-1);

    if (Instance.quickSlot_Usable1.mySlot != null)
      slotIDs.Add((int)Instance.quickSlot_Usable1.mySlot.id);
    else
      slotIDs.Add(-1);

    if (Instance.quickSlot_Usable2.mySlot != null)
      slotIDs.Add((int)Instance.quickSlot_Usable2.mySlot.id);
    else
      slotIDs.Add(-1);

    for (int i = 0; i < Instance.quickSlot_Consumable.Length; i++) {
      if (Instance.quickSlot_Consumable[i].mySlot != null)
        slotIDs.Add((int)Instance.quickSlot_Consumable[i].mySlot.id);
      else
        slotIDs.Add(-1);
    }
    bf.Serialize(stream, slotIDs.Count);
    for (int i = 0; i < slotIDs.Count; i++) {
      bf.Serialize(stream, slotIDs[i]);
    }




    bf.Serialize(stream, true);
    // Permanent parameter changes as a count plus type/value pairs.
    bf.Serialize(stream, permanentParameterChanges.Count);
    foreach (var pair in permanentParameterChanges) {
      bf.Serialize(stream, pair.Key);
      bf.Serialize(stream, pair.Value);
    }



    // Flag that Load checks before calling LoadHobos.
    bf.Serialize(stream, true);
    SaveHobos(bf, stream);

    // Two closing bools, read by Load into bullShit4 and bullShit5.
    bf.Serialize(stream, true);
    bf.Serialize(stream, false);

  }
  /// <summary>
  /// Pridava perm zvyseni, nevi o tom, ze je umrelej...
  /// </summary>
  /// <param name="type"></param>
  /// <param name="_val"></param>
  /// <returns>O kolik se to zvysilo dohome</returns>
  public static float ChangePermanentParameter(BaseParameter.Type type, float _val) {
    // Adds _val to the stored offset for the type and returns how much was actually applied. A
    // first entry stores _val as it is; later ones are floored at -9, e.g. stored -5 plus -7 gives
    // -12, so -9 is stored and -7 + (-9) - (-12) = -4 is returned.
    if (Instance.permanentParameterChanges == null)
      Instance.permanentParameterChanges = new Dictionary<BaseParameter.Type, float>();
    if (!Instance.permanentParameterChanges.ContainsKey(type)) {
      Instance.permanentParameterChanges.Add(type, _val);
      return _val;
    } else {
      float endValue = Instance.permanentParameterChanges[type] + _val;
      if (endValue < -9) {
        Instance.permanentParameterChanges[type] = -9;
        return _val + Instance.permanentParameterChanges[type] - endValue;
      } else {
        Instance.permanentParameterChanges[type] = endValue;
        return _val;

      }
    }
  }


  /// <summary>
  /// Reads the block SaveChar wrote. Skills, parameters, buffs, the death count and death items go
  /// straight into the live objects; bags, gear, the sleeping bag, inventory and recipes come back
  /// through the out parameters for Load to apply.
  /// </summary>
  private void LoadChar(BinaryFormatter bf, FileStream stream, out Bag[] _bags, out Gear _hat, out Gear _jacket, out Gear _trousers, out Gear _shoes,
    out SleepingBag _sleep,out List<BaseItem> _inventory, out List<Recipe> _recipes, float versionSave) {
    int countSkill = (int)bf.Deserialize(stream);


    // Skills are applied only if the saved count matches the current number of skill types;
    // otherwise all saved values, four per skill, are read and dropped so the stream stays in
    // step.
    if (countSkill == Enum.GetValues(typeof(Skill.Type)).Length) {
      for (int i = 0; i < countSkill; i++) {
        Skill.Type type = (Skill.Type)bf.Deserialize(stream);
        GetSkill(type).Init(

          (int)bf.Deserialize(stream),
          (int)bf.Deserialize(stream),
          (int)bf.Deserialize(stream)
          );
      }
    } else {
      for (int i = 0; i < countSkill * 4; i++)
        bf.Deserialize(stream);
    }

    // The number of reads per entry follows the class of the current parameter object, four ints
    // for ParameterRange and two for ParameterNormal, so a save reads back correctly only while
    // each type keeps the same class.
    int countParameter = (int)bf.Deserialize(stream);
    for (int i = 0; i < countParameter; i++) {
      BaseParameter.Type type = (BaseParameter.Type)bf.Deserialize(stream);
      BaseParameter bp = GetParameter(type);
      if (bp.GetType() == typeof(ParameterRange)) {
        ParameterRange pr = (ParameterRange)bp;
        int blueV = (int)bf.Deserialize(stream);
        int greenV = (int)bf.Deserialize(stream);
        int actualM = (int)bf.Deserialize(stream);
        int actualMin = (int)bf.Deserialize(stream);
        pr.LoadValues(blueV, greenV, actualM);
      } else if (bp.GetType() == typeof(ParameterNormal)) {
        ParameterNormal pn = (ParameterNormal)bp;

        pn.LoadValues((int)bf.Deserialize(stream), (int)bf.Deserialize(stream));
      }
    }
    // Each saved buff is emptied first. Hideout effects go through CharacterBuff.AddEffect; the
    // others are appended directly, with their finalPercent summed into sumaPercent and singleton
    // sources recorded.
    int countBuff = (int)bf.Deserialize(stream);
    for (int i = 0; i < countBuff; i++) {
      CharacterBuff buff = GetBuff((CharacterBuff.BuffType)bf.Deserialize(stream));
      buff.effects.Clear();
      buff.actSingletonSources.Clear();
      buff.sumaPercent = 0;
      int countEffects = (int)bf.Deserialize(stream);
      for (int xx = 0; xx < countEffects; xx++) {
        CharacterBuffEffect ef = CharacterBuffEffect.Load(
          buff.buffType,
          (CharacterBuffEffect.SourceType)bf.Deserialize(stream),
          (CharacterBuff.Level)bf.Deserialize(stream),
          (string)bf.Deserialize(stream),
          (bool)bf.Deserialize(stream),
          (int)bf.Deserialize(stream));
        if (buff.buffType == CharacterBuff.BuffType.Hideout) {
          CharacterBuff.AddEffect(ef, false, false);
        } else {
          buff.effects.Add(ef);
          buff.sumaPercent += ef.finalPercent;
          if (ef.isSingleton)
            buff.actSingletonSources.Add(ef.mySourceType);
        }
      }

    }

    // Bag ids of 0 stay null; other ids become fresh items from ItemDatabase.
    int actualCount = (int)bf.Deserialize(stream);
    _bags = new Bag[actualCount];
    for (int i = 0; i < actualCount; i++) {
      uint bagItemID = (uint)bf.Deserialize(stream);
      if (bagItemID != 0) {
        _bags[i] = (Bag)ItemDatabase.GetItem(bagItemID);
      }
    }

    // Presence bools are read in SaveChar's order: hat, jacket, trousers, shoes, sleeping bag.
    bool hasHat = (bool)bf.Deserialize(stream);
    _hat = null;
    if (hasHat) {
      uint itemBits = (uint)bf.Deserialize(stream);
      _hat = Gear.ReadFromBits(itemBits);
    }
    bool hasJacket = (bool)bf.Deserialize(stream);
    _jacket = null;
    if (hasJacket) {
      uint itemBits = (uint)bf.Deserialize(stream);
      _jacket = Gear.ReadFromBits(itemBits);
    }
    bool hasTrousers = (bool)bf.Deserialize(stream);
    _trousers = null;
    if (hasTrousers) {
      uint itemBits = (uint)bf.Deserialize(stream);
      _trousers = Gear.ReadFromBits(itemBits);
    }
    bool hasShoes = (bool)bf.Deserialize(stream);
    _shoes = null;
    if (hasShoes) {
      uint itemBits = (uint)bf.Deserialize(stream);
      _shoes = Gear.ReadFromBits(itemBits);
    }
    bool hasSleepBag = (bool)bf.Deserialize(stream);
    _sleep = null;
    if (hasSleepBag) {
      uint itemBits = (uint)bf.Deserialize(stream);
      _sleep = SleepingBag.ReadFromBits(itemBits);
    }
    // Padding bools from SaveChar; their values are not used.
    bool status1 = (bool)bf.Deserialize(stream);
    bool status2 = (bool)bf.Deserialize(stream);
    bool status3 = (bool)bf.Deserialize(stream);
    bool status4 = (bool)bf.Deserialize(stream);

    // Each inventory entry is rebuilt by BaseItem.LoadItem, which receives the save version.
    _inventory = new List<BaseItem>();
    int countItems = (int)bf.Deserialize(stream);
    for (int i = 0; i < countItems; i++) {
      _inventory.Add(BaseItem.LoadItem(bf, stream, versionSave, false));
    }

    int countRecipes = (int)bf.Deserialize(stream);
    _recipes = new List<Recipe>();
    for (int i = 0; i < countRecipes; i++) {
      Recipe rec = RecipeDatabase.GetRecipe((uint)bf.Deserialize(stream));
      _recipes.Add(rec);
    }


    //death count
    bool hasDeathcount = (bool)bf.Deserialize(stream);
    // Without the flag the count falls back to 0; the death list below is cleared in the same
    // case.
    if (hasDeathcount) {
      actualCountDeaths = (int)bf.Deserialize(stream);
    } else {
      actualCountDeaths = 0;
    }
    //death list
    bool hasDeathlist = (bool)bf.Deserialize(stream);
    // Archetypes are added with Dictionary.Add, so a key repeated in the stream would throw.
    if (hasDeathlist) {
      deathItems.Clear();
      int count = (int)bf.Deserialize(stream);
      for (int i = 0; i < count; i++) {
        List<BaseItem> items = new List<BaseItem>();
        NPCAttributes.Archetype key = (NPCAttributes.Archetype)bf.Deserialize(stream);
        int countPerKey = (int)bf.Deserialize(stream);
        for (int j = 0; j < countPerKey; j++) {
          items.Add((BaseItem.LoadItem(bf, stream, versionSave, false)));
        }
        deathItems.Add(key, items);
      }
    } else {
      deathItems.Clear();
    }

    bool status5 = (bool)bf.Deserialize(stream);
    bool status6 = (bool)bf.Deserialize(stream);
    bool status7 = (bool)bf.Deserialize(stream);





  }

  public static void ChangeLight() {
  }
  /// <summary>
  /// True when the inventory holds at least one item with ITEM_LIGHTID.
  /// </summary>
  public static bool HasLight() {
    return Character.HasItem(ITEM_LIGHTID) > 0;
  }
  /// <summary>
  /// True in debug mode; otherwise the map item has to be in the inventory.
  /// </summary>
  public static bool HasMap() {
    if (IsDebug)
      return true;
    return Character.HasItem(GUIMapManager.ITEM_MAPID) > 0;
  }

  /// <summary>
  /// Restores each insider's conversation state from SaveInsiders' block. Saves older than 0.14
  /// lack the shop seed and padding, so the seed starts at -3. Entries for insiders that do not
  /// exist are read and skipped.
  /// </summary>
  private void LoadInsiders(BinaryFormatter bf, FileStream stream, float saveVersion) {
    bool isInsiders = (bool)bf.Deserialize(stream);
    if (isInsiders) {
      int count = (int)bf.Deserialize(stream);
      for (int i = 0; i < count; i++) {
        string key = (string)bf.Deserialize(stream);
        int value1 = (int)bf.Deserialize(stream);
        int value2 = (int)bf.Deserialize(stream);
        int value3 = (int)bf.Deserialize(stream);
        int value4 = -3; // hodnota, ktera fakticky nemuze nikdy byt ve skutecnosti ve hre. tudiz abych vedel, jestli uz je seed tam ulozen. protoze jestli nena je to nov nacet stare verze...
        if (saveVersion >= 0.14f) {
          value4 = (int)bf.Deserialize(stream);
          bool trash1 = (bool)bf.Deserialize(stream);
          bool trash2 = (bool)bf.Deserialize(stream);
          bool trash3 = (bool)bf.Deserialize(stream);
          bool trash4 = (bool)bf.Deserialize(stream);
        }
        // Seed resolution: -3 (no saved seed) and -2 become the archetype default, -1 for
        // random-shop archetypes and -2 otherwise; -1 or any saved seed for an archetype that is
        // not random-shop becomes -2. So a saved 1234 is kept only for a random-shop archetype.
        if (Props_Manager.Instance.allInsiders.ContainsKey(key)) {
          //defaultni nacteni starey verze
          if (value4 == -3) {
            value4 = GetDefaultShopSeed(Props_Manager.Instance.allInsiders[key].Archetype());
          } else if (value4 == -2) {
            value4 = GetDefaultShopSeed(Props_Manager.Instance.allInsiders[key].Archetype());
          } else if (value4 >= -1 && !IsRandomShopNPC(Props_Manager.Instance.allInsiders[key].Archetype())) {
            value4 = -2;
          }
          // Arguments follow the save order: angry time, patience points, reputation, shop seed.
          Props_Manager.Instance.allInsiders[key].myActiveConversation = new ConversationActive(Props_Manager.Instance.allInsiders[key], value1, value2, value3, value4);
        }
      }
    }

  }


  /// <summary>
  /// Restores a save. LoadChar fills the live state and returns the items, then the remaining
  /// blocks are read in Save's order. Afterwards bags, gear and capacity are reapplied, inventory
  /// and recipes are re-inserted through the normal add paths, the GUI is rebuilt and quick slots
  /// are rebound by GUI slot id. A save with zero health ends in Die.
  /// </summary>
  public void Load(BinaryFormatter bf, FileStream stream, float saveVersion) {
    isLoaded = true;
    Bag[] bags;
    Gear hat;
    Gear jacket;
    Gear trousers;
    Gear shoes;
    SleepingBag sleep;
    List<BaseItem> inven;
    List<Recipe> recepty;


    LoadChar(bf, stream, out bags, out hat, out jacket, out trousers, out shoes, out sleep, out inven, out recepty, saveVersion);
    // Saves before 0.23 have no reputation block. Only archetypes already in reputations are
    // updated; others are read and skipped.
    if (saveVersion >= 0.23f) {
      int countReputations = (int)bf.Deserialize(stream);
      for (int i = 0; i < countReputations; i++) {
        NPCAttributes.Archetype key = (NPCAttributes.Archetype)bf.Deserialize(stream);
        int count = (int)bf.Deserialize(stream);
        if (reputations.ContainsKey(key)) {
          reputations[key] = count;
        }
      }
      // The three padding bools after the reputations.
      bf.Deserialize(stream);
      bf.Deserialize(stream);
      bf.Deserialize(stream);
    }
    LoadInsiders(bf, stream, saveVersion);


    bool isSK = (bool)bf.Deserialize(stream);
    if (isSK) {
      int count = (int)bf.Deserialize(stream);
      streetKnowledges.Clear();
      for (int i = 0; i < count; i++) {
        // Knowledge is rebuilt through AddSK so StreetKnowledgeManager.OnAddSK runs for each key,
        // with notification and the parameter change turned off.
        Character.AddSK((string)bf.Deserialize(stream), false, false);
      }
    }
    bool isKnownArchetypes = (bool)bf.Deserialize(stream);
    if (isKnownArchetypes) {
      int count = (int)bf.Deserialize(stream);
      for (int i = 0; i < count; i++) {
        NPCAttributes.Archetype arch = (NPCAttributes.Archetype)bf.Deserialize(stream);
        bool value = (bool)bf.Deserialize(stream);
        // The indexer adds archetypes missing from the table instead of throwing.
        knownArchetypes[arch] = value;
      }
    }
    bool isBoolGlobCon = (bool)bf.Deserialize(stream);
    if (isBoolGlobCon) {
      int count = (int)bf.Deserialize(stream);
      for (int i = 0; i < count; i++) {
        string key = (string)bf.Deserialize(stream);
        bool value = (bool)bf.Deserialize(stream);
        // Keys not listed in keys.txt are added here as well.
        boolGlobalCondition[key] = value;
      }
    }
    bool isNums = (bool)bf.Deserialize(stream);
    if (isNums) {
      int count = (int)bf.Deserialize(stream);
      for (int i = 0; i < count; i++) {
        string key = (string)bf.Deserialize(stream);
        int value = (int)bf.Deserialize(stream);
        // Unknown keys are logged and skipped by SetNum.
        numHolder.SetNum(key, value, false);
      }
    }

    // Matches the lone false that Save writes before the quick slot block.
    bool bullShit3 = (bool)bf.Deserialize(stream);
    List<int> idOfSlots = new List<int>();
    bool isQuickSlots = (bool)bf.Deserialize(stream);
    if (isQuickSlots) {
      int count = (int)bf.Deserialize(stream);
      for (int i = 0; i < count; i++) {
        idOfSlots.Add((int)bf.Deserialize(stream));
      }
    }

    // Without the block the table starts empty.
    bool isPermanentEffects = (bool)bf.Deserialize(stream);
    if (isPermanentEffects) {
      int count = (int)bf.Deserialize(stream);
      permanentParameterChanges = new Dictionary<BaseParameter.Type, float>();

      for (int i = 0; i < count; i++) {
        permanentParameterChanges.Add((BaseParameter.Type)bf.Deserialize(stream), (float)bf.Deserialize(stream));
      }
    } else {
      permanentParameterChanges = new Dictionary<BaseParameter.Type, float>();
    }


    // LoadHobos only updates entries already in dictionaryOfHobos.
    bool isHobos = (bool)bf.Deserialize(stream);
    if (isHobos) {
      LoadHobos(bf, stream, saveVersion);
    }





    // The two closing bools written at the end of Save.
    bool bullShit4 = (bool)bf.Deserialize(stream);
    bool bullShit5 = (bool)bf.Deserialize(stream);

    stamina.OnChangeValue(false);
    health.OnChangeValue(false);
    food.OnChangeValue(false);
    morale.OnChangeValue(false);
    freshness.OnChangeValue(false);
    warm.OnChangeValue(false);
    wet.OnChangeValue(false);
    illness.OnChangeValue(false);
    toxicity.OnChangeValue(false);
    alcohol.OnChangeValue(false);
    greatneed.OnChangeValue(false);
    smell.OnChangeValue(false);

    // Weight is rebuilt from zero as the inventory is re-added below.
    actualWeight = 0;

    // The local bags array from LoadChar shadows the field, hence this.bags further down. AddBag
    // gets wasAlreadyDeleted true so it takes nothing from the inventory, and -1 so each bag goes
    // into the first free slot.
    for (int i = 0; i < bags.Length; i++) {
      if (bags[i] != null) {
        AddBag(bags[i].id, true, -1);
      }
    }

    // The no-parameter path assigns the slots and flags the pieces' parameter changes as applied
    // without running Equipe; parameter values have just been read from the save.
    SetGear(hat, false);
    SetGear(jacket, false);
    SetGear(trousers, false);
    SetGear(shoes, false);
    // Capacity is rebuilt as 10 plus every bag's capacity and every gear piece's extra capacity;
    // the reload also discards what AddBag added above, so nothing is counted twice.
    capacity.LoadValues(10, 0);
    float addCapacity = 0;
    for (int i = 0; i < this.bags.Length; i++) {
      if (this.bags[i] != null) {
        addCapacity += this.bags[i].capacity;
      }
    }
    if (this.hat != null) {
      addCapacity += this.hat.GetExtraCapacity();
    }
    if (this.jacket != null) {
      addCapacity += this.jacket.GetExtraCapacity();
    }
    if (this.trousers != null) {
      addCapacity += this.trousers.GetExtraCapacity();
    }
    if (this.shoes != null) {
      addCapacity += this.shoes.GetExtraCapacity();
    }
    capacity.ChangeBaseValue(addCapacity);

    // Detaches the inventory area's handler and rebuilds the block sizes with every BaseItem.Type
    // before the loaded items are re-added; LoadGUI below rebuilds the view.
    Character.InventoryChanged -= GUIManager.GUISheet.inventoryArea.Character_InventoryChanged;
    countItemsInCategories.Clear();
    foreach (var vals in Enum.GetValues(typeof(BaseItem.Type))) {
      countItemsInCategories.Add((BaseItem.Type)vals, 0);
    }
    for (int i = 0; i < inven.Count; i++) {
      AddItemToInventory(inven[i]);
    }
    // A saved sleeping bag returns to the inventory, not to the sleepingBag field.
    if (sleep != null) {
      AddItemToInventory(sleep);
    }

    // The recipe handler is detached while recipes are re-inserted and attached again afterwards.
    Character.RecipesChanged -= GUIManager.GUISheet.craftingArea.Character_RecipesChanged;
    countRecipesInCategories.Clear();
    foreach (var vals in Enum.GetValues(typeof(Recipe.Type))) {
      countRecipesInCategories.Add((Recipe.Type)vals, 0);
    }
    for (int i = 0; i < recepty.Count; i++) {
      AddRecipe(recepty[i], false);
    }

    Character.RecipesChanged += GUIManager.GUISheet.craftingArea.Character_RecipesChanged;

    GUIManager.Instance.LoadGUI();

    //nacitani hotslots
    if (isQuickSlots) {
      // Quick slot ids refer to GUI inventory slots, so they are bound only after LoadGUI; -1 or
      // an id past the current slot count clears the slot. Position 0 is the weapon, 1 and 2 are
      // the usable slots, and 3 onwards is consumable j - 3.
      if (idOfSlots[0] != -1 && idOfSlots[0] < GUIManager.GUISheet.inventoryArea.allSlots.Count) {
        Instance.QuickSlot_Equipe(GUIManager.GUISheet.inventoryArea.allSlots[idOfSlots[0]], QuickSlot.Type.Weapon);
      } else {
        Instance.QuickSlot_Equipe(null, QuickSlot.Type.Weapon);
      }
      if (idOfSlots[1] != -1 && idOfSlots[1] < GUIManager.GUISheet.inventoryArea.allSlots.Count) {
        Instance.QuickSlot_Equipe(GUIManager.GUISheet.inventoryArea.allSlots[idOfSlots[1]], QuickSlot.Type.Usable);
      } else {
        Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable);
      }
      if (idOfSlots[2] != -1 && idOfSlots[2] < GUIManager.GUISheet.inventoryArea.allSlots.Count) {
        Instance.QuickSlot_Equipe(GUIManager.GUISheet.inventoryArea.allSlots[idOfSlots[2]], QuickSlot.Type.Usable, 1);
      } else {
        Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable, 1);
      }
      for (int j = 3; j < idOfSlots.Count; j++) {
        if (idOfSlots[j] != -1 && idOfSlots[j] < GUIManager.GUISheet.inventoryArea.allSlots.Count) {
          Instance.QuickSlot_Equipe(GUIManager.GUISheet.inventoryArea.allSlots[idOfSlots[j]], QuickSlot.Type.Consumable, j - 3);
        } else {
          Instance.QuickSlot_Equipe(null, QuickSlot.Type.Consumable, j - 3);
        }
      }
    } else {
      Instance.QuickSlot_Equipe(null, QuickSlot.Type.Weapon);
      Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable);
      Instance.QuickSlot_Equipe(null, QuickSlot.Type.Usable, 1);
      for (int j = 0; j < Instance.quickSlot_Consumable.Length; j++) {
        Instance.QuickSlot_Equipe(null, QuickSlot.Type.Consumable, j);
      }
    }
    // A character saved with zero health dies again on load; the count is lowered first because
    // Die raises it, so the saved count stays the same.
    if (Instance.health.GetValue() == 0) {
      actualCountDeaths--;
      Die();
    }
  }

  /// <summary>
  /// Per-frame tick: an addiction update once per new game minute, buffs, weather effects and
  /// stamina.
  /// </summary>
  private void Update() {
    if (!isAwake)
      return;

    if (lastMinute != GameTime.getTime()) {
      ActualizeAddictionEveryGM();
    }
    lastMinute = GameTime.getTime();

    ActualizeBuffs();
    AutoCheckParametersUpdate();
    // Adds the configured stamina rate for standing, running or walking, times deltaTime. While
    // overweight the standing and walking rates are skipped; the running rate still applies.
    if (GUIManager.fpsScript.IsStanding) {
      if (!isOverWeighted) {
        stamina.ChangeBaseValue(GameConfiguration.goldenConfig.character.staminaChangeFor1RS_Stay * Time.deltaTime);
      }
    } else if (GUIManager.fpsScript.Running) {
      stamina.ChangeBaseValue(GameConfiguration.goldenConfig.character.staminaChangeFor1RS_Running * Time.deltaTime);
    } else {
      if (!isOverWeighted) {
        stamina.ChangeBaseValue(GameConfiguration.goldenConfig.character.staminaChangeFor1RS_Walking * Time.deltaTime);
      }
    }
  }

  /// <summary>
  /// Falls back to the Hobo_Drax entry for an archetype not in the table.
  /// </summary>
  public static HoboNPCData GetHoboData(NPCAttributes.Archetype archetype) {
    HoboNPCData value;
    if (Instance.dictionaryOfHobos.TryGetValue(archetype, out value)) {
      return value;
    }
    return Instance.dictionaryOfHobos[NPCAttributes.Archetype.Hobo_Drax];
  }

  /// <summary>
  /// Replaces the table with fresh data for the three hobo archetypes; GetHoboData's fallback needs
  /// the Hobo_Drax entry to be present.
  /// </summary>
  public void LoadDefaultHobos() {
    foreach (var pair in dictionaryOfHobos) {
      pair.Value.archetype = NPCAttributes.Archetype.NPC_F_Asertivni;
    }
    dictionaryOfHobos.Clear();
    dictionaryOfHobos.Add(NPCAttributes.Archetype.Hobo_Drax, new HoboNPCData(NPCAttributes.Archetype.Hobo_Drax));
    dictionaryOfHobos.Add(NPCAttributes.Archetype.Hobo_Rejsek, new HoboNPCData(NPCAttributes.Archetype.Hobo_Rejsek));
    dictionaryOfHobos.Add(NPCAttributes.Archetype.Hobo_Monty, new HoboNPCData(NPCAttributes.Archetype.Hobo_Monty));
  }

  /// <summary>
  /// Reads entries in SaveHobos' order (archetype, patience points, shop seed, angry time,
  /// reputation, four padding bools) and copies patience, seed and angry time into the existing
  /// entry; an archetype missing from dictionaryOfHobos makes the indexer throw.
  /// </summary>
  public void LoadHobos(BinaryFormatter bf, FileStream stream, float saveVersion = 0f) {
    int hobosCount = (int)bf.Deserialize(stream);
    for (int i = 0; i < hobosCount; i++) {
      NPCAttributes.Archetype key = (NPCAttributes.Archetype)bf.Deserialize(stream);
      int val_pationcePoints = (int)bf.Deserialize(stream);
      int val_lastShopSeed = (int)bf.Deserialize(stream);
      int val_angryTime = (int)bf.Deserialize(stream);
      int val_reputation = (int)bf.Deserialize(stream);
      bool bullshit1 = (bool)bf.Deserialize(stream);
      bool bullshit2 = (bool)bf.Deserialize(stream);
      bool bullshit3 = (bool)bf.Deserialize(stream);
      bool bullshit4 = (bool)bf.Deserialize(stream);
      HoboNPCData data = dictionaryOfHobos[key];
      data.lastShopSeed = val_lastShopSeed;
      data.patiencePoints = val_pationcePoints;
      data.angryTime = val_angryTime;
    }
  }
  /// <summary>
  /// The key written is each entry's archetype field, which LoadHobos uses to find the entry again.
  /// </summary>
  private void SaveHobos(BinaryFormatter bf, FileStream stream) {
    bf.Serialize(stream, dictionaryOfHobos.Count);
    foreach (var pair in dictionaryOfHobos) {
      bf.Serialize(stream, pair.Value.archetype);
      bf.Serialize(stream, pair.Value.patiencePoints);
      bf.Serialize(stream, pair.Value.lastShopSeed);
      bf.Serialize(stream, pair.Value.angryTime);
      bf.Serialize(stream, pair.Value.reputation);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
      bf.Serialize(stream, false);
    }
  }

  #region Charakter Karater

  /// <summary>
  /// True when actualWeight exceeds the capacity value; equal weight does not count as overweight.
  /// </summary>
  public bool isOverWeighted {
    get { return Instance.actualWeight > Instance.capacity.GetValue(); }
    set { }
  }

  #endregion Charakter Karater

  #region Skills

  private void InitCharSkills() {
    skills = new List<Skill>();
    foreach (Skill.Type vals in Enum.GetValues(typeof(Skill.Type))) {
      skills.Add(CharacterDatabase.GetSkill(vals));
    }
  }

  /// <summary>
  /// Level 1, no experience and mastery -1 for each skill, in the same argument order LoadChar uses
  /// for saved values.
  /// </summary>
  public void LoadDefaultCharSkills() {
    foreach (Skill.Type vals in Enum.GetValues(typeof(Skill.Type))) {
      GetSkill(vals).Init(1, 0, -1);
    }
  }

  /// <summary>
  /// Linear search; null when the character does not exist yet or no skill has the type.
  /// </summary>
  public static Skill GetSkill(Skill.Type typ) {
    if (Instance == null)
      return null;
    for (int i = 0; i < Instance.skills.Count; i++) {
      if (Instance.skills[i].type == typ) {
        return Instance.skills[i];
      }
    }
    return null;
  }

  #endregion Skills

  #region Addictions

  /// <summary>
  /// Builds the five addictions, each with one repeatable morale effect of its own value type.
  /// </summary>
  public void InitCharAddictions() {
    addictionAlcohol = new CharacterAddiction(CharacterAddiction.TypeAddiction.Alcohol,
      new List<CharacterStatus.Effect>() {
      new CharacterStatus.Effect(BaseParameter.Type.Morale, CharacterStatus.Effect.ReapeatTime.Repeatable, CharacterStatus.Effect.ValueType.addictionAlcohol_moraleRepeatable)
    });
    addictionCigarettes = new CharacterAddiction(CharacterAddiction.TypeAddiction.Cigarettes,
      new List<CharacterStatus.Effect>() {
      new CharacterStatus.Effect(BaseParameter.Type.Morale, CharacterStatus.Effect.ReapeatTime.Repeatable, CharacterStatus.Effect.ValueType.addictionCigarettes_moraleRepeatable)
    });
    addictionCroissant = new CharacterAddiction(CharacterAddiction.TypeAddiction.Croissant,
      new List<CharacterStatus.Effect>() {
      new CharacterStatus.Effect(BaseParameter.Type.Morale, CharacterStatus.Effect.ReapeatTime.Repeatable, CharacterStatus.Effect.ValueType.addictionCroissant_moraleRepeatable)
    });
    addictionDrugs = new CharacterAddiction(CharacterAddiction.TypeAddiction.Drugs,
      new List<CharacterStatus.Effect>() {
      new CharacterStatus.Effect(BaseParameter.Type.Morale, CharacterStatus.Effect.ReapeatTime.Repeatable, CharacterStatus.Effect.ValueType.addictionDrugs_moraleRepeatable)
    });
    addictionTroll = new CharacterAddiction(CharacterAddiction.TypeAddiction.Troll,
      new List<CharacterStatus.Effect>() {
      new CharacterStatus.Effect(BaseParameter.Type.Morale, CharacterStatus.Effect.ReapeatTime.Repeatable, CharacterStatus.Effect.ValueType.addictionTroll_moraleRepeatable)
    });
  }

  public void LoadDefaultCharAddictions() {
    addictionAlcohol.LoadAddiction(0);
    addictionCigarettes.LoadAddiction(0);
    addictionCroissant.LoadAddiction(0);
    addictionDrugs.LoadAddiction(0);
    addictionTroll.LoadAddiction(0);
  }

  public void ActualizeAddictionEveryGM() {
    addictionAlcohol.UpdateEveryGM();
    addictionCigarettes.UpdateEveryGM();
    addictionCroissant.UpdateEveryGM();
    addictionDrugs.UpdateEveryGM();
    addictionTroll.UpdateEveryGM();
  }

  /// <summary>
  /// NOTHING maps to null; an unlisted type is logged and also gives null.
  /// </summary>
  public CharacterAddiction GetAddiciton(CharacterAddiction.TypeAddiction typeAddiction) {
    switch (typeAddiction) {
      case CharacterAddiction.TypeAddiction.NOTHING:
        return null;
      case CharacterAddiction.TypeAddiction.Alcohol:
        return addictionAlcohol;
      case CharacterAddiction.TypeAddiction.Drugs:
        return addictionDrugs;
      case CharacterAddiction.TypeAddiction.Croissant:
        return addictionCroissant;
      case CharacterAddiction.TypeAddiction.Cigarettes:
        return addictionCigarettes;
      case CharacterAddiction.TypeAddiction.Troll:
        return addictionTroll;
    }
    Debug.LogError("zavislost typu:" + typeAddiction + " neexistuje.");
    return null;
  }

  /// <summary>
  /// True only in the Addict or Abuse phase; NOTHING never counts.
  /// </summary>
  public static bool IsAddictOnItem(CharacterAddiction.TypeAddiction _typeAddiction) {
    if (_typeAddiction == CharacterAddiction.TypeAddiction.NOTHING)
      return false;
    if (Instance.GetAddiciton(_typeAddiction).actualPhase == CharacterAddiction.Phase.Addict || Instance.GetAddiciton(_typeAddiction).actualPhase == CharacterAddiction.Phase.Abuse) {
      return true;
    }
    return false;
  }

  #endregion Addictions

  #region Parameters

  /// <summary>
  /// Maps a parameter type to the character's live object; gives null with no character, or for an
  /// unlisted type, which is also logged. SaveChar and LoadChar call GetType on the result for
  /// every BaseParameter.Type, so each type needs a case here.
  /// </summary>
  public static BaseParameter GetParameter(BaseParameter.Type parameter) {
    if (Instance != null) {
      switch (parameter) {
        case BaseParameter.Type.Health:
          return Instance.health;
        case BaseParameter.Type.Food:
          return Instance.food;
        case BaseParameter.Type.Morale:
          return Instance.morale;
        case BaseParameter.Type.Freshness:
          return Instance.freshness;

        case BaseParameter.Type.Warm:
          return Instance.warm;
        case BaseParameter.Type.Wet:
          return Instance.wet;
        case BaseParameter.Type.Illness:
          return Instance.illness;
        case BaseParameter.Type.Toxicity:
          return Instance.toxicity;
        case BaseParameter.Type.Alcohol:
          return Instance.alcohol;
        case BaseParameter.Type.Greatneed:
          return Instance.greatneed;
        case BaseParameter.Type.Smell:
          return Instance.smell;
        case BaseParameter.Type.SmellResistance:
          return Instance.smellResistance;
        case BaseParameter.Type.WetResistance:
          return Instance.wetResistance;
        case BaseParameter.Type.WarmResistance:
          return Instance.warmResistance;
        case BaseParameter.Type.ToxicityResistance:
          return Instance.toxicityResistance;
        case BaseParameter.Type.Immunity:
          return Instance.immunity;
        case BaseParameter.Type.Attack:
          return Instance.attack;
        case BaseParameter.Type.Defense:
          return Instance.defense;
        case BaseParameter.Type.Charism:
          return Instance.charism;
        case BaseParameter.Type.Stamina:
          return Instance.stamina;
        case BaseParameter.Type.Capacity:
          return Instance.capacity;
        case BaseParameter.Type.GearSmell:
          return Instance.gearSmell;
        default:
          Debug.LogError("nenajity zadny parametr, tady by tonemelo nikdy dojit kdyz jo tak volejte DOKTORA! " + parameter.ToString());
          return null;
      }
    }
    return null;
  }

  /// <summary>
  /// The same six primaries whose max drops by 10 on each respawn.
  /// </summary>
  public static BaseParameter.Type[] GetPrimaryParameterTypes() {
    return new BaseParameter.Type[] {
      BaseParameter.Type.Health,
      BaseParameter.Type.Freshness,
      BaseParameter.Type.Food,
      BaseParameter.Type.Morale,
      BaseParameter.Type.Warm,
      BaseParameter.Type.Wet
    };
  }

  public static BaseParameter.Type[] GetSecondaryPameterTypes() {
    return new BaseParameter.Type[] {
      BaseParameter.Type.Smell,
      BaseParameter.Type.Illness,
      BaseParameter.Type.Toxicity,
      BaseParameter.Type.Alcohol,
      BaseParameter.Type.Greatneed
    };
  }

  /// <summary>
  /// The casts assume CharacterDatabase returns the class listed for each type; a mismatch throws
  /// InvalidCastException.
  /// </summary>
  private void InitCharParameters() {
    health = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Health);
    food = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Food);
    morale = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Morale);
    freshness = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Freshness);
    warm = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Warm);
    wet = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Wet);
    illness = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Illness);
    toxicity = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Toxicity);
    alcohol = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Alcohol);
    greatneed = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Greatneed);
    smell = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Smell);
    gearSmell = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.GearSmell);

    wetResistance = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.WetResistance);
    warmResistance = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.WarmResistance);
    toxicityResistance = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.ToxicityResistance);
    smellResistance = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.SmellResistance);

    immunity = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.Immunity);
    attack = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.Attack);
    defense = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.Defense);
    charism = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.Charism);
    capacity = (ParameterNormal)CharacterDatabase.GetParameter(BaseParameter.Type.Capacity);
    stamina = (ParameterRange)CharacterDatabase.GetParameter(BaseParameter.Type.Stamina);

  }

  /// <summary>
  /// Resets the normal parameters to 10, stamina to 100 of 100, the secondary ranges to 0 of 100
  /// and gear smell to 0 of 400. The primaries are set to 100 of 100 and permanent changes cleared
  /// only when countDeaths is 0; otherwise each permanent offset is added to its parameter's
  /// baseValue.
  /// </summary>
  private void LoadDefaultCharParameters(int countDeaths) {

    smellResistance.LoadValues(10, 0);
    wetResistance.LoadValues(10, 0);
    warmResistance.LoadValues(10, 0);
    toxicityResistance.LoadValues(10, 0);
    immunity.LoadValues(10, 0);
    attack.LoadValues(10, 0);
    defense.LoadValues(10, 0);
    charism.LoadValues(10, 0);
    capacity.LoadValues(10, 0);
    stamina.LoadValues(100, 0, 100);


    if (countDeaths == 0) {
      health.LoadValues(100, 0, 100);
      food.LoadValues(100, 0, 100);
      morale.LoadValues(100, 0, 100);
      freshness.LoadValues(100, 0, 100);
      warm.LoadValues(100, 0, 100);
      wet.LoadValues(100, 0, 100);
      permanentParameterChanges = new Dictionary<BaseParameter.Type, float>();
    } else {
      foreach (var pair in permanentParameterChanges) {
        GetParameter(pair.Key).baseValue += pair.Value;
      }
    }

    illness.LoadValues(0, 0, 100);
    toxicity.LoadValues(0, 0, 100);
    alcohol.LoadValues(0, 0, 100);
    greatneed.LoadValues(0, 0, 100);
    smell.LoadValues(0, 0, 100);
    gearSmell.LoadValues(0, 0, 400);
    // A quarter of gear smell's max, 400 / 4 = 100: the odor a single gear piece can reach before
    // ApplyGearDegradation and UseShrapnel pass it over.
    Gear.SMELL_POTENTIAL = gearSmell.GetActualMax() / 4f;
  }
  #endregion Parameters

  #region Buffs

  /// <summary>
  /// Updates each buff's effects every frame, then turns the active percentages into parameter
  /// changes per second of frame time. Confidence and raging are updated but change no parameter
  /// here; warming is read by the warmth check.
  /// </summary>
  public void ActualizeBuffs() {

    healingBuff.UpdateBuffEffects();
    faithBuff.UpdateBuffEffects();
    confidenceBuff.UpdateBuffEffects();
    cureBuff.UpdateBuffEffects();
    deodorBuff.UpdateBuffEffects();
    warmingBuff.UpdateBuffEffects();
    ragingBuff.UpdateBuffEffects();
    hideoutBuff.UpdateBuffEffects();
    // Healing, faith, cure and deodor apply only while their sumaPercent is non-zero; the change
    // is the configured per-interval value times actualSumaPercent times deltaTime.
    if (healingBuff.sumaPercent != 0)
      health.ChangeBaseValue(GameConfiguration.goldenConfig.character.buffHealingForInterval * healingBuff.actualSumaPercent * Time.deltaTime);
    if (faithBuff.sumaPercent != 0)
      morale.ChangeBaseValue(GameConfiguration.goldenConfig.character.buffFaithForInterval * faithBuff.actualSumaPercent * Time.deltaTime);
    if (cureBuff.sumaPercent != 0)
      illness.ChangeBaseValue(GameConfiguration.goldenConfig.character.buffCureForInterval * cureBuff.actualSumaPercent * Time.deltaTime);
    if (deodorBuff.sumaPercent != 0)
      smell.ChangeBaseValue(GameConfiguration.goldenConfig.character.buffDeodorForInterval * deodorBuff.actualSumaPercent * Time.deltaTime);
    // Hideout regeneration uses a percent per parameter: a bonus of 50 gives half the base rate,
    // e.g. 0.5 * buffHealingForInterval * deltaTime of health. Only health, illness and morale are
    // handled.
    if (hideoutBuff.sumaPercent != 0) {
      foreach (var bonus in hideoutBuff.HO_behaviour_Regeneration) {
        switch (bonus.Key) {
          case BaseParameter.Type.Health:
            health.ChangeBaseValue(GameConfiguration.goldenConfig.character.buffHealingForInterval * (bonus.Value / 100f) * Time.deltaTime);
            break;
          case BaseParameter.Type.Illness:
            illness.ChangeBaseValue(GameConfiguration.goldenConfig.character.buffCureForInterval * (bonus.Value / 100f) * Time.deltaTime);
            break;
          case BaseParameter.Type.Morale:
            morale.ChangeBaseValue(GameConfiguration.goldenConfig.character.buffFaithForInterval * (bonus.Value / 100f) * Time.deltaTime);
            break;
          default:
            break;
        }
      }

    }

  }
  #endregion Buffs

  #region Auto Functions

  /// <summary>
  /// Per-frame weather check, skipped for an immortal player or while inside a locker. Warmth drops
  /// when warm resistance is below the default for the temperature and rises when above; rain adds
  /// wetness away from fire; the warmth HUD icon is swapped.
  /// </summary>
  private void AutoCheckParametersUpdate() {
    if (!SteamP2PManager.activeManager.LocalPlayer.IsImmortal() && NetSyncManagerLocker.myInside == null) {
      // Fraction of one check interval covered by this frame; summed over one interval it reaches
      // 1, e.g. with an interval of 10 a 0.02 frame gives 0.002.
      float temp = ((float)1) / GameConfiguration.goldenConfig.character.intervalCheckParameters_RS * Time.deltaTime;

      //teplota ********************
      temperatureInCelsius = MainManager.config.temperatureType == MainManager.TemperatureType.Celsius ? GameSettings.Temperature : Mathf.RoundToInt((GameSettings.Temperature - 32) / 1.8f);

      // Fahrenheit settings are converted as (F - 32) / 1.8 rounded, so 50 becomes 10. diffWR is
      // how far warm resistance lies above (positive) or below the default for that temperature.
      float defWR = GameConfiguration.GetDefaultWarmResistance(temperatureInCelsius);
      float diffWR = warmResistance.GetValue() - defWR;
      // Inside the save zone, temperature leaves warmth alone.
      if (Mathf.Abs(diffWR) > GameConfiguration.goldenConfig.warmSaveZone) {
        //ena se to bude menit o percento u ktery se hodnoty v tabulce lisi o vic jak "savezone" scitany nebo odecitany po kazdej AutoCheckParameters
        float change;
        // At or below the default, warmth drops at full rate unless warming and hideout buffs,
        // summed and clamped to 1, cancel part of it: 0.3 + 0.2 leaves -0.5. A nearby fire stops
        // the drop unless sleeping or pooping.
        bool isWarming = diffWR <= 0;
        if (isWarming) {
          if (nearFires.Count == 0 || inSleep || inPoop) {
            change = -1f * (1 - Mathf.Clamp(warmingBuff.actualSumaPercent + hideoutBuff.actualSumaPercent, 0, 1));
          } else {
            change = 0f;
          }
        } else {
          //teplota okoli return by mela vzdy vratit hodnotu 1
          change = 1;
        }
        // Warming is skipped while wet is at stage 1.
        if (!((change > 0) && (wet.actualStage == 1))) {
          // The curve gives the time to cross the full range for this difference. Per interval
          // warmth changes by change * interval / warmChange of its max, e.g. 10 / 200 = 5
          // percent, so the range is crossed in warmChange of the interval's time unit.
          float warmChange = GameConfiguration.Instance.graphTimeTofreeze.Evaluate((int)diffWR);

          float changeHistory = ((change * GameConfiguration.goldenConfig.character.intervalCheckParameters_RS) / warmChange);
          warm.ChangeBaseValue(temp * changeHistory * warm.GetMax());

        }

      }

      // Rain wets only away from fire (or while sleeping or pooping) and not while hidden, scaled
      // by 1 - wetResistance / 100, so a resistance of 30 lets 70 percent through.
      if (nearFires.Count == 0 || inSleep || inPoop) {
        float rainPercentage = 0;
        if (SteamP2PManager.activeManager.LocalPlayer != null) {
          rainPercentage = (SteamP2PManager.activeManager.LocalPlayer.Controller.isHidden) ? 0 : LuxDynamicWeather.instance.Rainfall;
        }
        wet.ChangeBaseValue(temp * GameConfiguration.config.character.wetChange_Percent * rainPercentage * (1 - (wetResistance.GetValue() / 100f)));
        
        
        //if stage 1 wet than takes warm
        if (wet.actualStage == 1) {
          // Wet stage 1 also changes warmth by the configured per-interval amount.
          warm.ChangeBaseValue(temp * GameConfiguration.goldenConfig.character.warm_InWetStage1);
        }
      }
      // At or below 0 degrees with warm at stage 1 the super-freezing icon is shown; otherwise the
      // WarmStage1 status icon is set back.
      if (temperatureInCelsius <= 0 && warm.actualStage == 1) {
        HUDStatusManager.Instance.hudStatuses[BaseParameter.Type.Warm].iconImg.sprite = SpriteDatabase.Instance.spriteSuperFreezing;
      } else {
        HUDStatusManager.Instance.hudStatuses[BaseParameter.Type.Warm].iconImg.sprite = CharacterDatabase.GetStatus(CharacterStatus.Type.WarmStage1).icon;
      }
    }
  }
  /// <summary>
  /// Every check interval, unless immortal: food, morale and freshness (not while sleeping) change
  /// by fixed config amounts, illness by the stage amount over immunity, toxicity and alcohol
  /// scaled by toxicity resistance, smell scaled by gear smell, and each addiction advances.
  /// </summary>
  private IEnumerator AutoCheckParameters() {
    yield return new WaitForSeconds(GameConfiguration.goldenConfig.character.intervalCheckParameters_RS);
    if (!SteamP2PManager.activeManager.LocalPlayer.IsImmortal()) {
      food.ChangeBaseValue(GameConfiguration.config.character.foodChange_Percent);
      float illChangeForPercent = IsActiveStatus(CharacterStatus.Type.WarmStage1) ? GameConfiguration.goldenConfig.character.illness_InWarmStage1 : GameConfiguration.goldenConfig.character.illness_InWarmStage0;
      // The warm-stage-1 amount applies while the WarmStage1 status is active; dividing by
      // immunity means the default immunity of 10 gives a tenth of it.
      illness.ChangeBaseValue(illChangeForPercent * (1f / immunity.GetValue()));

      // Scaled by toxicityResistance / 100, so the default of 10 gives a tenth of the configured
      // change.
      toxicity.ChangeBaseValue(GameConfiguration.config.character.toxicityChange_Percent * (toxicityResistance.GetValue() / 100f));
      alcohol.ChangeBaseValue(GameConfiguration.config.character.alcoholChange_Percent * (toxicityResistance.GetValue() / 100f));
      if (!inSleep) {
        freshness.ChangeBaseValue(GameConfiguration.config.character.freshnessChange_Percent);
      }
      morale.ChangeBaseValue(GameConfiguration.config.character.moraleChange_Percent);
      smell.ChangeBaseValue(GameConfiguration.goldenConfig.character.changeSmell_Percent * (gearSmell.GetPercent() / 100f));

      addictionAlcohol.UpdateForInterval();
      addictionCigarettes.UpdateForInterval();
      addictionCroissant.UpdateForInterval();
      addictionDrugs.UpdateForInterval();
      addictionTroll.UpdateForInterval();
    }
    // Starts a fresh coroutine instead of looping, so each run waits one full interval before the
    // next.
    StartCoroutine(AutoCheckParameters());
  }


  /// <summary>
  /// Applies every collected repeating effect once per interval unless immortal, then starts itself
  /// again.
  /// </summary>
  private IEnumerator AutoApplyingRepeatingEffects() {
    yield return new WaitForSeconds(GameConfiguration.goldenConfig.character.intervalCheckRepeatingEffects_RS);
    if (!SteamP2PManager.activeManager.LocalPlayer.IsImmortal()) {
      for (int j = 0; j < repeatingEffects.Count; j++) {
        repeatingEffects[j].Apply();
      }
    }
    StartCoroutine(AutoApplyingRepeatingEffects());
  }
  /// <summary>
  /// Soils one random gear piece per degradation interval through ApplyGearDegradation, then starts
  /// itself again.
  /// </summary>
  private IEnumerator AutoGearDegradation() {
    yield return new WaitForSeconds(GameConfiguration.goldenConfig.character.intervalGearDegradation_RS);
    ApplyGearDegradation();
    StartCoroutine(AutoGearDegradation());
  }
  #endregion Auto Functions

  #region Statuses
  /// <summary>
  /// Both setters write baseValue directly instead of going through ChangeBaseValue.
  /// </summary>
  public static void changeWarmth(float value) {
    Instance.warm.baseValue = value;
  }

  public static void changeWet(float value) {
    Instance.wet.baseValue = value;
  }

  public static bool IsActiveStatus(CharacterStatus.Type typestatus) {
    if (Instance.statuses.Exists(x => x.type == typestatus)) {
      return true;
    }
    return false;
  }

  public static string GetStatusName(CharacterStatus.Type statusType) {
    return CharacterDatabase.GetStatus(statusType).title;
  }

  /// <summary>
  /// Returns the active status object of that type, the one AddStatus stored, or null.
  /// </summary>
  internal static CharacterStatus GetStatus(CharacterStatus.Type influencedStatus) {
    foreach (var status in Instance.statuses) {
      if (status.type == influencedStatus)
        return status;
    }
    return null;
  }
  #endregion Statuses

  #region Buffs

  /// <summary>
  /// Takes the shared buff objects from CharacterDatabase and builds a local NOTHING buff with
  /// empty texts, so GetBuff has an object to return for NOTHING.
  /// </summary>
  private void InitCharBuffs() {

    healingBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Healing);
    faithBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Faith);
    confidenceBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Confidence);
    cureBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Cure);
    warmingBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Warming);
    deodorBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Deodor);
    ragingBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Raging);
    hideoutBuff = CharacterDatabase.GetBuff(CharacterBuff.BuffType.Hideout);

    NOTHINGBuff = new CharacterBuff(CharacterBuff.BuffType.NOTHING, string.Empty, string.Empty);

  }

  /// <summary>
  /// Empties every buff, NOTHING included, by loading an empty effect list.
  /// </summary>
  private void LoadDefaultCharBuffs() {
    healingBuff.LoadBuff(new List<CharacterBuffEffect>());
    faithBuff.LoadBuff(new List<CharacterBuffEffect>());
    confidenceBuff.LoadBuff(new List<CharacterBuffEffect>());
    cureBuff.LoadBuff(new List<CharacterBuffEffect>());
    warmingBuff.LoadBuff(new List<CharacterBuffEffect>());
    deodorBuff.LoadBuff(new List<CharacterBuffEffect>());
    ragingBuff.LoadBuff(new List<CharacterBuffEffect>());
    hideoutBuff.LoadBuff(new List<CharacterBuffEffect>());
    NOTHINGBuff.LoadBuff(new List<CharacterBuffEffect>());
  }

  /// <summary>
  /// Maps a buff type to the character's object; unlisted types are logged and give null. SaveChar
  /// and LoadChar read .effects from the result, so each saved buff type needs a case.
  /// </summary>
  public static CharacterBuff GetBuff(CharacterBuff.BuffType buffType) {
    switch (buffType) {
      case CharacterBuff.BuffType.Healing:
        return Instance.healingBuff;
      case CharacterBuff.BuffType.Faith:
        return Instance.faithBuff;
      case CharacterBuff.BuffType.Confidence:
        return Instance.confidenceBuff;
      case CharacterBuff.BuffType.Cure:
        return Instance.cureBuff;
      case CharacterBuff.BuffType.Deodor:
        return Instance.deodorBuff;
      case CharacterBuff.BuffType.Warming:
        return Instance.warmingBuff;
      case CharacterBuff.BuffType.Raging:
        return Instance.ragingBuff;
      case CharacterBuff.BuffType.Hideout:
        return Instance.hideoutBuff;
      case CharacterBuff.BuffType.NOTHING:
        return Instance.NOTHINGBuff;
      default:
        Debug.LogError("buff nenalezen " + buffType);
        return null;
    }
  }


  #endregion Buffs

  #region StatusesAndEffects

  /// <summary>
  /// Refuses and logs a status that is already active; otherwise applies the status's effects first
  /// and then records it.
  /// </summary>
  public static void AddStatus(CharacterStatus.Type _statusType) {
    if (IsActiveStatus(_statusType)) {
      Debug.LogError("ERR100 - Pozor, nekdo chce zapnout stav ktery uz davno ma zapnuty!! jedna se o " + _statusType);
      return;
    }
    CharacterStatus state = CharacterDatabase.GetStatus(_statusType);
    AddEffects(state.effects);
    Instance.statuses.Add(state);
  }

  /// <summary>
  /// Repeatable effects are queued for the repeating coroutine; Infinite ones apply once now and
  /// stay until DeleteEffects unapplies them; other repeat kinds are ignored.
  /// </summary>
  public static void AddEffects(List<CharacterStatus.Effect> effs) {

    for (int i = 0; i < effs.Count; i++) {
      CharacterStatus.Effect e = effs[i];
      switch (e.repeatTime) {
        case CharacterStatus.Effect.ReapeatTime.Repeatable:
          Instance.repeatingEffects.Add(e);
          break;
        case CharacterStatus.Effect.ReapeatTime.Infinite:
          e.Apply();
          break;
        default:
          break;
      }
    }
  }
  /// <summary>
  /// Mirror of AddEffects: queued effects are removed from the queue by reference, Infinite ones
  /// are unapplied.
  /// </summary>
  public static void DeleteEffects(List<CharacterStatus.Effect> effs) {
    for (int i = 0; i < effs.Count; i++) {
      CharacterStatus.Effect e = effs[i];
      switch (e.repeatTime) {
        case CharacterStatus.Effect.ReapeatTime.Repeatable:
          Instance.repeatingEffects.Remove(e);
          break;
        case CharacterStatus.Effect.ReapeatTime.Infinite:
          e.Unapply();
          break;
        default:
          break;
      }
    }
  }

  /// <summary>
  /// Does nothing when the status is not active.
  /// </summary>
  public static void DeleteStatus(CharacterStatus.Type _statusType) {
    if (!IsActiveStatus(_statusType)) {
      return;
    }
    CharacterStatus state = GetStatus(_statusType);
    DeleteEffects(state.effects);
    Instance.statuses.Remove(state);
  }
  #endregion StatusesAndEffects

  #region Inventory

  public static List<BaseItem> Inventory {
    get {
      return Instance.inventory;
    }
  }

  /// <summary>
  /// Consumes one item by id. A restore item is refused with a notice while its parameter's max is
  /// already 100, before anything leaves the inventory.
  /// </summary>
  public static void ConsumeItem(uint itemID) {
    if (restoreItems.ContainsKey(itemID)) {
      BaseParameter.Type type = restoreItems[itemID];
      ParameterRange par = (ParameterRange)GetParameter(type);
      if (par.actualMax == 100) {
        BigNotificationManager.ShowText("BigNotif_YouHaveAlreadyMax100_" + par.type.ToString(), StringsManager.Get("BigNotif_YouHaveAlreadyMax100"));
        return;
      }
    }

    // The item object is taken before removal, from the last entry with this id, and then passed
    // on to the Consumable overload.
    Consumable itemConsumable = (Consumable)GetOneItemFromInventoryById(itemID);
    bool wasDeleted;
    RemoveItem(itemID, 1, true, out wasDeleted);
    Character.ConsumeItem(itemConsumable);
  }

  /// <summary>
  /// Three cases: the SAZKARENTIER_ID item opens its GUI; a restore item raises its parameter's max
  /// by 10 capped at 100, so 95 becomes 100; any other consumable is used, and id 17 also gives an
  /// item 63.
  /// </summary>
  public static void ConsumeItem(Consumable consItem) {
    AudioEffects.instance.PlayUISound(AudioHashDatabase.HashClicked);
    if (consItem.id == Consumable.SAZKARENTIER_ID) {
      GUIManager.CreateGUIDraretroRentier();
    } else if (restoreItems.ContainsKey(consItem.id)) {
      BaseParameter.Type type = restoreItems[consItem.id];
      ParameterRange par = (ParameterRange)GetParameter(type);
      par.actualMax = Mathf.Clamp(par.actualMax + 10, 0, 100);
      BigNotificationManager.ShowText("BigNotif_Respawn_MaxRestore_" + type.ToString(), StringsManager.Get("BigNotif_Respawn_MaxRestore_1") + " " + SpriteDatabase.GetGreenText(par.title) + " " + StringsManager.Get("BigNotif_Respawn_MaxRestore_2") + SpriteDatabase.GetGreenText(" +10"));
    } else {
      if (consItem.id == 17) {
        BaseItem item = ItemDatabase.GetItem(63, 1);
        NotificationManager.RecieveItem(item);
        Character.AddItemToInventory(item);
      }
      consItem.Use();
    }
  }

  /// <summary>
  /// Total stock across all inventory entries with this id, 0 when none.
  /// </summary>
  public static int HasItem(uint itemId) {
    int sum = 0;
    List<BaseItem> items = GetAllItemsFromInventoryById(itemId);
    if (items.Count == 0) {
      return sum;
    } else {

      if (items[0].type == BaseItem.Type.Gear || items[0].type == BaseItem.Type.SleepingBag) {
        for (int i = 0; i < items.Count; i++) {
          sum += items[i].actualStockCount;
        }
      } else {

        for (int i = 0; i < items.Count; i++) {
          sum += items[i].actualStockCount;
        }
      }
    }
    return sum;
  }

  public static int GetCountOfItemFromInventory(uint id) {
    int count = 0;
    for (int i = 0; i < Inventory.Count; i++) {
      if (Inventory[i].id == id) {
        count += Inventory[i].actualStockCount;
      }
    }
    return count;
  }

  /// <summary>
  /// Adds the configured odor to one randomly chosen equipped piece whose odor is still below
  /// SMELL_POTENTIAL; does nothing when every piece is at or past it.
  /// </summary>
  private void ApplyGearDegradation() {
    List<Gear> gears = new List<Gear>();
    if (Instance.hat != null && Instance.hat.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.hat);
    if (Instance.jacket != null && Instance.jacket.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.jacket);
    if (Instance.trousers != null && Instance.trousers.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.trousers);
    if (Instance.shoes != null && Instance.shoes.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.shoes);

    if (gears.Count == 0)
      return;

    int randomGear = UnityEngine.Random.Range(0, gears.Count);
    gears[randomGear].ChangeSmell(GameConfiguration.goldenConfig.character.gearChangeSmell_Point);
  }

  /// <summary>
  /// Equips a bag created fresh from ItemDatabase. With a preferred slot it goes there, swapping
  /// out any bag already in it; without one it takes the first free slot or replaces the first
  /// equipped bag whose capacity is not larger. Capacity follows each swap, and a bag that comes
  /// off goes to the inventory.
  /// </summary>
  public static void AddBag(uint itemID, bool wasAlreadyDeleted, int preferedSlotID) {
    Bag bagToAdd = (Bag)ItemDatabase.GetItem(itemID, 1);
    if (bagToAdd == null) {
      Debug.LogError("Pozor chces pridat BAG ktery je NULL");
      return;
    }
    bagToAdd.actualStockCount = 1;
    if (preferedSlotID != -1) {
      // Incoming slot ids are offset by 4 from bag indices, so 4 maps to bags[0] and 6 to bags[2].
      preferedSlotID -= 4;
      if (Instance.bags[preferedSlotID] == null) {
        Instance.bags[preferedSlotID] = bagToAdd;
        Instance.capacity.ChangeBaseValue(bagToAdd.capacity);


        // wasAlreadyDeleted false means the bag still sits in the inventory, so one is removed
        // from there.
        if (!wasAlreadyDeleted) {
          bool wasDeleted;
          RemoveItem(bagToAdd.id, 1, true, out wasDeleted);
        }
        GUIManager.GUISheet.gearArea.Load();
        return;
      } else {
        // Occupied preferred slot: the old bag's capacity is swapped for the new one's and the old
        // bag goes into the inventory.
        Bag bagEq = Instance.bags[preferedSlotID];
        Instance.capacity.ChangeBaseValue(-bagEq.capacity);
        Instance.capacity.ChangeBaseValue(bagToAdd.capacity);
        Instance.bags[preferedSlotID] = bagToAdd;


        if (!wasAlreadyDeleted) {
          bool wasDeleted;
          RemoveItem(bagToAdd.id, 1, true, out wasDeleted);
        }
        AddItemToInventory(bagEq);
        GUIManager.GUISheet.gearArea.Load();
        return;
      }

    } else {
      for (int i = 0; i < Instance.bags.Length; i++) {
        if (Instance.bags[i] == null) {
          Instance.bags[i] = bagToAdd;
          Instance.capacity.ChangeBaseValue(bagToAdd.capacity);


          if (!wasAlreadyDeleted) {
            bool wasDeleted;
            RemoveItem(bagToAdd.id, 1, true, out wasDeleted);
          }
          GUIManager.GUISheet.gearArea.Load();
          return;
        }
      }
      // All slots full: takes the first bag, in slot order, whose capacity is at most the new
      // bag's. With capacities 10, 15, 20 and a new bag of 12 that is slot 0.
      Bag minBag = bagToAdd;
      int minBagIndex = -1;
      for (int i = 0; i < Instance.bags.Length; i++) {
        if (Instance.bags[i].capacity <= minBag.capacity) {
          minBagIndex = i;
          minBag = Instance.bags[i];
          GUIManager.GUISheet.gearArea.Load();
          break;
        }
      }
      // When no such bag is found, or the one found has the same id, nothing is swapped, and a bag
      // already taken out of the inventory is put back.
      if (minBag.id == bagToAdd.id) {
        if (wasAlreadyDeleted) {
          Character.AddItemToInventory(bagToAdd, true);
        }
      } else {
        Instance.capacity.ChangeBaseValue(-minBag.capacity);
        Instance.capacity.ChangeBaseValue(bagToAdd.capacity);
        Instance.bags[minBagIndex] = bagToAdd;


        if (!wasAlreadyDeleted) {
          bool wasDeleted;
          RemoveItem(bagToAdd.id, 1, true, out wasDeleted);
        }
        AddItemToInventory(minBag);
      }
      GUIManager.GUISheet.gearArea.Load();
      return;
    }
  }

  public static bool AddItemToInventory(BaseItem item) {
    return AddItemToInventory(item, true);
  }

  /// <summary>
  /// Non-stockable items become one entry per unit, each a clone with count 1; stockable items top
  /// up the last stack with the same id and spill into new stacks of up to maxStockCount. With
  /// wantAddWeight, weight grows by weight times the incoming stock count. Null gives false.
  /// </summary>
  public static bool AddItemToInventory(BaseItem item, bool wantAddWeight) {
    if (item == null) {
      return false;
    }
    if (IsEnoughPlaceForItem(item)) {
      if (!item.isStockable) {
        for (int i = 0; i < item.actualStockCount; i++) {
          BaseItem toAdd = item.Clone(true);
          toAdd.actualStockCount = 1;
          InsertToInventoryAndClassify(toAdd);
        }
      } else {
        // New stacks come from ItemDatabase and copy only npcSource from the incoming item.
        List<int> idsOfItems = GetItemIndexFromInventoryById(item.id);
        if (idsOfItems.Count == 0) {
          int countItems = item.actualStockCount;
          // Ceiling division: 12 items with a max of 5 give (12 + 4) / 5 = 3 stacks of 5, 5 and 2.
          int newCountStacks = (countItems + item.maxStockCount - 1) / item.maxStockCount;
          for (int i = 0; i < newCountStacks; i++) {

            int newValue = Mathf.Min(countItems, item.maxStockCount);
            BaseItem newItem = ItemDatabase.GetItem(item.id, newValue);
            newItem.npcSource = item.npcSource;
            InsertToInventoryAndClassify(newItem);
            countItems -= item.maxStockCount;
          }
        } else {
          // Only the last stack is topped up, which keeps every earlier stack of this id full;
          // RemoveItem relies on that layout.
          int count = Inventory[idsOfItems[idsOfItems.Count - 1]].actualStockCount;
          if (count + item.actualStockCount <= item.maxStockCount) {
            Inventory[idsOfItems[idsOfItems.Count - 1]].actualStockCount += item.actualStockCount;
            RaiseInventoryChangedEvent(InventoryChangeAction.Update, (uint)idsOfItems[idsOfItems.Count - 1]);
          } else {
            // Overflow: a last stack of 3 with max 5 plus 4 incoming gives 3 + 4 - 5 = 2, so the
            // last stack becomes 5 and one new stack of 2 follows.
            int countItems = count + item.actualStockCount - item.maxStockCount;
            Inventory[idsOfItems[idsOfItems.Count - 1]].actualStockCount = item.maxStockCount;
            RaiseInventoryChangedEvent(InventoryChangeAction.Update, (uint)idsOfItems[idsOfItems.Count - 1]);
            int newCountStacks = (countItems + item.maxStockCount - 1) / item.maxStockCount;
            for (int i = 0; i < newCountStacks; i++) {

              int newValue = Mathf.Min(countItems, item.maxStockCount);
              BaseItem newItem = ItemDatabase.GetItem(item.id, newValue);
              newItem.npcSource = item.npcSource;
              InsertToInventoryAndClassify(newItem);
              countItems -= item.maxStockCount;
            }

          }


        }
      }
      if (wantAddWeight) {
        Instance.actualWeight += item.weight * item.actualStockCount;
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Inserts at the end of the item's type block and sorts that block by id. With order Gear, Bag,
  /// Consumable and block sizes 2, 1, 3, a consumable starts at fromIndex 3 and goes in at 6, and
  /// the block then spans 3 to 6.
  /// </summary>
  private static void InsertToInventoryAndClassify(BaseItem item) {
    int i1 = Instance.InventoryTypeOrder.IndexOf(item.type);
    int fromIndex = 0;
    for (int i = 0; i < i1; i++) {
      fromIndex += Instance.countItemsInCategories[Instance.InventoryTypeOrder[i]];
    }

    int insertIndex = fromIndex + Instance.countItemsInCategories[Instance.InventoryTypeOrder[i1]];
    Instance.countItemsInCategories[Instance.InventoryTypeOrder[i1]]++;
    Inventory.Insert(insertIndex, item);

    // Sorting only the block's range leaves other blocks untouched; the Add event then reports the
    // last position holding this id.
    BubbleSortInventory(fromIndex, insertIndex);
    RaiseInventoryChangedEvent(InventoryChangeAction.Add, (uint)GetLastItemIndexFromInventoryById(item.id));

  }

  /// <summary>
  /// Bubble sort of inventory[from..to] inclusive by id; to equal to from means one element and
  /// nothing to do. The strict comparison keeps equal ids in order, so stacks of one id stay in
  /// fill order.
  /// </summary>
  private static void BubbleSortInventory(int from, int to) {
    if (to - from == 0)
      return;
    int count = to - from;
    for (int i = 0; i < count; i++) {
      for (int j = 0; j < count - i; j++) {
        if (Inventory[from + j + 1].id < Inventory[from + j].id) {
          BaseItem item = Inventory[from + j + 1];
          Inventory[from + j + 1] = Inventory[from + j];
          Inventory[from + j] = item;
        }
      }
    }
  }

  private static void BubbleSort(ref List<BaseItem> items, int from, int to) {
    if (to - from == 0)
      return;
    int count = to - from;
    for (int i = 0; i < count; i++) {
      for (int j = 0; j < count - i; j++) {
        if (items[from + j + 1].id < items[from + j].id) {
          BaseItem item = items[from + j + 1];
          items[from + j + 1] = items[from + j];
          items[from + j] = item;
        }
      }
    }
  }
  /// <summary>
  /// Vraci indexy itemu, ktere se nepodarilo pridat
  /// </summary>
  /// <param name="items"></param>
  /// <returns></returns>
  internal static List<int> AddItemToInventory(BaseItem[] items) {
    // Returns indexes of array items that were not added; null entries are skipped and not
    // reported.
    List<int> result = new List<int>();
    for (int i = 0; i < items.Length; i++) {
      BaseItem item = items[i];
      if (item == null)
        continue;
      if (!AddItemToInventory(item)) {
        result.Add(i);
      }
    }
    return result;
  }

  /// <summary>
  /// If some equipped piece can still take odor, smell rises by the instant amount and one random
  /// such piece gains the small or big shrapnel odor; otherwise health changes by the shrapnel
  /// amount. Either way the matching animation plays on the slot.
  /// </summary>
  public static void UseShrapnel(GUIRubbinSlot _slot, bool isBig) {
    List<Gear> gears = new List<Gear>();
    if (Instance.hat != null && Instance.hat.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.hat);
    if (Instance.jacket != null && Instance.jacket.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.jacket);
    if (Instance.trousers != null && Instance.trousers.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.trousers);
    if (Instance.shoes != null && Instance.shoes.actualOdor < Gear.SMELL_POTENTIAL) gears.Add(Instance.shoes);

    if (gears.Count != 0) {
      Instance.smell.ChangeBaseValue(GameConfiguration.goldenConfig.bin.InstantSmell);
      AudioEffects.instance.PlayUISound(AudioHashDatabase.HashBinSmell);
      int randomGear = UnityEngine.Random.Range(0, gears.Count);
      gears[randomGear].ChangeSmell(isBig ? GameConfiguration.goldenConfig.bin.BigShrapnel_Smell : GameConfiguration.goldenConfig.bin.Shrapnel_Smell);
      GUIManager.GUIRubBin.ShowAnimation(RubbishBin.TypeShrapnel.Smell, _slot, isBig);
    } else {
      AudioEffects.instance.PlayUISound(AudioHashDatabase.HashBinHit);
      Instance.health.ChangeBaseValue(isBig ? GameConfiguration.goldenConfig.bin.BigShrapnel_Health : GameConfiguration.goldenConfig.bin.Shrapnel_Health);
      GUIManager.GUIRubBin.ShowAnimation(RubbishBin.TypeShrapnel.Health, _slot, isBig);
    }
  }

  /// <summary>
  /// The entry leaves the inventory with isPermanentRemove true, so its weight is subtracted, and
  /// it is equipped through the parameter path without wantAddWeight.
  /// </summary>
  public static void SetGear(uint _index) {
    Gear item = (Gear)Instance.inventory[(int)_index];
    RemoveItemByIndex(_index, 1, true);
    SetGear(item, true);
  }

  /// <summary>
  /// Any category other than hat, jacket or trousers goes to the shoes slot. wantAddWeight adds the
  /// piece's weight to actualWeight in either path.
  /// </summary>
  public static void SetGear(Gear item, bool wantUseParameters, bool wantAddWeight = false) {
    if (item == null) {
      return;
    }
    // Path used by Load: assigns the slot, marks the piece equipped and flags its parameter
    // changes applied, without Equipe and without touching the previous occupant.
    if (!wantUseParameters) {
      switch (item.category) {
        case Gear.Category.Hat:
          Instance.hat = item;
          break;
        case Gear.Category.Jacket:
          Instance.jacket = item;
          break;
        case Gear.Category.Trousers:
          Instance.trousers = item;
          break;
        default:
          Instance.shoes = item;
          break;
      }
      item.isEquiped = true;
      if (wantAddWeight)
        Instance.actualWeight += item.weight;

      for (int i = 0; i < item.parameterChanges.Count; i++) {
        item.parameterChanges[i].isApply = true;
      }
    } else {
      if (GUIManager.isGUIActive)
        AudioEffects.instance.PlayUISound(AudioHashDatabase.HashEquip);
      Gear eqItem;
      switch (item.category) {
        case Gear.Category.Hat:
          eqItem = Instance.hat;
          break;
        case Gear.Category.Jacket:
          eqItem = Instance.jacket;
          break;
        case Gear.Category.Trousers:
          eqItem = Instance.trousers;
          break;
        default:
          eqItem = Instance.shoes;
          break;
      }
      // The parameter path first unequips the current piece of that category back into the
      // inventory, then runs Equipe on the new one.
      if (eqItem != null) {
        DeleteGear(eqItem, true);
      }
      item.Equipe();
      switch (item.category) {
        case Gear.Category.Hat:
          Instance.hat = item;
          break;
        case Gear.Category.Jacket:
          Instance.jacket = item;
          break;
        case Gear.Category.Trousers:
          Instance.trousers = item;
          break;
        default:
          Instance.shoes = item;
          break;
      }
      if (wantAddWeight)
        Instance.actualWeight += item.weight;
    }
    GUIManager.GUISheet.invmanager.inventoryGearArea.Load();
  }

  /// <summary>
  /// Removes the bag's capacity, optionally returns it to the inventory and empties the slot;
  /// _index is a bags index, not the offset slot id that AddBag takes.
  /// </summary>
  internal static void DeleteBag(uint _index, bool addAutomaticallyToInventory) {
    Bag item = Instance.bags[_index];
    Instance.capacity.ChangeBaseValue(-item.capacity);
    if (addAutomaticallyToInventory) {
      Character.AddItemToInventory(item, true);
    }
    Instance.bags[_index] = null;
    GUIManager.GUISheet.invmanager.inventoryGearArea.Load();
  }

  /// <summary>
  /// Empties the slot for the gear's category, runs Unequipe and optionally returns the piece to
  /// the inventory with its weight.
  /// </summary>
  public static void DeleteGear(Gear item, bool automaticallyAddToInventory) {
    switch (item.category) {
      case Gear.Category.Hat:
        Instance.hat = null;
        break;
      case Gear.Category.Jacket:
        Instance.jacket = null;
        break;
      case Gear.Category.Trousers:
        Instance.trousers = null;
        break;
      default:
        Instance.shoes = null;
        break;
    }
    item.Unequipe();
    if (GUIManager.isGUIActive)
      AudioEffects.instance.PlayUISound(AudioHashDatabase.HashUnequip);
    if (automaticallyAddToInventory) {
      AddItemToInventory(item, true);
    }
    GUIManager.GUISheet.invmanager.inventoryGearArea.Load();
  }

  /// <summary>
  /// Returns the last inventory entry with this id, or null; RemoveItem and ConsumeItem act on that
  /// entry.
  /// </summary>
  internal static BaseItem GetOneItemFromInventoryById(uint itemID) {
    BaseItem actualItem = null;
    for (int i = 0; i < Inventory.Count; i++) {
      if (Inventory[i].id == itemID) {
        actualItem = Inventory[i];
      }
    }
    return actualItem;
  }

  internal static List<BaseItem> GetAllItemsFromInventoryById(uint itemID) {
    List<BaseItem> items = new List<BaseItem>();
    for (int i = 0; i < Inventory.Count; i++) {
      if (Inventory[i].id == itemID) {
        items.Add(Inventory[i]);
      }
    }

    return items;
  }

  internal static List<int> GetItemIndexFromInventoryById(uint itemID) {
    List<int> items = new List<int>();
    for (int i = 0; i < Inventory.Count; i++) {
      if (Inventory[i].id == itemID) {
        items.Add(i);
      }
    }

    return items;
  }

  /// <summary>
  /// Throws when no entry has this id; it is called right after an insert, when one exists.
  /// </summary>
  internal static int GetLastItemIndexFromInventoryById(uint itemID) {
    List<int> idds = GetItemIndexFromInventoryById(itemID);
    return idds[idds.Count - 1];
  }


  public static bool IsEnoughPlaceForItem(BaseItem item) {
    return true;
  }

  public static bool IsEnoughPlaceForItem(BaseItem item, int countItem) {
    return true;
  }

  /// <summary>
  /// Non-stockable: removes exactly the entry at that position, reducing weight by weight times
  /// countItem. Stockable: the position only selects the id, and RemoveItem takes the count from
  /// that id's last stacks.
  /// </summary>
  public static bool RemoveItemByIndex(uint _slotIndex, int countItem, bool isPermanentRemove) {
    int index = (int)_slotIndex;
    BaseItem item = Inventory[index];
    if (!item.isStockable) {
      Instance.countItemsInCategories[Inventory[index].type]--;
      if (isPermanentRemove)
        Instance.actualWeight -= Inventory[index].weight * countItem;
      Inventory.RemoveAt(index);
      RaiseInventoryChangedEvent(InventoryChangeAction.Remove, _slotIndex);
      return true;
    } else {
      bool wasDeleted;
      return RemoveItem(item.id, countItem, isPermanentRemove, out wasDeleted);
    }
  }

  /// <summary>
  /// Reports through wasDeleted whether the id left the inventory. Non-stockable ids lose their
  /// last entry whatever countItem is. Stockable ids are one pool: the request is capped at the
  /// total, the stacks needed for the rest are counted, surplus stacks are removed from the end and
  /// the new last stack gets the remainder.
  /// </summary>
  public static bool RemoveItem(uint itemId, int countItem, bool IsPermanentRemove, out bool wasDeleted) {
    BaseItem item = GetOneItemFromInventoryById(itemId);
    if (item == null) {
      wasDeleted = false;
      return false;
    }
    if (!item.isStockable) {
      //tady ukladam index zahazovanyho itemu jeste pred jeho delete
      uint _index = (uint)Inventory.IndexOf(item);
      Instance.countItemsInCategories[item.type]--;
      Inventory.Remove(item);
      wasDeleted = true;
      RaiseInventoryChangedEvent(InventoryChangeAction.Remove, _index);
      if (IsPermanentRemove)
        Instance.actualWeight -= item.weight;
    } else {
      // Positions of the stacks in list order; since earlier stacks of an id are full, the total
      // alone gives the new layout.
      List<int> indexes = GetItemIndexFromInventoryById(itemId);

      int sum = 0;

      for (int i = 0; i < indexes.Count; i++) {
        sum += Inventory[indexes[i]].actualStockCount;
      }

      // A request larger than the total is cut to the total, so with 12 held a request for 20
      // removes 12.
      if (sum < countItem) {
        countItem = sum;
      }

      if (sum >= countItem) {
        int newSum = sum - countItem;
        // Ceiling of newSum over the max stack size: 6 left with a max of 5 needs 2 stacks.
        int newCountStacks = (newSum + item.maxStockCount - 1) / item.maxStockCount;
        if (newCountStacks < indexes.Count) {
          int different = indexes.Count - newCountStacks;
          for (int i = 0; i < different; i++) {
            // Surplus stacks go from the highest position down, so the lower positions still in
            // indexes stay valid.
            Inventory.RemoveAt(indexes[indexes.Count - 1 - i]);
            Instance.countItemsInCategories[item.type]--;
            RaiseInventoryChangedEvent(InventoryChangeAction.Remove, (uint)indexes[indexes.Count - 1 - i]);
          }
          if (newSum == 0) {
            wasDeleted = true;
            if (IsPermanentRemove)
              Instance.actualWeight -= item.weight * countItem;
            return true;
          } else {
            // With stacks 5, 5, 2 and 6 removed, newSum is 6, one stack goes, and the remaining
            // last stack gets 6 - 1 * 5 = 1, leaving 5 and 1.
            Inventory[indexes[indexes.Count - 1 - different]].actualStockCount = newSum - ((newCountStacks - 1) * item.maxStockCount);
            RaiseInventoryChangedEvent(InventoryChangeAction.Update, (uint)indexes[indexes.Count - 1 - different]);
            for (int i = 0; i < indexes.Count - 1 - different; i++) {
              RaiseInventoryChangedEvent(InventoryChangeAction.Update, (uint)indexes[i]);
            }

            wasDeleted = false;
          }
        } else if (newCountStacks == indexes.Count) {
          // Same stack count: only the last stack shrinks, to newSum mod max; stacks 5 and 3 minus
          // 1 give 7 % 5 = 2.
          Inventory[indexes[indexes.Count - 1]].actualStockCount = (newSum % item.maxStockCount);
          wasDeleted = false;
          for (int i = 0; i < indexes.Count; i++) {
            RaiseInventoryChangedEvent(InventoryChangeAction.Update, (uint)indexes[i]);
          }

        } else {
          wasDeleted = false;
        }
      } else {
        Debug.LogError("POZOR: chcete z inventare odstranit " + item.title + "s id: " + item.id + " ale nejde to protoze v inv jich je " + item.actualStockCount + " a chces odstranit " + countItem);
        wasDeleted = false;
        return false;
      }
      // Weight drops by the count actually removed, after any cap.
      if (IsPermanentRemove)
        Instance.actualWeight -= item.weight * countItem;
    }
    return true;

  }
  #endregion Inventory


  #region Recipes

  public static List<Recipe> Recipes {
    get {
      return Instance.recipes;
    }
  }

  public enum RecipesChangeAction {
    Add
  }
  /// <summary>
  /// Reports a learned recipe with its position in recipes; the crafting area subscribes in Awake.
  /// </summary>
  public static event Action<RecipesChangeAction, int> RecipesChanged;
  private static void RaiseRecipesChangedEvent(RecipesChangeAction action, int id) {
    if (RecipesChanged != null)
      RecipesChanged(action, id);
  }


  public static bool HasRecipe(uint _recID) {
    for (int i = 0; i < Recipes.Count; i++) {
      if (Recipes[i].id == _recID)
        return true;
    }
    return false;
  }

  /// <summary>
  /// Returns false for null or an already known recipe; otherwise inserts it into its type block
  /// and optionally notifies.
  /// </summary>
  public static bool AddRecipe(Recipe item, bool _isForNotification) {
    if (item == null) {
      return false;
    }
    if (HasRecipe(item.id))
      return false;


    InsertToRecipesAndClassify(item);
    if (_isForNotification)
      NotificationManager.RecieveRecipe(item);

    return true;
  }

  /// <summary>
  /// Returns false only for a known id; the database lookup result is passed on as it is.
  /// </summary>
  public static bool AddRecipe(uint recId) {
    if (HasRecipe(recId))
      return false;
    AddRecipe(RecipeDatabase.GetRecipe(recId), false);
    return true;
  }

  /// <summary>
  /// Recipe counterpart of InsertToInventoryAndClassify: insert at the end of the type's block,
  /// sort that block by id and raise the Add event with the recipe's new position.
  /// </summary>
  private static void InsertToRecipesAndClassify(Recipe item) {
    int i1 = Instance.RecipesTypeOrder.IndexOf(item.type);
    int fromIndex = 0;
    for (int i = 0; i < i1; i++) {
      fromIndex += Instance.countRecipesInCategories[Instance.RecipesTypeOrder[i]];
    }

    int insertIndex = fromIndex + Instance.countRecipesInCategories[Instance.RecipesTypeOrder[i1]];
    Instance.countRecipesInCategories[Instance.RecipesTypeOrder[i1]]++;
    if (insertIndex == Recipes.Count) {
      Recipes.Add(item);
    } else {
      Recipes.Insert(insertIndex, item);
    }

    BubbleSortRecipes(fromIndex, insertIndex);
    RaiseRecipesChangedEvent(RecipesChangeAction.Add, GetRecipeIndexFromRecipesById(item.id));

  }

  /// <summary>
  /// Bubble sort of recipes[from..to] inclusive by id.
  /// </summary>
  private static void BubbleSortRecipes(int from, int to) {
    if (to - from == 0)
      return;
    int count = to - from;
    for (int i = 0; i < count; i++) {
      for (int j = 0; j < count - i; j++) {
        if (Recipes[from + j + 1].id < Recipes[from + j].id) {
          Recipe item = Recipes[from + j + 1];
          Recipes[from + j + 1] = Recipes[from + j];
          Recipes[from + j] = item;
        }
      }
    }
  }

  /// <summary>
  /// Returns indexes of recipes that were already known; null entries are skipped.
  /// </summary>
  internal static List<int> AddRecipe(Recipe[] items) {
    List<int> result = new List<int>();
    for (int i = 0; i < items.Length; i++) {
      Recipe item = items[i];
      if (item == null)
        continue;
      if (!AddRecipe(item.id)) {
        result.Add(i);
      }
    }
    return result;
  }


  internal static Recipe GetRecipeFromRecipesById(uint itemID) {
    for (int i = 0; i < Recipes.Count; i++) {
      if (Recipes[i].id == itemID) {
        return Recipes[i];
      }
    }
    return null;
  }

  /// <summary>
  /// Position of the recipe with this id, or -1.
  /// </summary>
  internal static int GetRecipeIndexFromRecipesById(uint itemID) {
    for (int i = 0; i < Recipes.Count; i++) {
      if (Recipes[i].id == itemID) {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Spends (int)(deletePercents * itemCount) clamped to 1..itemCount, so 5 items at 0.1 spend 1
  /// and at 0.5 spend 2; a share of 0 spends nothing. A bad result then gives the same number of
  /// item 330.
  /// </summary>
  public static void SpentRequireItem(RecipeRequireItem reqItem, float deletePercents, MiniGame.Result resultGame) {
    if (deletePercents == 0)
      return;
    int itemsToSpend = Mathf.Clamp((int)(deletePercents * reqItem.itemCount), 1, reqItem.itemCount);
    bool wasDeleted;
    RemoveItem(reqItem.itemID, itemsToSpend, true, out wasDeleted);
    NotificationManager.SpentItem(ItemDatabase.GetItem(reqItem.itemID, itemsToSpend));
    if (resultGame == MiniGame.Result.bad) {
      AddItemToInventory(ItemDatabase.GetItem(330, itemsToSpend));
      NotificationManager.RecieveItem(ItemDatabase.GetItem(330, itemsToSpend));
    }
  }

  /// <summary>
  /// Bad keeps the primary materials and spends 10 percent of the secondary ones, good spends
  /// everything, excellent spends all primary and half the secondary. Only good and excellent
  /// produce the result item, in its default state for sleeping bags, gear and hideout interiors.
  /// Crafting info shows whenever the two checks pass.
  /// </summary>
  internal static void CreateRecipe(Recipe myRecipe, MiniGame.Result _result) {
    if (!myRecipe.IsAvaliable())
      return;

    if (_result != MiniGame.Result.bad && _result != MiniGame.Result.excellent && _result != MiniGame.Result.good)
      return;

    if (_result != MiniGame.Result.bad) {
      for (int i = 0; i < myRecipe.requireItemsPrimary.Count; i++) {
        SpentRequireItem(myRecipe.requireItemsPrimary[i], 1, _result);
      }
    }
    for (int i = 0; i < myRecipe.requireItemsSecondary.Count; i++) {
      if (_result == MiniGame.Result.bad)
        SpentRequireItem(myRecipe.requireItemsSecondary[i], .1f, _result);
      else if (_result == MiniGame.Result.good)
        SpentRequireItem(myRecipe.requireItemsSecondary[i], 1, _result);
      else if (_result == MiniGame.Result.excellent) {
        SpentRequireItem(myRecipe.requireItemsSecondary[i], .5f, _result);
        BigNotificationManager.ShowText("BigNotif_Crafting_SavedMaterial_1_50", StringsManager.Get("BigNotif_Crafting_SavedMaterial_1") + " 50%");
      }
    }

    if (_result == MiniGame.Result.excellent || _result == MiniGame.Result.good) {
      BaseItem resultRecItem = ItemDatabase.GetItem(myRecipe.resultItem.id, 1);
      if (resultRecItem.type == BaseItem.Type.SleepingBag) {
        resultRecItem = SleepingBag.GetDefaultItem((SleepingBag)resultRecItem);
      } else if (resultRecItem.type == BaseItem.Type.Gear) {
        resultRecItem = Gear.GetDefaultItem((Gear)resultRecItem);
      } else if (resultRecItem.type == BaseItem.Type.HideoutInterior) {
        resultRecItem = HideoutInterior.GetDefaultItem((HideoutInterior)resultRecItem);
      }

      NotificationManager.RecieveItem(resultRecItem);
      Character.AddItemToInventory(resultRecItem, true);
    }
    GUIManager.GUISheet.craftingManager.ShowCraftingInfo(new GUICraftingData(myRecipe));
  }

  #endregion Recipes

  #region StreetKnowledges

  public static List<string> StreetKnowledges {
    get {
      return Instance.streetKnowledges;
    }
  }

  /// <summary>
  /// Adds a key not yet held, tells StreetKnowledgeManager and optionally notifies; HasSK decides
  /// whether it counts as held.
  /// </summary>
  public static void AddSK(string _type, bool _isForNotif, bool _wantAddParameterValue) {
    if (!HasSK(_type)) {
      StreetKnowledges.Add(_type);
      StreetKnowledgeManager.OnAddSK(_type, _wantAddParameterValue);
      if (_isForNotif)
        NotificationManager.AddSK(_type);
    }
  }

  /// <summary>
  /// Keys missing from possibleKeys are logged and reported as not held.
  /// </summary>
  public static bool HasSK(string _type) {
    if (!StreetKnowledgeManager.possibleKeys.Contains(_type)) {
      CheatConsole.Log("hra neobsahuje sk s nazvem " + _type);
      return false;
    }
    return StreetKnowledges.Contains(_type);
  }

  public void LoadDefaultSK() {
    streetKnowledges.Clear();
  }

  /// <summary>
  /// StreetKnowledgeManager.OnDeleteSK runs before the key leaves the list.
  /// </summary>
  public static void DeleteSK(string _type) {
    if (StreetKnowledges.Contains(_type)) {
      StreetKnowledgeManager.OnDeleteSK(_type, true);
      StreetKnowledges.Remove(_type);
    }
  }

  #endregion StreetKnowledges
  #region ConversationKeys
  /// <summary>
  /// Reads keys.txt and archetypes.txt, from the texts bundle when loaded and from Resources
  /// otherwise. It builds global bool keys, street knowledge keys, obstacle keys with defaults, and
  /// per-archetype patience, tolerance, angry time, shop and sell tables, prices and the
  /// random-shop list, then sets up insiders, reputations and known archetypes.
  /// </summary>
  private void InitConversationKeys() {
    StreetKnowledgeManager.possibleKeys = new List<string>();
    boolGlobalCondition = new Dictionary<string, bool>();
    ConversationObstacleManager.possibleKeys = new Dictionary<string, bool>();

    string[] list;
    TextAsset Data;
    if (NetSyncManagerBundles.Instance != null && NetSyncManagerBundles.Instance.TextsBundle != null) {
      Data = NetSyncManagerBundles.Instance.TextsBundle.LoadAsset<TextAsset>("Assets/Resources/ConversationKeys/keys.txt");
    } else {
      Data = Resources.Load("ConversationKeys/keys", typeof(TextAsset)) as TextAsset;
    }

    // Lines are split on CRLF only.
    list = Data.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

    foreach (string item in list) {
      item.Replace('\r', ' ').Replace('\n', ' ');
    }

    string _actualReadingMod = string.Empty;
    // keys.txt: a line containing // starts a section named by the rest of the line in upper case,
    // so //Bool gives BOOL; other lines are name or name-value entries for the current section,
    // and empty lines are skipped.
    for (int i = 0; i < list.Length; i++) {
      if (list[i] == string.Empty) { continue; }
      if (list[i].Contains("//")) {
        _actualReadingMod = list[i];
        _actualReadingMod = _actualReadingMod.Replace("//", string.Empty);
        _actualReadingMod = _actualReadingMod.ToUpper();
      } else {
        string[] m_StringData = list[i].Split('-');
        bool defaultValue = false;
        // A default exists only on lines with exactly one dash, and only a value of 1 means true,
        // so Door-1 under OBSTACLE gives true.
        if (m_StringData.Length == 2) {
          defaultValue = (int.Parse(m_StringData[1]) == 1);
        }
        // BOOL keys always start false, whatever value the line gives; entries under other section
        // names are ignored.
        if (_actualReadingMod == "BOOL") {
          boolGlobalCondition.Add(m_StringData[0], false);
          continue;
        }
        if (_actualReadingMod == "SK") {
          StreetKnowledgeManager.possibleKeys.Add(m_StringData[0]);
          continue;
        }
        if (_actualReadingMod == "OBSTACLE") {
          ConversationObstacleManager.possibleKeys.Add(m_StringData[0], defaultValue);
          continue;
        }
      }
    }
    ConversationObstacleManager.AfterLoadKeys();

    // These tables are recreated before archetypes.txt is parsed, so each run starts them empty.
    DefaultArchetypesBT = new Dictionary<NPCAttributes.Archetype, int>();
    DefaultArchetypesTolerance = new Dictionary<NPCAttributes.Archetype, int>();
    AngryDefaultTimes_GM = new Dictionary<NPCAttributes.Archetype, int>();
    randomShopNPCs = new List<NPCAttributes.Archetype>();
    archetypesSellPrice = new Dictionary<NPCAttributes.Archetype, int>();
    archetypesShopPrice = new Dictionary<NPCAttributes.Archetype, int>();
    SpawnItemTableManager.SpawntableShopBinding = new Dictionary<NPCAttributes.Archetype, string>();
    SpawnItemTableManager.SpawntableSellBinding = new Dictionary<NPCAttributes.Archetype, string>();
    string[] list2;
    TextAsset Data2;
    if (NetSyncManagerBundles.Instance != null && NetSyncManagerBundles.Instance.TextsBundle != null) {
      Data2 = NetSyncManagerBundles.Instance.TextsBundle.LoadAsset<TextAsset>("Assets/Resources/ConversationKeys/archetypes.txt");
    } else {
      Data2 = Resources.Load("ConversationKeys/archetypes", typeof(TextAsset)) as TextAsset;
    }
    list2 = Data2.text.Split(new string[] { "\r\n" }, StringSplitOptions.None);

    foreach (string item in list2) {
      item.Replace('\r', ' ').Replace('\n', ' ');
    }

    // archetypes.txt: text after // is dropped, lines beginning with a comment or containing ! are
    // skipped, and spaces are removed from lines without a comment. The first dash separates the
    // archetype name from up to eight fields separated by semicolons.
    for (int i = 0; i < list2.Length; i++) {
      if (list2[i] == string.Empty) { continue; }

      //trimnuti comentaru
      string txt = list2[i].Replace(" ", string.Empty);
      if (txt.Contains("//")) {
        string[] txt1 = list2[i].Split(new string[] { "//" }, StringSplitOptions.None);
        if (txt1[0] == string.Empty) { continue; }
        txt = txt1[0];
      }
      if (txt.Contains("!")) { continue; }


      //chytani dat
      string[] m_StringData = txt.Split('-');
      // Everything after the first dash is joined back with dashes, so dashes inside the fields
      // survive.
      string rest = string.Empty;
      for (int z = 1; z < m_StringData.Length; z++) {
        rest += m_StringData[z];
        if (z != m_StringData.Length - 1)
          rest += "-";
      }

      // Defaults for missing or empty fields: configured patience, angry time and tolerance,
      // DEFAULT tables and 100 percent prices.
      int val1 = GameConfiguration.goldenConfig.conversation.conversationDefaultBT;
      int val2 = GameConfiguration.goldenConfig.conversation.conversationDefaultAngry_RS;
      int val3 = GameConfiguration.goldenConfig.conversation.NPCTolerance;
      string shopTableType = "DEFAULT";
      string sellTableType = "DEFAULT";
      int shopPrice = 100; //zdrazeni nazpet
      int sellPrice = 100; //zlevneni nazpet
      bool shopRandom = false;
      if (rest != string.Empty) {
        string[] m_DataPar = rest.Split(';');

        //vynutim pocet na zadanej. pokud jich bude vic pak se to rovnou ignoruje
        string[] mData = new string[8];
        // Pads to exactly eight fields and ignores any extra. Order: patience, angry time,
        // tolerance, shop table, shop price, sell table, sell price, random flag; so
        // Hobo_Drax-40;;;TABLE1;120 sets patience 40, shop table TABLE1 and shop price 120.
        for (int j = 0; j < mData.Length; j++) {
          if (j < m_DataPar.Length) {
            mData[j] = m_DataPar[j];
          } else {
            mData[j] = string.Empty;
          }
        }
        if (mData[0] != string.Empty) {
          val1 = int.Parse(mData[0]);
        }
        if (mData[1] != string.Empty) {
          val2 = int.Parse(mData[1]);
        }
        if (mData[2] != string.Empty) {
          val3 = int.Parse(mData[2]);
        }
        if (mData[3] != string.Empty) {
          shopTableType = mData[3];
        }
        if (mData[4] != string.Empty) {
          shopPrice = int.Parse(mData[4]);
        }
        if (mData[5] != string.Empty) {
          sellTableType = mData[5];
        }
        if (mData[6] != string.Empty) {
          sellPrice = int.Parse(mData[6]);
        }
        // The random flag matches true in any letter case.
        if (mData[7] != string.Empty) {
          shopRandom = string.Compare(mData[7], "true", true) == 0;
        }
      }


      //ukladani dat
      NPCAttributes.Archetype zisk;
      // Names that do not parse as an archetype, ignoring case, skip the line.
      try
      {
        zisk = (NPCAttributes.Archetype)Enum.Parse(typeof(NPCAttributes.Archetype), m_StringData[0], true);
      }
      catch
      {
        continue;
      }

      // Dictionary.Add throws if an archetype appears on two lines; table names are stored
      // upper-case.
      DefaultArchetypesBT.Add(zisk, val1);
      DefaultArchetypesTolerance.Add(zisk, val3);
      AngryDefaultTimes_GM.Add(zisk, GameTime.transform_RStoGM(val2));
      archetypesShopPrice.Add(zisk, shopPrice);
      archetypesSellPrice.Add(zisk, sellPrice);
      SpawnItemTableManager.SpawntableShopBinding.Add(zisk, shopTableType.ToUpper());
      SpawnItemTableManager.SpawntableSellBinding.Add(zisk, sellTableType.ToUpper());
      if (shopRandom) {
        if (!randomShopNPCs.Contains(zisk)) {
          randomShopNPCs.Add(zisk);
        }
      }


    }
    ConversationObstacleManager.AfterLoadKeys();
    InitInsiders();
    InitReputations();
    InitKnownArchetypes();
  }

  /// <summary>
  /// Sets up the fixed list of archetypes whose reputation is held here, each starting at 0.
  /// </summary>
  public void InitReputations() {
    reputations = new Dictionary<NPCAttributes.Archetype, int>();
    //0 az 150

    reputations.Add(NPCAttributes.Archetype.Hobo_Furgrim, 0);
    reputations.Add(NPCAttributes.Archetype.Hobo_Medved, 0);
    reputations.Add(NPCAttributes.Archetype.Hobo_Valoun, 0);
    reputations.Add(NPCAttributes.Archetype.Hobo_Brekeke, 0);
    reputations.Add(NPCAttributes.Archetype.Hobo_Drax, 0);
    reputations.Add(NPCAttributes.Archetype.Hobo_Monty, 0);
    reputations.Add(NPCAttributes.Archetype.Hobo_Rejsek, 0);

    reputations.Add(NPCAttributes.Archetype.Hobo_Festr, 0);
    reputations.Add(NPCAttributes.Archetype.Inside_Charvat, 0);
    reputations.Add(NPCAttributes.Archetype.Inside_PolicistaVeSluzbe, 0);
    reputations.Add(NPCAttributes.Archetype.Inside_ZamestnanecEvropy2, 0);
    reputations.Add(NPCAttributes.Archetype.Inside_ZamestnanecKinaMetropol, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Anatoly, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_BarmanPajzl, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_BarmanShishaBar, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_BratrMarek, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Bruno, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Chef, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_DrKrasny, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Emka, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Hanicka, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_IrenaSkrabisova, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Ivan, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Kadlec, 0);

    reputations.Add(NPCAttributes.Archetype.Specific_Kocour, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Kotler, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_LiborPetula, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Loudova, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_LubosHollzer, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_MartinBach, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Master, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_PaterBurian, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_PorucikHajek, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_SestraAnezka, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_Smelar, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_StandaGrznar, 0);
    reputations.Add(NPCAttributes.Archetype.Specific_ZichVedouci, 0);

  }

  /// <summary>
  /// Reputation comes from the global table when the archetype is in it, else from the
  /// conversation, else 0.
  /// </summary>
  public static int GetReputation(NPCAttributes.Archetype archetype, ConversationActive act) {
    if (reputations.ContainsKey(archetype)) {
      return reputations[archetype];
    }
    else if (act != null) {
      return act.reputation;
    } else {
      return 0;
    }
  }
  public static int GetReputation(ConversationActive act) {
    if (act == null) {
      return 0;
    }

    return GetReputation(act.myNPC.Archetype(), act);
  }
  /// <summary>
  /// Adds to the same store GetReputation reads and clamps to 0..150; nothing happens for an
  /// archetype outside the table with no conversation.
  /// </summary>
  public static void ChangeReputation(NPCAttributes.Archetype archetype, ConversationActive act, int value) {
    if (reputations.ContainsKey(archetype)) {
      int fs = reputations[archetype] + value;
      reputations[archetype] = Mathf.Clamp(fs, 0, 150);
    } else if (act != null) {
      int fs = act.reputation + value;
      act.reputation = Mathf.Clamp(fs, 0, 150);
    }
  }

  /// <summary>
  /// Archetype base, or the configured default, plus a bonus from talk level above 1, the
  /// confidence buff and 5 per Charming knowledge, clamped to 0 and the reputation cap. Talk level
  /// 3 at 4 per level gives 8, two Charming keys make 18, a base of 40 gives 58, and a cap of 30
  /// returns 30.
  /// </summary>
  public static int GetDefaultPatiencePoints(NPCAttributes.Archetype arch, ConversationActive act = null) {
    int colc = 0;
    int srch = (GetSkill(Skill.Type.Talk).actualLvl - 1) * GameConfiguration.goldenConfig.conversation.conversationSkill_LvlPlusBT + (int)(Instance.confidenceBuff.actualSumaPercent * GameConfiguration.goldenConfig.character.buffConfidenceBT);
    if (HasSK("CharmingSK"))
      srch += 5;
    if (HasSK("Charming2SK"))
      srch += 5;
    if (HasSK("Charming3SK"))
      srch += 5;

    if (Instance.DefaultArchetypesBT.ContainsKey(arch)) {
      colc = Instance.DefaultArchetypesBT[arch] + srch;
    } else {
      colc = GameConfiguration.goldenConfig.conversation.conversationDefaultBT + srch;
    }

    int countRep = GetReputation(arch, act);

    return Mathf.Clamp(colc, 0, GetMaxBTFromReputation(arch, countRep));
  }

  /// <summary>
  /// With no conversation, the Hobo_Drax archetype and reputation 0 are used.
  /// </summary>
  public static int GetMaxPatiencePoint(ConversationActive act) {
    int countRep = GetReputation(act);
    if (act == null) {
      return GetMaxBTFromReputation(NPCAttributes.Archetype.Hobo_Drax, countRep);
    }
    return GetMaxBTFromReputation(act.myNPC.Archetype(), countRep);
  }
  /// <summary>
  /// Archetypes whose name contains NPC always get 90. Others get 30 below the first star, 60 below
  /// the sum of both star thresholds and 90 beyond; with thresholds 50 and 50, reputation 70 gives
  /// 60.
  /// </summary>
  private static int GetMaxBTFromReputation(NPCAttributes.Archetype arch, int countRep) {
    if (arch.ToString().Contains("NPC")) {
      return 90;
    }
    if (countRep < GameConfiguration.goldenConfig.conversation.reputationNeedStar1) {
      return 30;
    } else if (countRep < (GameConfiguration.goldenConfig.conversation.reputationNeedStar1 + GameConfiguration.goldenConfig.conversation.reputationNeedStar2)) {
      return 60;
    }
    return 90;
  }

  /// <summary>
  /// Only archetypes whose name contains NPC can refuse. Smell stage 2 always refuses, stage 1
  /// passes a first roll with NPCSmellStage1_percent chance, any other stage passes. The second
  /// roll succeeds when a value of 0..100 is at most min + (max - min) * clamp(charism - tolerance,
  /// 0, 100) / 100; min 20, max 80, charism 30 and tolerance 10 give 32.
  /// </summary>
  public static bool IsTolerant(NPCAttributes.Archetype arch) {
    if (arch.ToString().Contains("NPC")) {
      bool hauptProlom = false;
      if (Instance.smell.actualStage == 2) {
        hauptProlom = false;
      } else if (Instance.smell.actualStage == 1) {
        if (UnityEngine.Random.Range(0, 101) <= GameConfiguration.goldenConfig.conversation.NPCSmellStage1_percent) {
          hauptProlom = true;
        } else {
          hauptProlom = false;
        }
      } else {
        hauptProlom = true;
      }


      if (hauptProlom) {
        int tolerance = GameConfiguration.goldenConfig.conversation.NPCTolerance;
        if (Instance.DefaultArchetypesTolerance.ContainsKey(arch)) {
          tolerance = Instance.DefaultArchetypesTolerance[arch];
        }

        int ran = UnityEngine.Random.Range(0, 101);
        float minmax = GameConfiguration.goldenConfig.conversation.minChanceToTalk_percent + ((GameConfiguration.goldenConfig.conversation.maxChanceToTalk_percent - GameConfiguration.goldenConfig.conversation.minChanceToTalk_percent) * ((Mathf.Clamp(Instance.charism.GetValue() - tolerance, 0, 100) / 100f)));
        if (ran <= minmax) {
          return true;
        } else {
          return false;
        }
      } else {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Sets every global bool to false, then EarlyAccess to true; the indexer adds EarlyAccess if
  /// keys.txt lacked it.
  /// </summary>
  private void LoadDefaultBoolGlobalCondition() {

    List<string> keys = new List<string>(boolGlobalCondition.Keys);
    for (int i = 0; i < keys.Count; i++) {
      boolGlobalCondition[keys[i]] = false;
    }
    BoolGlobalCondition["EarlyAccess"] = true;
  }

  /// <summary>
  /// Unknown keys are logged and ignored; a notification is sent only when the value actually
  /// changes.
  /// </summary>
  public static void ChangeGlobalCondition(string _type, bool value, bool _isForNotif = false) {
    if (!BoolGlobalCondition.ContainsKey(_type)) {
      CheatConsole.Log("seznam globalních boolu neobsahuje klic:" + _type);
      return;
    }
    if (value != BoolGlobalCondition[_type]) {
      Instance.boolGlobalCondition[_type] = value;
      if (_isForNotif)
        NotificationManager.ChangeBoolGlobalCondition(_type, value);
    }
  }

  /// <summary>
  /// Unknown keys are logged and read as false.
  /// </summary>
  public static bool CheckGlobalCondition(string _type) {
    if (!BoolGlobalCondition.ContainsKey(_type)) {
      CheatConsole.Log("seznam globalních boolu neobsahuje klic:" + _type);
      return false;
    }
    return BoolGlobalCondition[_type];

  }

  public static Dictionary<string, bool> BoolGlobalCondition {
    get { return Instance.boolGlobalCondition; }
  }

  public static void ChangeConversationObstacle(string _type, bool _value) {
    ConversationObstacleManager.Change(_type, _value);
  }
  public static bool CheckConversationObstacle(string _type) {
    return ConversationObstacleManager.Check(_type);
  }




  public static Dictionary<NPCAttributes.Archetype, bool> KnownArchetypes {
    get { return Instance.knownArchetypes; }
  }

  /// <summary>
  /// One false entry per archetype enum value; LoadDefaultKnownArchetypes later resets the values
  /// without changing the keys.
  /// </summary>
  public void InitKnownArchetypes() {
    knownArchetypes = new Dictionary<NPCAttributes.Archetype, bool>();
    foreach (var vals in Enum.GetValues(typeof(NPCAttributes.Archetype))) {
      knownArchetypes.Add((NPCAttributes.Archetype)vals, false);
    }
  }

  public void LoadDefaultKnownArchetypes() {
    List<NPCAttributes.Archetype> keys = new List<NPCAttributes.Archetype>(knownArchetypes.Keys);
    for (int i = 0; i < keys.Count; i++) {
      knownArchetypes[keys[i]] = false;
    }
  }

  public static bool GetKnownArchetype(NPCAttributes.Archetype arch) {
    if (KnownArchetypes.ContainsKey(arch)) {
      return KnownArchetypes[arch];
    }
    return false;
  }

  /// <summary>
  /// Only archetypes already in the table can change.
  /// </summary>
  public static void ChangeKnownArchetype(NPCAttributes.Archetype arch, bool _known) {
    if (KnownArchetypes.ContainsKey(arch)) {
      KnownArchetypes[arch] = _known;
    }
  }

  public void InitInsiders() {
  }

  /// <summary>
  /// Gives every insider a fresh conversation with arguments in SaveInsiders' order: angry time 0,
  /// default patience for its archetype, reputation 0 and shop seed -1 for random-shop archetypes
  /// or -2 otherwise.
  /// </summary>
  public void LoadDefaultInsiders() {
    foreach (var pair in Props_Manager.Instance.allInsiders) {
      pair.Value.myActiveConversation = new ConversationActive(pair.Value, 0, GetDefaultPatiencePoints(pair.Value.Archetype()), 0, IsRandomShopNPC(pair.Value.Archetype()) ? -1 : -2);
    }
  }

  /// <summary>
  /// Angry time from archetypes.txt, or the configured default for archetypes not listed there.
  /// </summary>
  public static int GetDefaultAngryTime(NPCAttributes.Archetype arch) {
    if (AngryDefaultTimes_GM.ContainsKey(arch))
      return AngryDefaultTimes_GM[arch];
    else
      return GameConfiguration.goldenConfig.conversation.conversationDefaultAngry_RS;
  }

  #endregion ConversationKeys

  #region RestPart

  /// <summary>
  /// Warm at stage 1 shows a notice and returns, with the bag id already recorded. A sleeping bag
  /// shortens the rest by restBonus percent and slows warmth loss by warmBonus percent, so a length
  /// of 60 with a bonus of 25 gives 45.
  /// </summary>
  public void StartRest(SleepingBag _usedSleepBag) {
    SleepingBag usedBag = _usedSleepBag;
    if (_usedSleepBag == null) {
      usedSleepingBagID = 0;
    } else {
      usedSleepingBagID = _usedSleepBag.id;
    }
    if (Instance.warm.actualStage == 1) {
      BigNotificationManager.ShowText("BigNotif_Rest_ColdWakeUp", StringsManager.Get("BigNotif_Rest_ColdWakeUp"));
      return;
    }
    GUIManager.fpsScript.StartRest(NetSyncManagerRest.myRest);
    if (usedBag != null) {
      inSleep_decreaseWarmEverySec = GameConfiguration.goldenConfig.restWarmDecreaseEverySec * (1f - usedBag.warmBonus / 100f);
      sleepCountDefault_RS = GameConfiguration.goldenConfig.restLength_RS * (1f - usedBag.restBonus / 100f);
    } else {
      inSleep_decreaseWarmEverySec = GameConfiguration.goldenConfig.restWarmDecreaseEverySec;
      sleepCountDefault_RS = GameConfiguration.goldenConfig.restLength_RS;
    }
    inSleep = true;
    sleepCountActual_RS = 0;
    GUIManager.GUIRestplace.StartRestGUI();
  }

  /// <summary>
  /// Adds the hideout buff at buff level 1 or above while in a hideout, counts one use on the
  /// sleeping bag and removes one bag when its uses reach maxSleepCount, then adds the rest place's
  /// buff for lvlBuff.
  /// </summary>
  public void EndRest(int lvlBuff, bool isPermanent) {
    if (myHideout != null && lvlBuff >= 1)
      CharacterBuff.AddEffect(HideoutBehaviour.GetBuffEffectFromIDs(myHideout, myHideout.hideoutBehaviours));

    // The bag is looked up by id, so the use is counted on the last inventory entry with that id.
    if (usedSleepingBagID != 0) {
      SleepingBag usedBag = (SleepingBag)GetOneItemFromInventoryById(usedSleepingBagID);
      usedBag.actualUsedCount += 1;
      if (usedBag.actualUsedCount == usedBag.maxSleepCount) {
        bool wasDeleted;
        RemoveItem(usedSleepingBagID, 1, true, out wasDeleted);
      }
    }

    if (NetSyncManagerRest.myRest != null) {
      CharacterBuff.AddEffect(NetSyncManagerRest.myRest.GetBuffEfect(lvlBuff));
    }
    inSleep = false;
    GUIManager.GUIRestplace.EndRestGUI(isPermanent);
    GUIManager.fpsScript.EndRest();
  }

  /// <summary>
  /// Refuses when warm is at stage 1 or great need is already at 0. Item 376 shortens the poop by
  /// 50 percent and any other item by 75 percent, so a length of 40 becomes 20 or 10.
  /// </summary>
  public void StartPoop(BaseItem _usedPoop) {
    if (Instance.warm.actualStage == 1) {
      BigNotificationManager.ShowText("BigNotif_Poop_ColdWakeUp", StringsManager.Get("BigNotif_Poop_ColdWakeUp"));
      return;
    }
    if (Instance.greatneed.GetValue() <= 0) {
      BigNotificationManager.ShowText("BigNotif_CantPoop_YouAreAlreadyEmpty", StringsManager.Get("BigNotif_CantPoop_YouAreAlreadyEmpty"));
      return;
    }
    inPoop = true;
    GUIManager.fpsScript.StartPoop();
    bool usePoopItem = !(_usedPoop == null);
    usedPoopItemID = usePoopItem ? _usedPoop.id : 0;

    if (usePoopItem) {
      float a = usedPoopItemID == 376 ? 50 : 75;
      poopCountDefault_RS = GameConfiguration.goldenConfig.poopLength_RS * (1f - a / 100f);
    } else {
      poopCountDefault_RS = GameConfiguration.goldenConfig.poopLength_RS;
    }

    poopCountActual_RS = 0;
    GUIManager.GUIPoopplace.StartPoopGUI();
  }

  /// <summary>
  /// Consumes the poop item, if one was used, and reports it before closing the poop GUI.
  /// </summary>
  public void EndPoop(bool isPermanent) {
    if (usedPoopItemID != 0) {
      bool wasDeleted;
      RemoveItem(usedPoopItemID, 1, true, out wasDeleted);
      NotificationManager.SpentItem(ItemDatabase.GetItem(usedPoopItemID, 1));
    }
    inPoop = false;
    GUIManager.GUIPoopplace.EndPoopGUI(isPermanent);
    GUIManager.fpsScript.EndPoop();
  }

  #endregion RestPart

  private static bool IsRandomShopNPC(NPCAttributes.Archetype arch) {
    return randomShopNPCs.Contains(arch);
  }

  /// <summary>
  /// Seed used whenever no usable seed is saved; LoadDefaultInsiders and LoadInsiders both rely on
  /// it.
  /// </summary>
  public static int GetDefaultShopSeed(NPCAttributes.Archetype arch) {
    //pokud je v listu, pak ma hrac nastaveny it to random a ve shopu se se zmenou zmeni inventar
    //ale pokud je jinej, pak mu ho necham ustalenej
    return IsRandomShopNPC(arch) ? -1 : -2;
  }

  /// <summary>
  /// Vraci 100% nebo jinou hodnotu nactenou z archetypes.txt
  /// </summary>
  /// <param name="arch"></param>
  /// <returns></returns>
  public static float GetSellPriceModificator(NPCAttributes.Archetype arch) {
    // The percent from archetypes.txt as a factor, so 120 gives 1.2; archetypes not listed give 1.
    if (archetypesSellPrice.ContainsKey(arch)) {
      return ((float)archetypesSellPrice[arch] / 100f);
    }
    return 1f;
  }

  /// <summary>
  /// Same conversion for shop prices.
  /// </summary>
  public static float GetShopPriceModificator(NPCAttributes.Archetype arch) {
    if (archetypesShopPrice.ContainsKey(arch)) {
      return ((float)archetypesShopPrice[arch] / 100f);
    }
    return 1f;
  }

  /// <summary>
  /// Truncates the scaled price and never returns less than 1, so 7 * 0.1 = 0.7 gives 1 and 15 *
  /// 1.2 gives 18.
  /// </summary>
  public static int GetPriceOfItem(int price, float modificator) {
    int a = (int)(price * modificator);
    return a > 1 ? a : 1;
  }

  /// <summary>
  /// Fills resultItems with count-1 clones of sellable entries in inventory order, stopping once
  /// countItems are collected; the check runs after each addition, so a limit of 0 still yields one
  /// item when any is sellable.
  /// </summary>
  public static void GetSellableItemsFromInventory(ref List<BaseItem> resultItems, int countItems) {
    resultItems.Clear();
    for (int i = 0; i < Character.Inventory.Count; i++) {
      BaseItem item = Inventory[i];
      if (item.sellable) {
        BaseItem nitem = item.Clone(true);
        nitem.actualStockCount = 1;
        resultItems.Add(nitem);
      }
      if (resultItems.Count >= countItems) {
        break;
      }
    }
  }

  public static bool HasSellableItem() {
    for (int i = 0; i < Character.Inventory.Count; i++) {
      if (Inventory[i].sellable) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Finds the first LockKey whose locks contain lockID; indexItem is its inventory position, or
  /// -1.
  /// </summary>
  public static bool HasLockKey(uint lockID, out int indexItem) {
    for (int i = 0; i < Character.Inventory.Count; i++) {
      if (Inventory[i].type == BaseItem.Type.LockKey) {
        if (((LockKey)Inventory[i]).locks.Contains(lockID)) {
          indexItem = i;
          return true;
        }
      }
    }
    indexItem = -1;
    return false;
  }

  public static int GetCountPins() {
    return Character.GetCountOfItemFromInventory(GUILockManager.BOBBYPIN_ITEMID);
  }

  public static void RemovePin() {
    bool wasDeleted;
    RemoveItem(GUILockManager.BOBBYPIN_ITEMID, 1, true, out wasDeleted);
  }

  #region HOT SLOTY

  /// <summary>
  /// Vrati true kdyz uz je item v hotslotech
  /// </summary>
  /// <param name="sl"></param>
  /// <param name="quickSlotType"></param>
  /// <param name="quickSlotID"></param>
  /// <returns></returns>
  public bool IsSlotAlreadyInQuickSlot(SlotInventory sl, out QuickSlot.Type quickSlotType, out int quickSlotID) {
    // quickSlotType follows the item type even when the answer is false; quickSlotID is the
    // consumable index, or 0 or 1 for the usable slots. Items not marked for hot slots give
    // NOTHING.
    quickSlotID = 0;
    if ((sl == null) || (sl.item == null) || (!sl.item.isForHotSlot)) {
      quickSlotType = QuickSlot.Type.NOTHING;
      return false;
    }

    switch (sl.item.type) {
      case BaseItem.Type.Consumable:
        quickSlotType = QuickSlot.Type.Consumable;
        for (int i = 0; i < quickSlot_Consumable.Length; i++) {
          if (quickSlot_Consumable[i].mySlot != null)
            if (quickSlot_Consumable[i].mySlot == sl) {
              quickSlotID = i;
              return true;
            }
        }
        break;
      case BaseItem.Type.Weapon:
        quickSlotType = QuickSlot.Type.Weapon;
        if (quickSlot_Weapon.mySlot != null)
          if (quickSlot_Weapon.mySlot == sl) {
            return true;
          }
        break;
      default:
        quickSlotType = QuickSlot.Type.Usable;
        if (quickSlot_Usable1.mySlot != null)
          if (quickSlot_Usable1.mySlot == sl) {
            quickSlotID = 0;
            return true;
          }

        if (quickSlot_Usable2.mySlot != null)
          if (quickSlot_Usable2.mySlot == sl) {
            quickSlotID = 1;
            return true;
          }
        break;
    }
    return false;
  }

  /// <summary>
  /// returns Quick slot kind for every item... consumable, usable, weapon or NOTHING
  /// </summary>
  /// <param name="sl"></param>
  /// <returns></returns>
  public QuickSlot.Type QuickSlot_GetTypeOfQuickSlot(SlotInventory sl) {
    // Weapons and consumables map to their slot kinds; other items qualify only with the Usable
    // subcategory, otherwise NOTHING.
    if ((sl == null) || (sl.item == null) || (!sl.item.isForHotSlot)) {
      return QuickSlot.Type.NOTHING;
    }

    switch (sl.item.type) {
      case BaseItem.Type.Consumable:
        return QuickSlot.Type.Consumable;
      case BaseItem.Type.Weapon:
        return QuickSlot.Type.Weapon;
      default:
        if (sl.item.subCategory == BaseItem.SubCategory.Usable)
          return QuickSlot.Type.Usable;
        else
          break;
    }
    return QuickSlot.Type.NOTHING;
  }

  /// <summary>
  /// Equipe slotinventory into quickslot -> pass null for unequipe
  /// </summary>
  /// <param name="sl"></param>
  /// <param name="_quickSlotType"></param>
  /// <param name="ID"></param>
  public void QuickSlot_Equipe(SlotInventory sl, QuickSlot.Type _quickSlotType, int ID = 0) {
    // ID picks the consumable index, or 0 for the first usable slot and any other value for the
    // second. Clearing the selected consumable moves the HUD selection on; NOTHING returns before
    // the slots are refreshed.
    switch (_quickSlotType) {
      case QuickSlot.Type.Consumable:
        quickSlot_Consumable[ID].mySlot = sl;
        if ((sl == null) && (GUIManager.Instance.hudQuickSlotManager.quickSlotConsumable_SelectedID == ID)) {
          GUIManager.Instance.hudQuickSlotManager.FindNextConsumable(1);
        }
        break;
      case QuickSlot.Type.Usable:
        if (ID == 0)
          quickSlot_Usable1.mySlot = sl;
        else
          quickSlot_Usable2.mySlot = sl;
        break;
      case QuickSlot.Type.Weapon:
        quickSlot_Weapon.mySlot = sl;
        break;
      case QuickSlot.Type.NOTHING:
        return;
      default:
        break;
    }
    GUIManager.GUISheet.inventoryArea.ActualizeQuickSlotsInSlots();
  }



  #endregion HOT SLOTY
}
