/*
 * Tests items, recipes, skills and character parameters against static state that
 * ItemsAndSkillsScene sets for one test and undoes in Dispose. Each Set call records how to put
 * one static back before replacing it. MakeCharacter builds a character and the managers it
 * reports to, in the order its setup needs them. Dispose empties the databases, destroys the
 * objects and then replays the recorded restores. The tests load an item file through MainManager,
 * copy items out of ItemDatabase, round-trip interiors through bits, and check parameter stages,
 * skill experience and mastery.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.Audio;
using Polenter.Serialization;
using UnityEngine;
using Xunit;

// The static state the item, skill and parameter jobs read: set for one test, put back after it.
public sealed class ItemsAndSkillsScene : IDisposable
{
    /// <summary>
    /// One restore per Set call, replayed in Dispose in the order recorded.
    /// </summary>
    readonly List<Action> undo = new List<Action>();
    readonly List<GameObject> objects = new List<GameObject>();
    /// <summary>
    /// A per-test file name, made unique by its Guid and deleted in Dispose.
    /// </summary>
    public readonly string TempFile = Path.Combine(Path.GetTempPath(), "itemdb-" + Guid.NewGuid() + ".xml");

    /// <summary>
    /// Captures old before setting now; passing the current value as now only records it for
    /// restoring.
    /// </summary>
    void Set<T>(T old, Action<T> set, T now) { undo.Add(() => set(old)); set(now); }

    public ItemsAndSkillsScene()
    {
        Set(GameConfiguration.goldenConfig, v => GameConfiguration.goldenConfig = v, new GameConfiguration.GameConfigurationData());
        Set(GameConfiguration.pathConfig, v => GameConfiguration.pathConfig = v, new GameConfiguration.PathGameConfigurationData());
        Set(StringsManager.strings_gui, v => StringsManager.strings_gui = v, new TranslatedStrings());
        Set(StringsManager.strings_items, v => StringsManager.strings_items = v, new TranslatedStrings());
        // Set to itself, so nothing changes now, but the value is recorded so Dispose can put it
        // back after InitItems has replaced it.
        Set(ItemDatabase.items, v => ItemDatabase.items = v, ItemDatabase.items);
        Set(RecipeDatabase.recipes, v => RecipeDatabase.recipes = v, RecipeDatabase.recipes);
        Set(GUIManager.recievedExperiences, v => GUIManager.recievedExperiences = v, new Dictionary<Skill.Type, int>());
        Set(MainManager.Instance, v => MainManager.Instance = v, MainManager.Instance);
        // The five spawn tables are captured as one tuple and restored together by tuple
        // deconstruction.
        var tables = (SpawnItemTableManager.tablesBin, SpawnItemTableManager.tablesSteal, SpawnItemTableManager.tablesShop, SpawnItemTableManager.tablesLocker, SpawnItemTableManager.tablesSell);
        Set(tables, v => (SpawnItemTableManager.tablesBin, SpawnItemTableManager.tablesSteal, SpawnItemTableManager.tablesShop, SpawnItemTableManager.tablesLocker, SpawnItemTableManager.tablesSell) = v, tables);
        // The instance statics start as null, so only what MakeCharacter builds is found.
        Set(Character.Instance, v => Character.Instance = v, null);
        Set(CharacterDatabase.Instance, v => CharacterDatabase.Instance = v, null);
        Set(HUDStatusManager.Instance, v => HUDStatusManager.Instance = v, null);
        Set(BigNotificationManager.Instance, v => BigNotificationManager.Instance = v, null);
        Set(AudioEffects.instance, v => AudioEffects.instance = v, null);
        // The addiction settings by kind, as GameConfiguration.RecountAll lists them.
        var config = GameConfiguration.goldenConfig.addictions;
        // The addiction dictionary is built from the fresh config's sections, so it refers to this
        // test's config and not an earlier one.
        Set(GameConfiguration.addictions, v => GameConfiguration.addictions = v, new Dictionary<CharacterAddiction.TypeAddiction, GameConfiguration.GameConfigurationData.CharacterAddictionConfig> {
            { CharacterAddiction.TypeAddiction.Alcohol, config.addictionAlcohol }, { CharacterAddiction.TypeAddiction.Cigarettes, config.addictionCigarettes },
            { CharacterAddiction.TypeAddiction.Croissant, config.addictionCroissant }, { CharacterAddiction.TypeAddiction.Drugs, config.addictionDrugs },
            { CharacterAddiction.TypeAddiction.Troll, config.addictionTroll } });
    }

    /// <summary>
    /// An object made inactive does not wake. Every object made here is a root and is destroyed in
    /// Dispose.
    /// </summary>
    public T Add<T>(bool active) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(active);
        objects.Add(go);
        return go.AddComponent<T>();
    }

    // The character as Character.Awake builds it (CharacterDatabase templates, InitChar), with the
    // HUD and the level-up notice it reports to; the given stage statuses exist in the database.
    public Character MakeCharacter(params CharacterStatus.Type[] statuses)
    {
        // The database is active, so it wakes and becomes CharacterDatabase.Instance before its
        // statuses are added.
        Add<CharacterDatabase>(true);
        foreach (CharacterStatus.Type type in statuses)
            CharacterDatabase.Instance.statuses.Add(new CharacterStatus { type = type, effects = new List<CharacterStatus.Effect>() });
        // Inactive, so it is set as the instance by hand and given an empty icon dictionary.
        HUDStatusManager.Instance = Add<HUDStatusManager>(false);
        HUDStatusManager.Instance.hudStatuses = new Dictionary<BaseParameter.Type, HUDStatus>();
        // Kept asleep, with OnAwake called directly.
        Add<BigNotificationManager>(false).OnAwake();
        Add<AudioEffects>(true);
        // The character stays asleep; InitChar does its setup only after the database and managers
        // it reads are in place.
        Character.Instance = Add<Character>(false);
        Character.Instance.InitChar();
        return Character.Instance;
    }

    public void Dispose()
    {
        // Both databases are emptied before the restores run.
        ItemDatabase.InitItems(new List<BaseItem>());
        RecipeDatabase.InitRecipes(new List<Recipe>());
        foreach (GameObject go in objects)
        {
            // The stand-in detaches children before destroying them, which would wake the ones
            // under an inactive root; they are switched off first.
            if (!go.activeSelf) foreach (Transform child in go.GetComponentsInChildren<Transform>(true)) child.gameObject.SetActive(false);
            UnityEngine.Object.DestroyImmediate(go);
        }
        undo.ForEach(restore => restore());
        // File.Delete does nothing if the test never wrote the file.
        File.Delete(TempFile);
    }
}

public class ItemsAndSkillsTests
{
    /// <summary>
    /// A consumable with one primary Food change; loading turns it into a parameter change.
    /// </summary>
    static Consumable Bread(uint id)
    {
        var food = new Consumable.Change { influence = Consumable.ParameterType.Food, typeChange = Consumable.TypeChanges.Primary, normalValues = new List<int> { 20, 30 }, isAddictedValues = new List<int> { 10, 15 } };
        return new Consumable { id = id, type = BaseItem.Type.Consumable, title = "Bread", changes = new List<Consumable.Change> { food } };
    }

    /// <summary>
    /// An upgradable interior whose recipes list has three entries and behaviourChanges two, so
    /// only stage 0 has a next step.
    /// </summary>
    static HideoutInterior Bench(uint id)
    {
        return new HideoutInterior { id = id, type = BaseItem.Type.HideoutInterior, title = "Bench", isUpgradable = true, recipes = new List<uint> { 0, 7, 8 },
            behaviourChanges = new List<HideoutInterior.HideoutBehaviourChange> { new HideoutInterior.HideoutBehaviourChange(), new HideoutInterior.HideoutBehaviourChange() } };
    }

    [Fact]
    public void ItemDatabaseFileWrittenWithTheGameConverterLoadsIntoTheItemAndRecipeDatabases()
    {
        using (var scene = new ItemsAndSkillsScene())
        {
            string file = scene.TempFile;
            // A translation for the Bread key, expected as the loaded title.
            StringsManager.strings_items.translated["Bread"] = "Chleba";
            var data = new ItemManagerData();
            data.items.AddRange(new BaseItem[] { Bread(12), Bench(40) });
            data.recipes.Add(new Recipe { id = 5, title = "Bake", resultItemId = 12, requireItemsPrimary = new List<RecipeRequireItem>(), requireItemsSecondary = new List<RecipeRequireItem>(),
                requireSkills = new List<RecipeRequireSkill>(), requireStatuses = new List<RecipeRequireStatus>(), requireSKs = new List<RecipeRequireSK>(), requireMasteries = new List<RecipeRequireMasteries>() });
            // The file is written with ItemManagerDataTypeNameConverter and a fixed root name.
            var settings = new SharpSerializerXmlSettings();
            settings.AdvancedSettings.RootName = "HoboItemManager version";
            settings.AdvancedSettings.TypeNameConverter = new ItemManagerDataTypeNameConverter();
            new SharpSerializer(settings).Serialize(data, file);
            string xml = File.ReadAllText(file);
            // The converter writes short type names.
            Assert.Contains("type=\"Consumable\"", xml);
            // A file of the original game names its types with their assembly.
            File.WriteAllText(file, xml.Replace("type=\"HideoutInterior\"", "type=\"HideoutInterior, Assembly-CSharp\""));
            // MainManager reads the file named in pathConfig; its instance is inactive, so it does
            // not wake.
            GameConfiguration.pathConfig.file_ItemDatabase = file;
            MainManager.Instance = scene.Add<MainManager>(false);

            MainManager.LoadItemManagerData();

            // GetItem with a count of 3 gives a stack of three with the translated title.
            var bread = Assert.IsType<Consumable>(ItemDatabase.GetItem(12, 3));
            Assert.Equal((3, "Chleba"), (bread.actualStockCount, bread.title));
            // The Bread change arrives as a single Food parameter change.
            Assert.Equal(BaseParameter.Type.Food, Assert.Single(bread.parameterChanges).influencedParameterType);
            // The interior, written with an assembly-qualified type name, still loads with its
            // recipes.
            Assert.Equal(new List<uint> { 0, 7, 8 }, Assert.IsType<HideoutInterior>(ItemDatabase.GetItem(40)).recipes);
            Recipe recipe = RecipeDatabase.GetRecipe(5);
            // The recipe's resultItem is resolved from resultItemId 12.
            Assert.Equal((12u, "Bake"), (recipe.resultItem.id, recipe.title));
        }
    }

    [Fact]
    public void GetItemHandsOutNewCopiesWithTheCountAndOnlyPlainKindsStack()
    {
        using (new ItemsAndSkillsScene())
        {
            StringsManager.strings_items.translated["Bread"] = "Chleba";
            var gearChanges = new List<Gear.ParameterChange> { new Gear.ParameterChange(), new Gear.ParameterChange(), new Gear.ParameterChange() };
            ItemDatabase.InitItems(new List<BaseItem> { Bread(12), new Scrap { id = 20, type = BaseItem.Type.Scrap },
                new Gear { id = 30, type = BaseItem.Type.Gear, durabilityResistance = 100, parameterChanges = gearChanges },
                new SleepingBag { id = 31, type = BaseItem.Type.SleepingBag }, Bench(40) });

            // Changing the first copy's count must not reach the second: each call returns a new
            // copy holding the count asked for.
            BaseItem first = ItemDatabase.GetItem(20, 7);
            first.actualStockCount = 1;
            BaseItem second = ItemDatabase.GetItem(20, 7);
            Assert.NotSame(first, second);
            Assert.Equal((7, true), (second.actualStockCount, second.isStockable));
            // An unknown id gives null.
            Assert.Null(ItemDatabase.GetItem(999, 1));

            BaseItem bread = ItemDatabase.GetItem(12);
            // titleKey keeps the raw key while title is translated.
            Assert.Equal((true, true, "Bread", "Chleba"), (bread.isStockable, bread.isForHotSlot, bread.titleKey, bread.title));
            // Gear, sleeping bags and interiors never stack.
            foreach (uint id in new uint[] { 30, 31, 40 })
                Assert.False(ItemDatabase.GetItem(id).isStockable);
        }
    }

    [Fact]
    public void InteriorKeepsIdAndStageThroughBitsAndUpgradesOnlyWithANextRecipeAndBehaviour()
    {
        using (new ItemsAndSkillsScene())
        {
            ItemDatabase.InitItems(new List<BaseItem> { Bench(2047), Bench(3) });
            // The second argument is the stage; both the id and the stage must survive WriteToBits
            // followed by ReadFromBits.
            HideoutInterior top = HideoutInterior.GetItem(2047, 7), low = HideoutInterior.GetItem(3, 1);
            uint topBits = top.WriteToBits(ItemDatabase.mainBW), lowBits = low.WriteToBits(ItemDatabase.mainBW);
            Assert.True(HideoutInterior.Equals(top, HideoutInterior.ReadFromBits(topBits)));
            Assert.True(HideoutInterior.Equals(low, HideoutInterior.ReadFromBits(lowBits)));

            var bench = (HideoutInterior)ItemDatabase.GetItem(3);
            // At stage 0, both recipes[1] and behaviourChanges[1] exist, so the bench can be
            // upgraded.
            Assert.Equal((0, true), (bench.actualStage, bench.CanBeUpgraded()));
            bench.actualStage = 1; // recipes[2] is there, behaviourChanges[2] is not
            Assert.False(bench.CanBeUpgraded());
            bench.actualStage = 0;
            // A single recipe leaves no next stage.
            bench.recipes = new List<uint> { 0 };
            Assert.False(bench.CanBeUpgraded());
            bench.recipes = new List<uint> { 0, 7, 8 };
            // With isUpgradable false, upgrading is blocked even though everything else is
            // present.
            bench.isUpgradable = false;
            Assert.False(bench.CanBeUpgraded());
        }
    }

    [Fact]
    public void ParameterStageFollowsThePercentAgainstItsBordersAndTheValueStaysInRange()
    {
        using (var scene = new ItemsAndSkillsScene())
        {
            Character character = scene.MakeCharacter(CharacterStatus.Type.HealthStage1, CharacterStatus.Type.IllnessStage1, CharacterStatus.Type.IllnessStage2);
            ParameterRange health = character.health, illness = character.illness;

            Func<CharacterStatus.Type, bool> on = Character.IsActiveStatus;
            // Health is 50 in a range of 0 to 100. Subtracting 31 gives 19, which is stage 1 with
            // HealthStage1 on; adding 1 gives 20, back to Normal with the status off.
            health.LoadValues(50, 0, 100);
            health.ChangeBaseValue(-31);
            Assert.Equal((ParameterRange.Stage.Stage1, true), (health.GetStage(), on(CharacterStatus.Type.HealthStage1)));
            health.ChangeBaseValue(1);
            Assert.Equal((ParameterRange.Stage.Normal, false), (health.GetStage(), on(CharacterStatus.Type.HealthStage1)));
            // The value clamps to the maximum, including after LoadValues lowers it to 80, and
            // clamps to the minimum 0.
            health.ChangeBaseValue(1000);
            Assert.Equal(100f, health.baseValue);
            health.LoadValues(50, 0, 80);
            health.ChangeBaseValue(1000);
            Assert.Equal(80f, health.baseValue);
            health.ChangeBaseValue(-1000);
            Assert.Equal(0f, health.baseValue);

            illness.LoadValues(0, 0, 100);
            // Illness at 39 stays Basic, 40 reaches stage 1, and 70 reaches stage 2, whose status
            // replaces IllnessStage1.
            illness.ChangeBaseValue(39);
            Assert.Equal(ParameterRange.Stage.Basic, illness.GetStage());
            illness.ChangeBaseValue(1);
            Assert.Equal((1, true), (illness.actualStage, on(CharacterStatus.Type.IllnessStage1)));
            illness.ChangeBaseValue(30);
            Assert.Equal((2, true, false), (illness.actualStage, on(CharacterStatus.Type.IllnessStage2), on(CharacterStatus.Type.IllnessStage1)));
        }
    }

    [Fact]
    public void MinigameResultsGiveTheSkillItsRewardAndBufferItForTheNotification()
    {
        using (var scene = new ItemsAndSkillsScene())
        {
            scene.MakeCharacter();
            // The three Talk results add up to 22 experience, both on the skill and in
            // GUIManager's buffer.
            GameConfiguration.goldenConfig.skill.reward_Talk = new GameConfiguration.GameConfigurationData.SkillConfigMinigame(20, 10, 5, 2);
            SkillActions.EndMiniGame(Skill.Type.Talk, MiniGame.Result.excellent);
            SkillActions.EndMiniGame(Skill.Type.Talk, MiniGame.Result.bad);
            SkillActions.EndMiniGame(Skill.Type.Talk, MiniGame.Result.BACK);
            // LockPicking's reward is left as the fresh config has it, and the test expects no
            // experience and no buffer entry for it.
            SkillActions.EndMiniGame(Skill.Type.LockPicking, MiniGame.Result.excellent);

            Assert.Equal(22, Character.GetSkill(Skill.Type.Talk).actualExp);
            Assert.Equal(22, GUIManager.recievedExperiences[Skill.Type.Talk]);
            Assert.Equal(0, Character.GetSkill(Skill.Type.LockPicking).actualExp);
            Assert.False(GUIManager.recievedExperiences.ContainsKey(Skill.Type.LockPicking));
        }
    }

    [Fact]
    public void ExperienceCarriesOverLevelsUpToTheTopAndMasteryOnlyRisesUnlessSetDirectly()
    {
        using (var scene = new ItemsAndSkillsScene())
        {
            scene.MakeCharacter();
            Skill talk = Character.GetSkill(Skill.Type.Talk);
            // Of 850 experience, 300 and 500 pass levels 1 and 2, leaving level 3 with 50.
            talk.AddExp(300 + 500 + 50);
            Assert.Equal((3, 50), (talk.actualLvl, talk.actualExp));
            // 50 + 11400 = 11450, and 10600 of it takes levels 3 to 9. Level 10, the top, keeps
            // 850 and needs nothing more.
            talk.AddExp(11400); // levels 3 to 9 need 10600
            Assert.Equal((10, 850, 0), (talk.actualLvl, talk.actualExp, talk.actualSkill.GetExpNeeded()));

            // The mastery of Bufeting decides the garbage share of a bin's free cells.
            GameConfiguration.goldenConfig.skill.masterPercentOfGarbage = 10;
            Skill bufeting = Character.GetSkill(Skill.Type.Bufeting);
            // 49 cells less 10 leaves 39, and at the starting mastery half of them, 19, are
            // garbage.
            Assert.Equal(19, SkillActions.GetCountGarbages(49, 10)); // 39 free cells, 50%
            // Fewer cells than the 9 subtracted gives 0, not a negative count.
            Assert.Equal(0, SkillActions.GetCountGarbages(5, 9));
            // Without the direct flag, mastery only rises: after 1, the calls with 0 and -1 change
            // nothing, and the count falls to 3.
            bufeting.AddMasteris(1, false);
            bufeting.AddMasteris(0, false);
            bufeting.AddMasteris(-1, false);
            Assert.Equal(3, SkillActions.GetCountGarbages(49, 10));
            // With the direct flag the value can go down: 0 gives 9, and -1 sticks.
            bufeting.AddMasteris(0, false, true);
            Assert.Equal(9, SkillActions.GetCountGarbages(49, 10));
            bufeting.AddMasteris(-1, false, true);
            Assert.Equal(-1, bufeting.actualMasteris);
        }
    }

    [Fact]
    public void TextHelpersMakeRichTextTagsAndOptionBackgroundsClampToKnownColours()
    {
        // The colour and sprite helpers wrap the given text or name in TextMeshPro rich-text tags.
        Assert.Equal("<color=#CC2924>Cold</color>", SpriteDatabase.GetRedText("Cold"));
        Assert.Equal("<color=#389E3D>Fine</color>", SpriteDatabase.GetGreenText("Fine"));
        Assert.Equal("<sprite name=\"cash\">", SpriteDatabase.TMP_GetStringIcon("cash"));
        Assert.Equal("<sprite=\"InputIcons\" name=\"XBOX_A\">", SpriteDatabase.TMP_GetStringIconForInteracto("XBOX_A"));
        // Option background indices clamp: 9 gives the same sprite as 3, and -1 the same as 0.
        Assert.Same(SpriteDatabase.GetOptionDetailBackgroundSprite(3), SpriteDatabase.GetOptionDetailBackgroundSprite(9));
        Assert.Same(SpriteDatabase.GetOptionDetailBackgroundSprite(0), SpriteDatabase.GetOptionDetailBackgroundSprite(-1));
        Assert.NotSame(SpriteDatabase.GetOptionDetailBackgroundSprite(0), SpriteDatabase.GetOptionDetailBackgroundSprite(3));
    }
}
