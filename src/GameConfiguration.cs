/*
 * Loads the game's tuning values and keeps them in static fields that the rest of the game reads.
 * Awake first builds default path and main settings. It then replaces them with JSON text read
 * through MainManager when that text exists, and loads a list of partial configs keyed by day
 * number. ActualizeConfig picks the partial config for the current game day, or blends two of
 * them, into the static config field. RecountAll then builds lookup tables, the freeze graph and
 * the warm resistance table from the loaded values, so it has to run again after goldenConfig is
 * replaced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Polenter.Serialization;
/// <summary>
/// Instance is assigned in Awake, and the static members RecountAll and GetDefaultWarmResistance
/// read and write through Instance, so this component must have woken before either of them is
/// called.
/// </summary>
public class GameConfiguration : MonoBehaviour {
	
    /// <summary>
    /// Filled from the "pathConfig" text in Load through JsonUtility. Each field defaults to an
    /// empty string, so with no file every path is empty.
    /// </summary>
    [Serializable]
    public class PathGameConfigurationData
    {
        public string folder_XML = string.Empty;
        public string file_conversationKeys = string.Empty;
        public string file_ItemDatabase= string.Empty;
        public string file_conversationArchetypes = string.Empty;
        public string file_defaultTestingItems = string.Empty;
        /// <summary>
        /// RecountAll passes this path to HoboGraph.LoadGraph. When that returns null, the graph is
        /// taken from the Config/graphTimeToFreeze resource instead.
        /// </summary>
        public string graphtimeToFreeze_File = string.Empty;
        
    }
    //Global config
    [Serializable]
    public class GameConfigurationData
    {
        //Config with DayCount
        [NonSerialized]
        public Dictionary<int, PartialGameConfigurationData> configs;
        /// <summary>
        /// Both fields above are NonSerialized, so JsonUtility skips them and LoadConfigs rebuilds
        /// them. configDayCount is indexed by day: entry d holds the key in configs of the config
        /// in force on day d. With the default list it holds twenty 0 entries followed by one 20.
        /// </summary>
        [NonSerialized]
        public List<int> configDayCount;
        //Config that loads on start
        [Serializable]
        public class GameConfigurationConfig
        {
            /// <summary>
            /// dayCount is the day from which this partial config applies, and nameFile is the
            /// resource or file name without extension.
            /// </summary>
            public int dayCount;
            public string nameFile = string.Empty;
            public GameConfigurationConfig() { }
            public GameConfigurationConfig(int _dayCount, string _nameFile)
            {
                dayCount = _dayCount;
                nameFile = _nameFile;
            }
        }
        /// <summary>
        /// The two defaults are day 0 and day 20. LoadConfigs expects this array in ascending
        /// dayCount, because a key smaller than the previous one adds no padding entries to
        /// configDayCount. The array is serialized, so goldenConfig JSON can replace it.
        /// </summary>
        public GameConfigurationConfig[] configsFromJson = new GameConfigurationConfig[2]{
                    new GameConfigurationConfig(0, "config_0"),
                    new GameConfigurationConfig(20, "config_20")
                };



        //Time
        public float timeSpeed = 30;
        public float miniGame_Speed = 700;
        public int shop_MinCountOfitems = 6;
        public int shop_MaxCountOfitems = 12;
        /// <summary>
        /// actualDayCount holds the key of the config in force, and lastDayCount holds the day
        /// ActualizeConfig last handled. Both are NonSerialized and start at -1, so they start over
        /// with every new GameConfigurationData.
        /// </summary>
        [NonSerialized]
        public int actualDayCount = -1;
        [NonSerialized]
        public int lastDayCount = -1;
        public int conversationMAXCountOption = 3;
        public int notificationHowLongShowed_RS = 3;
        /// <summary>
        /// Has no initializer, so it is 0 unless the JSON sets it. RecountAll copies it and
        /// time_DefaultCloseHours into Instance.defaultOpenHours.
        /// </summary>
        public float time_DefaultOpenHour;
        public float time_DefaultCloseHours = 12;
        public int generate_BaseLocker_RS = 1200;




        [Serializable]
        public class BinConfig
        {
            public int Shrapnel_Health = -1;
            public int BigShrapnel_Health = -5;
            public float Shrapnel_Durability = -1;
            public float Shrapnel_Smell = 10;
            public float BigShrapnel_Smell = 20;
            public float InstantSmell = 0.01f;
        }
        /// <summary>
        /// Each nested group is created by its field initializer, so a freshly constructed
        /// GameConfigurationData has every group filled with the defaults shown.
        /// </summary>
        public BinConfig bin = new BinConfig();

        public int generate_VendingMachine_RS = 300;







        /// <summary>
        /// The Header and Space attributes only group fields in the Unity inspector and do not
        /// change serialization.
        /// </summary>
        [Serializable]
        public class CharConfig
        {
            //buffs
            [Header("Buffs")]
            [Header("Character")]
            public float buffConfidenceBT = 20;
            public float buffHealingForInterval = 0.2f;
            public float buffFaithForInterval = 1f;
            public float buffCureForInterval = -1f;
            public float buffWarmingForInterval = 10f;
            public float buffDeodorForInterval = -10;

            //gear
            [Header("Smell Gear")]
            public float intervalGearDegradation_RS = 60;
            public float gearChangeSmell_Point = 0.001f;

            //ChangingParameters
            [Header("ChangingParameters")]
            public float intervalCheckRepeatingEffects_RS = 2;
            /// <summary>
            /// Also the divisor inside RecountAll's abuseChange_Percent. With the defaults, 20 / 2
            /// gives 10 checks, so changing this interval changes the per-check abuse change.
            /// </summary>
            public float intervalCheckParameters_RS = 2;
            public float changeSmell_Percent = 0.1f;
            public float warm_InWetStage1 = -2;
            public float illness_InWarmStage0 = 0.08f;
            public float illness_InWarmStage1 = 0.4f;

            /// <summary>
            /// Rates per 1 RS for the three movement states. Running is the only negative default.
            /// </summary>
            public float staminaChangeFor1RS_Walking = 3;
            public float staminaChangeFor1RS_Running = -2.5f;
            public float staminaChangeFor1RS_Stay = 6;
        }
        public CharConfig character = new CharConfig();

        
    	[Space]
        public float ReactDistance = 3;
        public float InteractoReactDistance = 3;
        public float InteractoShowDistance = 9;
        /// <summary>
        /// A byte field, so any value read into it has to fit 0 to 255.
        /// </summary>
        public byte InteractoIconFade = 30;


        /// <summary>
        /// Each list holds one value sequence per behaviour id. The lists differ in length: four
        /// entries for most, two for toxicity resistance and immunity.
        /// </summary>
        [Serializable]
        public class HideoutBehaviourConfig
        {
           public List< float > regenerate_Healing;
           public List< float > regenerate_Cure;
           public List< float > regenerate_Faith;
           public List< float > boost_WarmResistance;
           public List< float > boost_WetResistance;
           public List< float > boost_ToxicityResistance;
           public List< float > boost_Immunity;
           public List< float > stash;

            /// <summary>
            /// The lists are built here rather than in field initializers, so every instance made
            /// through this constructor starts with all eight lists filled.
            /// </summary>
            public HideoutBehaviourConfig()
            {
                regenerate_Healing = new List< float > ();
                regenerate_Healing.Add(10);
                regenerate_Healing.Add(8);
                regenerate_Healing.Add(5);
                regenerate_Healing.Add(3);

                regenerate_Cure = new List< float > ();
                regenerate_Cure.Add(10);
                regenerate_Cure.Add(8);
                regenerate_Cure.Add(5);
                regenerate_Cure.Add(3);

                regenerate_Faith = new List< float > ();
                regenerate_Faith.Add(10);
                regenerate_Faith.Add(8);
                regenerate_Faith.Add(5);
                regenerate_Faith.Add(3);

                boost_WarmResistance = new List< float > ();
                boost_WarmResistance.Add(10);
                boost_WarmResistance.Add(8);
                boost_WarmResistance.Add(6);
                boost_WarmResistance.Add(4);

                boost_WetResistance = new List< float > ();
                boost_WetResistance.Add(15);
                boost_WetResistance.Add(12);
                boost_WetResistance.Add(8);
                boost_WetResistance.Add(4);

                boost_ToxicityResistance = new List< float > ();
                boost_ToxicityResistance.Add(20);
                boost_ToxicityResistance.Add(20);

                boost_Immunity = new List< float > ();
                boost_Immunity.Add(20);
                boost_Immunity.Add(20);

                stash = new List< float >();
                stash.Add(10);
                stash.Add(20);
                stash.Add(30);
                stash.Add(40);
            }
           /// <summary>
           /// Maps ids 1 to 8 onto the eight lists in declaration order. Any other id, including 0,
           /// gets a new one-element list holding 0. For known ids the stored list itself is
           /// returned, so a caller that edits it changes the config.
           /// </summary>
           public List<float> GetHideoutBehaviourValues(uint id)
           {
             switch(id)
             {
               case 1: return regenerate_Healing;
               case 2: return regenerate_Cure;
               case 3: return regenerate_Faith;
               case 4: return boost_WarmResistance;
               case 5: return boost_WetResistance;
               case 6: return boost_ToxicityResistance;
               case 7: return boost_Immunity;
               case 8: return stash;
             }
             List< float > temp = new List<float>();
             temp.Add(0);
             return temp;
           }
        }
        public HideoutBehaviourConfig hideoutBehaviour = new HideoutBehaviourConfig();



        public float restLength_RS = 150;
        public float restWarmDecreaseEverySec = -2.3f;

        public float poopLength_RS = 20;
        public float poopWarmDecreaseFor1RS = -0.5f;
        /// <summary>
        /// One declaration that defines three separate serialized float fields.
        /// </summary>
        public float poopGreatNeed_ChangeForInterval = -20f,
        poopSmell_ChangeForInterval = 10f,
        poopMorale_ChangeForInterval = 10f;




        /// <summary>
        /// Holds four experience amounts, one per minigame result grade. The parameterless
        /// constructor leaves the initializer values 20, 10, 0, 10.
        /// </summary>
        [Serializable]
        public class SkillConfigMinigame
        {
            public SkillConfigMinigame() { }
            public SkillConfigMinigame(int _expForExcelent, int _expForGood,int _expForNeutral, int _expForBad)
            {
                expForExcelent = _expForExcelent;
                expForGood = _expForGood;
                expForNeutral = _expForNeutral;
                expForBad = _expForBad;
            }

            /// <summary>
            /// expForNeutral has no initializer, so it is 0 unless the four-argument constructor or
            /// the JSON sets it.
            /// </summary>
            public int expForExcelent = 20,  expForGood= 10, expForNeutral, expForBad = 10;
        }

        [Serializable]
       public class SkillConfig
        {
            /// <summary>
            /// Has no initializer, so it defaults to 0, unlike the basic (50) and expert (25)
            /// percentages below.
            /// </summary>
            public int masterPercentOfGarbage;

            /// <summary>
            /// Every reward below passes (20, 10, 10, 10), so neutral results give 10 here instead
            /// of the parameterless default of 0.
            /// </summary>
            [Header("Skills")]
            [Header("Minigame")]
            public SkillConfigMinigame reward_Talk = new SkillConfigMinigame(20, 10, 10, 10);
            public SkillConfigMinigame reward_Stealing = new SkillConfigMinigame(20, 10, 10, 10);
            public SkillConfigMinigame reward_Trading = new SkillConfigMinigame(20, 10, 10, 10);
            public SkillConfigMinigame reward_Begging = new SkillConfigMinigame(20, 10, 10, 10);
            public SkillConfigMinigame reward_Crafting = new SkillConfigMinigame(20, 10, 10, 10);
            public SkillConfigMinigame reward_Bufeting = new SkillConfigMinigame(20, 10, 10, 10);

            [Header("Talk")]
            public int expForStepInConversation = 5;

            [Header("Buffeting")]
            public int expForStepInRubbin = 1;
            public int basicPercentOfGarbage = 50;
            public int expertPercentOfGarbage = 25;
            [Header("LockPicking")]
            public int lockpick_expForEasyLock = 10;
            public int lockpick_expForMediumLock = 30;
            public int lockpick_expForHardLock = 50;

            public int[] expNeeded = {300,500,700,900,1200,1500,1800,2000,2500,0};
            [Header("StealSankce")]
            public int stealMoraleSanction = -30;
        }
        public SkillConfig skill = new SkillConfig();


        /// <summary>
        /// The parameterless constructor gives maxUses 50 and addictionChange_Percent -1. The
        /// instances in CharacterAddictionsConfig pass 5000 instead.
        /// </summary>
        [Serializable]
        public class CharacterAddictionConfig
        {
            public CharacterAddictionConfig() { }
            public CharacterAddictionConfig(int _maxUses, Single _addictionChangePercent)
            {
                maxUses = _maxUses;
                addictionChange_Percent = _addictionChangePercent;
            }
            public int maxUses = 50;
            public Single addictionChange_Percent = -1f;
        }

        [Serializable]
        public class CharacterAddictionsConfig
        {
            /// <summary>
            /// Never read from JSON. RecountAll computes it as 100 / (timeToResetAbuse_RS /
            /// intervalCheckParameters_RS), which gives 100 / (20 / 2) = 10 with the defaults.
            /// </summary>
            [NonSerialized]
            public float abuseChange_Percent;
            public int countUsesToStartWarning = 5;
            public float changeAddictAfterUseItem = 33.0f;
            public float resetWarning_RS = 30;
            public float timeToResetAbuse_RS = 20;

            /// <summary>
            /// RecountAll stores these same instances in the static addictions dictionary by type,
            /// so a change made through either reference shows up in both.
            /// </summary>
            public CharacterAddictionConfig addictionAlcohol = new CharacterAddictionConfig(5000, -1f);
            public CharacterAddictionConfig addictionDrugs = new CharacterAddictionConfig(5000, -1f);
            public CharacterAddictionConfig addictionCroissant = new CharacterAddictionConfig(5000, -1f);
            public CharacterAddictionConfig addictionCigarettes = new CharacterAddictionConfig(5000, -1f);
            public CharacterAddictionConfig addictionTroll = new CharacterAddictionConfig(5000, -1f);
        }
        [Space]
        public CharacterAddictionsConfig addictions = new CharacterAddictionsConfig();


        [Serializable]
        public class HideoutConfig
        {
            public int maxSpace;
            public int maxLoadout;
            public List<int> hideoutInterior_Loadouts;
            public int maxCountBehaviour;
            public int defaultStash;

            /// <summary>
            /// Sets the defaults. hideoutInterior_Loadouts starts as 1, 3, 6.
            /// </summary>
            public HideoutConfig() {
                maxSpace = 150;
                maxLoadout = 150;

                hideoutInterior_Loadouts = new List<int>();
                hideoutInterior_Loadouts.Add(1);
                hideoutInterior_Loadouts.Add(3);
                hideoutInterior_Loadouts.Add(6);

                maxCountBehaviour = 7;
                defaultStash = 10;
            }
        
        }
        [Space]
        public HideoutConfig hideout = new HideoutConfig();

        [Serializable]
        public class ConversationConfig
		{
			/// <summary>
			/// Has no initializer, so it defaults to 0.
			/// </summary>
			public int NPCTolerance;
			public int conversationDefaultBT =10;
			public int conversationSkill_LvlPlusBT = 5;
			public int conversationDefaultAngry_RS = 3000;
			public int IntervalRestoreBT_RS = 300;
			public int Restore_BT = 5;
			public int IntervalRestoreShop_RS = 2400;
			public int NPCSmellStage1_percent = 50;
			public int minChanceToTalk_percent = 20;
			public int maxChanceToTalk_percent = 90;
			public float reputationNeedStar1 =30;
			public float reputationNeedStar2 =70;
            public float reputationNeedStar3 =50;
		}
        public ConversationConfig conversation = new ConversationConfig();

        [Serializable]
	    public class BuffConfig
	    {
		    public int time_RS = 300;
		    public int timeHideout_RS = 600;
		    public int[] Percent = {0,20,40,60,40,50};
        }
        public BuffConfig buff = new BuffConfig();

        [Serializable]
	    public class FireplaceConfig
	    {
		    public Single fireplaceDistance = 4;
		    public int fireplaceTime_RS = 30;
	    }
        public FireplaceConfig fireplace = new FireplaceConfig();


        public float warmSaveZone = 3;
        /// <summary>
        /// Pairs an integer temperature with a resistance value. RecountAll turns the node array
        /// into a dictionary keyed by temperature.
        /// </summary>
        [Serializable]
	    public class DefWarmResistanceNode
	    {
            public DefWarmResistanceNode() { }
            public DefWarmResistanceNode(int _temp, float _val)
            {
                temp = _temp;
                value = _val;
            }

		    public int temp;
		    public float value;
	    }
	    [Serializable]
	    public class DefaultWarmResistanceConfig
	    {
		    /// <summary>
		    /// Ordered from the highest temperature (16) down to the lowest (-14), one node per
		    /// integer. RecountAll takes the first node as the maximum and the last as the minimum.
		    /// GetDefaultWarmResistance looks up every clamped integer in between, so a replacement
		    /// array must stay descending with no gaps and no repeated temperatures: a repeat
		    /// throws in Dictionary.Add, and a gap throws on lookup.
		    /// </summary>
		    public DefWarmResistanceNode[] nodes = {
                    new DefWarmResistanceNode(16,9f),
                    new DefWarmResistanceNode(15,17f),
                    new DefWarmResistanceNode(14,19f),
                    new DefWarmResistanceNode(13,22f),
                    new DefWarmResistanceNode(12,25f),
                    new DefWarmResistanceNode(11,28f),
                    new DefWarmResistanceNode(10,30f),
                    new DefWarmResistanceNode(9,33f),
                    new DefWarmResistanceNode(8,35f),
                    new DefWarmResistanceNode(7,38f),
                    new DefWarmResistanceNode(6,40f),
                    new DefWarmResistanceNode(5,43f),
                    new DefWarmResistanceNode(4,46f),
                    new DefWarmResistanceNode(3,50f),
                    new DefWarmResistanceNode(2,53f),
                    new DefWarmResistanceNode(1,56f),
                    new DefWarmResistanceNode(0,60f),
                    new DefWarmResistanceNode(-1,63f),
                    new DefWarmResistanceNode(-2,66f),
                    new DefWarmResistanceNode(-3,70f),
                    new DefWarmResistanceNode(-4,73f),
                    new DefWarmResistanceNode(-5,76f),
                    new DefWarmResistanceNode(-6,80f),
                    new DefWarmResistanceNode(-7,83f),
                    new DefWarmResistanceNode(-8,86f),
                    new DefWarmResistanceNode(-9,90f),
                    new DefWarmResistanceNode(-10,93f),
                    new DefWarmResistanceNode(-11,96f),
                    new DefWarmResistanceNode(-12,100f),
                    new DefWarmResistanceNode(-13,100f),
                    new DefWarmResistanceNode(-14,100f)
                };
	    }

	    public DefaultWarmResistanceConfig graphWarmReistance = new DefaultWarmResistanceConfig();


        /// <summary>
        /// Builds configs and configDayCount from configsFromJson. Each entry is read, parsed and
        /// checked. An entry that fails any step is skipped, and the gap it leaves is filled by the
        /// previous key in the day table.
        /// </summary>
        public void LoadConfigs(bool fromResource)
        {
            fromResource = true;
            // New collections on every call, so nothing from an earlier load survives.
            configDayCount = new List<int>();
            configs = new Dictionary<int, PartialGameConfigurationData>();
            string folder;

            if (fromResource)
            {
                // A path relative to a Resources folder. Resources.Load takes it without a file
                // extension.
                folder = "Config/";
            }
            else
            {
                // Files on disk are read from this folder plus the entry name plus ".txt".
                folder = MainManager.GetConfigFolder();
            }



            // lastKey is the key most recently stored in configs, or 0 before any is stored. The
            // padding loop fills configDayCount with it up to the new key.
            int lastKey = 0;
            for (int i = 0; i < configsFromJson.Length; i++)
            {
                int currentKey = configsFromJson[i].dayCount;

                // With keys 0 then 20, the first pass adds nothing and the second adds 0 twenty
                // times, so days 0 to 19 map to key 0.
                for (int t = 0; t < currentKey - lastKey; t++)
                {
                    configDayCount.Add(lastKey);
                }

                // Try Read Config From Storage
                string tempFilePath = configsFromJson[i].nameFile;

                bool isDefaultConfigWasLoaded;
                string result = string.Empty;
                if (fromResource)
                {
                    // Resources.Load returns null when no such text asset exists, and result then
                    // stays empty.
                    TextAsset textAsset = Resources.Load<TextAsset>(folder + tempFilePath);
                    if (textAsset != null)
                    {
                        if (textAsset.text != null)
                        {
                            isDefaultConfigWasLoaded = true;
                            result = textAsset.text;
                        }
                    }
                }
                else
                {
                    // When the file is missing, result stays empty and the empty-text branch below
                    // handles it.
                    isDefaultConfigWasLoaded = File.Exists(folder + tempFilePath + ".txt");
                    if (isDefaultConfigWasLoaded)
                    {
                        result = File.ReadAllText(folder + tempFilePath + ".txt");
                    }
                }

                string JSONvalue = result;

                PartialGameConfigurationData tempConfig;

                //IF EMPTY
                if (result == string.Empty)
                {
                    // From disk, empty text falls back to a default PartialGameConfigurationData
                    // under this key. From resources the entry is skipped, and lastKey keeps its
                    // previous value.
                    if (!fromResource)
                    {
                        tempConfig = new PartialGameConfigurationData();
                    }
                    else continue;
                }
                //IF NOT EMPTY
                else
                {
                    try
                    {
                        // Malformed JSON makes FromJson throw. The exception is logged in the
                        // catch below and the entry is skipped.
                        tempConfig = JsonUtility.FromJson<PartialGameConfigurationData>(JSONvalue);
                        //Count ,
                        var temp = ",";
                        // Splitting on commas counts pieces in the loaded text and in a freshly
                        // serialized default. A text with one field fewer has one comma fewer, so
                        // the counts differ and a resource entry is dropped.
                        var countG = JSONvalue.Split(temp.ToCharArray()).Length;
                        var countT = JsonUtility.ToJson(new PartialGameConfigurationData()).Split(temp.ToCharArray()).Length;
                        if (countG != countT && fromResource)
                        {
                            continue;
                        }
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(e);
                        continue;
                    }
                }

                // On a repeated key, the first config stays, an error is logged, and lastKey does
                // not move.
                if (!configs.ContainsKey(currentKey))
                {
                    // dayCount is NonSerialized, so JSON never sets it. It is filled here from the
                    // list entry, and Combine and ActualizeConfig rely on it.
                    tempConfig.dayCount = currentKey;
                    configs.Add(currentKey, tempConfig);
                    lastKey = currentKey;
                    // The final key is appended once so that configDayCount has an entry at its
                    // own index. With the defaults the table has 21 entries, and index 20 maps to
                    // 20.
                    if (i == configsFromJson.Length - 1)
                    {
                        configDayCount.Add(currentKey);
                    }
                }
                else
                {
                    Debug.LogError("PartialConfig with name: " + configsFromJson[i].nameFile + " and daycount " + currentKey + " is already ADDED");
                }
            }
        }

        /// <summary>
        /// Sets the static config for a day; with the default argument -1 the day comes from
        /// GameTime.getDay(). It relies on LoadConfigs having filled configs and configDayCount.
        /// </summary>
        public void ActualizeConfig(int dayCOUNTTEMP = -1)
        {
            int currentDayCOUNT = dayCOUNTTEMP;
            if (currentDayCOUNT == -1)
            {
                currentDayCOUNT = GameTime.getDay();
            }
            // Calling again for the same day returns at once, so the blend is not rebuilt on every
            // call.
            if (lastDayCount == currentDayCOUNT)
            {
                return;
            }

            // Days past the table use the last stored config unblended. With the 21-entry default
            // table, day 25 gives configs[20].
            if (currentDayCOUNT >= configDayCount.Count)
            {
                GameConfiguration.config = configs[configDayCount[configDayCount.Count - 1]];
                lastDayCount = currentDayCOUNT;
                actualDayCount = GameConfiguration.config.dayCount;
            }
            else if (currentDayCOUNT <= 0)
            {
                // Day 0 and negative days use key 0, so configs must hold a config with dayCount
                // 0.
                lastDayCount = currentDayCOUNT;
                GameConfiguration.config = configs[0];
                actualDayCount = 0;
            }
            else
            {
                
                // For day 10 with the defaults: configDayCount[10] is 0, so the current config is
                // configs[0].
                actualDayCount = configDayCount[currentDayCOUNT];
                PartialGameConfigurationData tempCurrConf = configs[actualDayCount];
                int FutureKey = actualDayCount;
                // Searches forward for the first day whose key differs, which is the next config.
                // For day 10 this finds index 20, so FutureKey is 20. When no later key exists,
                // FutureKey stays equal to the current key and Combine returns the current config.
                for (int i = currentDayCOUNT + 1; i < configDayCount.Count; i++)
                {
                    if (actualDayCount != configDayCount[i])
                    {
                        FutureKey = configDayCount[i];
                        break;
                    }
                }
                PartialGameConfigurationData tempFutConf = configs[FutureKey];
                lastDayCount = currentDayCOUNT;
                // For day 10 this blends configs[0] and configs[20] halfway. The result may be a
                // stored instance or a newly built one.
                GameConfiguration.config = PartialGameConfigurationData.Combine(tempCurrConf, tempFutConf, lastDayCount);
            }
        }
    }

    /// <summary>
    /// Holds the rates that can vary with the game day. Only these fields take part in the blend in
    /// Combine.
    /// </summary>
    [Serializable]
    public class PartialGameConfigurationData
    {
        /// <summary>
        /// Set by LoadConfigs from the list entry. A new object built by Combine's blend keeps the
        /// default 0.
        /// </summary>
        [NonSerialized]
        public int dayCount;
        [Serializable]
        public class CharConfig
        {
            public float wetChange_Percent = -10;
            public float foodChange_Percent = -0.07f;
            public float toxicityChange_Percent = -0.5f;
            public float alcoholChange_Percent = -0.5f;
            public float freshnessChange_Percent = -0.08f;
            public float moraleChange_Percent = -0.1f;
        }
        public CharConfig character = new CharConfig();

        [Serializable]
        public class CharacterRepeatableEffectsConfig
        {
            public float foodStage1_healthRepeatable = -0.1f;
            public float freshnesStage1_healthRepeatable = -0.1f;
            public float warmStage1_healthRepeatable = -0.1f;
            public float warmStage1_illnessRepeatable = 0.1f;
            public float wetStage1_warmRepeatable = -0.1f;
            public float moraleStage1_healthRepeatable = -0.1f;
            public float illnessStage1_healthRepeatable = -0.05f;
            public float illnessStage2_healthRepeatable = -0.1f;
            public float toxicityStage1_healthRepeatable = -0.05f;
            public float toxicityStage2_healthRepeatable = -0.1f;
            public float greatNeedStage1_moraleRepeatable = -0.05f;
            public float greatNeedStage2_moraleRepeatable = -0.1f;
            public Single addictionAlcohol_moraleRepeatable = -1f;
            public Single addictionDrugs_moraleRepeatable = -1f;
            public Single addictionCroissant_moraleRepeatable = -1f;
            public Single addictionCigarettes_moraleRepeatable = -1f;
            public Single addictionTroll_moraleRepeatable = -1f;

            /// <summary>
            /// Returns the field that matches the enum value, and 0 for any value not listed.
            /// </summary>
            public float GetStatusRepeatingEffectValue(CharacterStatus.Effect.ValueType vType)
            {
                switch (vType)
                {
                    default:
                        break;
                    case CharacterStatus.Effect.ValueType.foodStage1_healthRepeatable:
                        return foodStage1_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.freshnesStage1_healthRepeatable:
                        return freshnesStage1_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.warmStage1_healthRepeatable:
                        return warmStage1_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.warmStage1_illnessRepeatable:
                        return warmStage1_illnessRepeatable;
                    case CharacterStatus.Effect.ValueType.moraleStage1_healthRepeatable:
                        return moraleStage1_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.illnessStage1_healthRepeatable:
                        return illnessStage1_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.illnessStage2_healthRepeatable:
                        return illnessStage2_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.toxicityStage1_healthRepeatable:
                        return toxicityStage1_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.toxicityStage2_healthRepeatable:
                        return toxicityStage2_healthRepeatable;
                    case CharacterStatus.Effect.ValueType.greatNeedStage1_moraleRepeatable:
                        return greatNeedStage1_moraleRepeatable;
                    case CharacterStatus.Effect.ValueType.greatNeedStage2_moraleRepeatable:
                        return greatNeedStage2_moraleRepeatable;

                    case CharacterStatus.Effect.ValueType.addictionAlcohol_moraleRepeatable:
                        return addictionAlcohol_moraleRepeatable;
                    case CharacterStatus.Effect.ValueType.addictionDrugs_moraleRepeatable:
                        return addictionDrugs_moraleRepeatable;
                    case CharacterStatus.Effect.ValueType.addictionCroissant_moraleRepeatable:
                        return addictionCroissant_moraleRepeatable;
                    case CharacterStatus.Effect.ValueType.addictionCigarettes_moraleRepeatable:
                        return addictionCigarettes_moraleRepeatable;
                    case CharacterStatus.Effect.ValueType.addictionTroll_moraleRepeatable:
                        return addictionTroll_moraleRepeatable;

                    case CharacterStatus.Effect.ValueType.wetStage1_warmRepeatable:
                        return wetStage1_warmRepeatable;
                }
                return 0;
            }
        }
        [Space]
        public CharacterRepeatableEffectsConfig statusRepeatingEffects = new CharacterRepeatableEffectsConfig();

        /// <summary>
        /// Blends two configs linearly by day, where conf1 is the earlier config and conf2 the
        /// later.
        /// </summary>
        public static PartialGameConfigurationData Combine(PartialGameConfigurationData conf1, PartialGameConfigurationData conf2, int dayCount)
        {
            // With one input null the other is returned as is, and with both null an error is
            // logged and null returned.
            if (conf1 == null && conf2 == null)
            {
                Debug.LogError("PartialGamConfigurationData.Combine both config are null");
                return null;
            }
            if (conf1 == null)
            {
                return conf2;
            }
            if (conf2 == null)
            {
                return conf1;
            }
            // Equal days return conf1. This also keeps the division below from having a zero
            // denominator.
            if (conf1.dayCount == conf2.dayCount)
            {
                return conf1;
            }



            // a is the fraction of the way from conf1's day to conf2's. For days 0 and 20 at day
            // 10, a = (10 - 0) / (20 - 0) = 0.5 and notA = 0.5, so each field is the plain
            // average.
            float a = ((float)dayCount - conf1.dayCount) / (conf2.dayCount - conf1.dayCount);

            // At or past conf2's day, conf2 itself is returned, not a copy.
            if (a >= 1)
            {
                return conf2;
            }
            float notA = 1 - a;
            // Nested member initializers set fields on the objects created by the new instance's
            // field initializers. A field added to either nested class but not listed here keeps
            // its default instead of being blended.
            PartialGameConfigurationData temp = new PartialGameConfigurationData()
            {
                character =
                {
                    wetChange_Percent = conf1.character.wetChange_Percent * notA + conf2.character.wetChange_Percent * a,
                    foodChange_Percent = conf1.character.foodChange_Percent * notA + conf2.character.foodChange_Percent * a,
                    toxicityChange_Percent = conf1.character.toxicityChange_Percent * notA + conf2.character.toxicityChange_Percent * a,
                    alcoholChange_Percent = conf1.character.alcoholChange_Percent * notA + conf2.character.alcoholChange_Percent * a,
                    freshnessChange_Percent = conf1.character.freshnessChange_Percent * notA + conf2.character.freshnessChange_Percent * a,
                    moraleChange_Percent = conf1.character.moraleChange_Percent * notA + conf2.character.moraleChange_Percent * a
                },
                statusRepeatingEffects =
                    {
                        foodStage1_healthRepeatable = conf1.statusRepeatingEffects.foodStage1_healthRepeatable * notA + conf2.statusRepeatingEffects.foodStage1_healthRepeatable * a,
                        freshnesStage1_healthRepeatable = conf1.statusRepeatingEffects.freshnesStage1_healthRepeatable * notA + conf2.statusRepeatingEffects.freshnesStage1_healthRepeatable * a,
                        warmStage1_healthRepeatable = conf1.statusRepeatingEffects.warmStage1_healthRepeatable * notA + conf2.statusRepeatingEffects.warmStage1_healthRepeatable * a,
                        warmStage1_illnessRepeatable = conf1.statusRepeatingEffects.warmStage1_illnessRepeatable * notA + conf2.statusRepeatingEffects.warmStage1_illnessRepeatable * a,
                        wetStage1_warmRepeatable = conf1.statusRepeatingEffects.wetStage1_warmRepeatable * notA + conf2.statusRepeatingEffects.wetStage1_warmRepeatable * a,
                        moraleStage1_healthRepeatable = conf1.statusRepeatingEffects.moraleStage1_healthRepeatable * notA + conf2.statusRepeatingEffects.moraleStage1_healthRepeatable * a,
                        illnessStage1_healthRepeatable = conf1.statusRepeatingEffects.illnessStage1_healthRepeatable * notA + conf2.statusRepeatingEffects.illnessStage1_healthRepeatable * a,
                        illnessStage2_healthRepeatable = conf1.statusRepeatingEffects.illnessStage2_healthRepeatable * notA + conf2.statusRepeatingEffects.illnessStage2_healthRepeatable * a,
                        toxicityStage1_healthRepeatable = conf1.statusRepeatingEffects.toxicityStage1_healthRepeatable * notA + conf2.statusRepeatingEffects.toxicityStage1_healthRepeatable * a,
                        toxicityStage2_healthRepeatable = conf1.statusRepeatingEffects.toxicityStage2_healthRepeatable * notA + conf2.statusRepeatingEffects.toxicityStage2_healthRepeatable * a,
                        greatNeedStage1_moraleRepeatable = conf1.statusRepeatingEffects.greatNeedStage1_moraleRepeatable * notA + conf2.statusRepeatingEffects.greatNeedStage1_moraleRepeatable * a,
                        greatNeedStage2_moraleRepeatable = conf1.statusRepeatingEffects.greatNeedStage2_moraleRepeatable * notA + conf2.statusRepeatingEffects.greatNeedStage2_moraleRepeatable * a,
                        addictionAlcohol_moraleRepeatable = conf1.statusRepeatingEffects.addictionAlcohol_moraleRepeatable * notA + conf2.statusRepeatingEffects.addictionAlcohol_moraleRepeatable * a,
                        addictionDrugs_moraleRepeatable = conf1.statusRepeatingEffects.addictionDrugs_moraleRepeatable * notA + conf2.statusRepeatingEffects.addictionDrugs_moraleRepeatable * a,
                        addictionCroissant_moraleRepeatable = conf1.statusRepeatingEffects.addictionCroissant_moraleRepeatable * notA + conf2.statusRepeatingEffects.addictionCroissant_moraleRepeatable * a,
                        addictionCigarettes_moraleRepeatable = conf1.statusRepeatingEffects.addictionCigarettes_moraleRepeatable * notA + conf2.statusRepeatingEffects.addictionCigarettes_moraleRepeatable * a,
                        addictionTroll_moraleRepeatable = conf1.statusRepeatingEffects.addictionTroll_moraleRepeatable * notA + conf2.statusRepeatingEffects.addictionTroll_moraleRepeatable * a
                    }
            };
            return temp;
        }
    }




	/// <summary>
	/// Set by ActualizeConfig to the stored or blended partial config for the current day.
	/// </summary>
	public static PartialGameConfigurationData config;
	/// <summary>
	/// Main settings, rebuilt in LoadDefaultConfig and replaced in Load when JSON text is found.
	/// </summary>
	public static GameConfigurationData goldenConfig;
	/// <summary>
	/// Set in LoadDefaultConfig, then replaced in Load.
	/// </summary>
	public static PathGameConfigurationData pathConfig;
	/// <summary>
	/// Assigned in Awake.
	/// </summary>
	public static GameConfiguration Instance;
		

	/// <summary>
	/// Filled by RecountAll with the five addiction configs from goldenConfig, keyed by type.
	/// </summary>
	public static Dictionary<CharacterAddiction.TypeAddiction, GameConfigurationData.CharacterAddictionConfig> addictions = new Dictionary<CharacterAddiction.TypeAddiction, GameConfigurationData.CharacterAddictionConfig>();

	public HoboGraphData graphDefaultWarmResistances;
	public HoboGraphData graphTimeTofreeze;

	/// <summary>
	/// RecountAll writes the open hour to x and the close hour to y.
	/// </summary>
	public Vector2 defaultOpenHours;

	/// <summary>
	/// Bounds for clamping in GetDefaultWarmResistance, taken from the first and last warm
	/// resistance nodes.
	/// </summary>
	int minDefaultTemperature;
	int maxDefaultTemperature;
	
	/// <summary>
	/// Resistance by integer temperature, rebuilt by RecountAll from graphWarmReistance.nodes.
	/// </summary>
	Dictionary<int, float> defaultWarmResistances;


	//Awake
	void Awake () 
	{
		// Set first, because Load reaches RecountAll, which writes through Instance.
		Instance = this;
		// Defaults must exist before Load, because Load serializes pathConfig and goldenConfig to
		// JSON for the comma comparison in LoadJSON.
		LoadDefaultConfig();
		Load();
	}
	
	/// <summary>
	/// Replaces both static settings objects with new default instances.
	/// </summary>
	public void LoadDefaultConfig()
	{
		goldenConfig = new GameConfigurationData();
        pathConfig = new PathGameConfigurationData();
	}

    /// <summary>
    /// Reads the named config text into result and returns whether its comma-separated piece count
    /// differs from that of defaultJsonConfig. A missing file gives an empty result and false.
    /// pathConfigPath is always set, so callers can name the file in messages.
    /// </summary>
    public static bool LoadJSON(string nameFile, string defaultJsonConfig ,out string pathConfigPath, out string result)
    {
        bool needResave = false;
        pathConfigPath = MainManager.GetConfigFilePath(nameFile);
	    	if(File.Exists(pathConfigPath))
                {
                    result = File.ReadAllText(pathConfigPath);

                            string temp = ",";
                            // For example, a default with 9 commas splits into 10 pieces, and a
                            // file with 8 commas gives 9, which differs and returns true.
                            int countText = result.Split(temp.ToCharArray()).Length;
                            int countDefault = defaultJsonConfig.Split(temp.ToCharArray()).Length;
                            
                            if (countText != countDefault)
                            {
                                needResave = true;
                             }

                            CheatConsole.Log(nameFile+ ".txt was loaded from " + pathConfigPath + ( needResave ? " and was Resaved" : string.Empty));

                            return needResave;
                }
        result = string.Empty;
        return false;
    }

	public void Load()
	{
        string result;
        string pathConfigFile;
        // pathConfig is read first. Empty text leaves the default paths in place.
        bool needResave = LoadJSON("pathConfig", JsonUtility.ToJson(pathConfig), out pathConfigFile, out result);
        try
        {
            if (result != string.Empty)
                pathConfig = JsonUtility.FromJson<PathGameConfigurationData>(result);
            else
                pathConfig = new PathGameConfigurationData();
        }
        catch(Exception ee)
        {
            Debug.LogError(pathConfigFile + " is Broken");
            pathConfig = new PathGameConfigurationData();
            needResave = false;
        }

        // needFirstSave turns false only once goldenConfig text has been parsed, and is then
        // passed to LoadConfigs.
        bool needFirstSave = true;
        needResave = LoadJSON("goldenConfig", JsonUtility.ToJson(goldenConfig), out pathConfigFile, out result);
        try
        {
            if (result != string.Empty)
            {
                goldenConfig = JsonUtility.FromJson<GameConfigurationData>(result);
                needFirstSave = false;
            }
            else
                goldenConfig = new GameConfigurationData();
        }
        catch (Exception ee)
        {
            Debug.LogError(pathConfigFile + " is Broken");
            goldenConfig = new GameConfigurationData();
            needResave = false;
        }

        // Order matters here. LoadConfigs builds the day table, ActualizeConfig indexes into it to
        // set config, and RecountAll builds the rest from goldenConfig.
        goldenConfig.LoadConfigs(needFirstSave);
		goldenConfig.ActualizeConfig();
		RecountAll();
	}
	/// <summary>
	/// Builds the lookup values that depend on goldenConfig and pathConfig. It uses Instance, so
	/// Awake must have run first.
	/// </summary>
	public static void RecountAll()
	{
		// Cleared first because Dictionary.Add throws on an existing key and RecountAll can run
		// more than once.
		addictions.Clear();
		addictions.Add(CharacterAddiction.TypeAddiction.Alcohol, goldenConfig.addictions.addictionAlcohol);
		addictions.Add(CharacterAddiction.TypeAddiction.Cigarettes, goldenConfig.addictions.addictionCigarettes);
		addictions.Add(CharacterAddiction.TypeAddiction.Croissant, goldenConfig.addictions.addictionCroissant);
		addictions.Add(CharacterAddiction.TypeAddiction.Drugs, goldenConfig.addictions.addictionDrugs);
		addictions.Add(CharacterAddiction.TypeAddiction.Troll, goldenConfig.addictions.addictionTroll);

        // With the defaults, timeToResetAbuse_RS / intervalCheckParameters_RS = 20 / 2 = 10, so
        // the result is 100 / 10 = 10.
        goldenConfig.addictions.abuseChange_Percent = 100.0f / (goldenConfig.addictions.timeToResetAbuse_RS / goldenConfig.character.intervalCheckParameters_RS) ;

        // Called only after goldenConfig and the addiction table are ready.
        HideoutBehaviour.LoadAfterConfig();

        // The character may not exist yet, as during the first Awake. When it does, each of its
        // five addictions is told to pick up the new values.
        if (Character.Instance != null)
        {
            Character.Instance.addictionAlcohol.SetRecountConfig();
            Character.Instance.addictionCigarettes.SetRecountConfig();
            Character.Instance.addictionCroissant.SetRecountConfig();
            Character.Instance.addictionDrugs.SetRecountConfig();
            Character.Instance.addictionTroll.SetRecountConfig();
        }

		Instance.defaultOpenHours = new Vector3(goldenConfig.time_DefaultOpenHour, goldenConfig.time_DefaultCloseHours);


		// Tries the graph named in pathConfig first. When that returns null, it loads the graph
		// from the Config/graphTimeToFreeze resource.
		Instance.graphTimeTofreeze = HoboGraph.LoadGraph(pathConfig.graphtimeToFreeze_File);
        if (Instance.graphTimeTofreeze == null)
        {
            TextAsset text = Resources.Load("Config/graphTimeToFreeze") as TextAsset;
            Instance.graphTimeTofreeze = HoboGraph.LoadGraph(text);
        }


        // A new dictionary on each call, so entries from an earlier config do not linger.
        Instance.defaultWarmResistances = new Dictionary<int, float>();
        // Relies on the nodes being in descending order: the first node gives the maximum
        // temperature and the last gives the minimum.
        Instance.maxDefaultTemperature = goldenConfig.graphWarmReistance.nodes[0].temp;
        Instance.minDefaultTemperature = goldenConfig.graphWarmReistance.nodes[goldenConfig.graphWarmReistance.nodes.Length - 1].temp;
        for (int i = 0; i < goldenConfig.graphWarmReistance.nodes.Length; i++)
        {
            Instance.defaultWarmResistances.Add(goldenConfig.graphWarmReistance.nodes[i].temp, goldenConfig.graphWarmReistance.nodes[i].value);
        }

    }

    /// <summary>
    /// Returns the default warm resistance for a temperature, clamped into the table's range. With
    /// the defaults, 20 clamps to 16 and gives 9, -20 clamps to -14 and gives 100, and 5 gives 43.
    /// </summary>
    public static float GetDefaultWarmResistance(int temperature)
    {
        // Clamping keeps any input within the table's bounds, but a gap in the nodes inside that
        // range still throws on the lookup below.
        int temp = Mathf.Clamp(temperature,Instance.minDefaultTemperature, Instance.maxDefaultTemperature);
        return Instance.defaultWarmResistances[temp];
    }
}
