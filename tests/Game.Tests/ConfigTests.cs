/*
 * Checks the game's data layer: typed config lookups on ConfigManager, its static JSON data
 * repositories, JsonDataItem serialization, the multi-language data and text components, and the
 * XConfig CSV tables. Every test but the CSV one calls BootTests.BootToTitle first, since boot is
 * what waits for ConfigManager and the language system to be ready. Lookups are checked against
 * known values from the test data, and against the empty results that unknown ids, wrong types and
 * malformed JSON give. The booting tests end by asserting that Engine.Exceptions is empty.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Configs, data repositories, the XConfig CSV tables and multi-language text.</summary>
public class ConfigTests
{
    [Fact]
    public void ConfigManagerHoldsEveryConfigAndRepository()
    {
        BootTests.BootToTitle();
        ConfigManager cm = AbsSingleton<ConfigManager>.Instance;

        Assert.True(cm.IsReady);
        Assert.Equal(1000, cm.GetConfig<ProtagonistConfigureObj, ProtagonistConfigure>(1000).HeroId);
        Assert.Equal(101, cm.GetConfig<MonsterConfigureObj, MonsterConfigure>(101).Id);
        Assert.Equal("Fx_Hit", ((EffectConfigure)ConfigManager.FxConfigs.Select("Fx_Hit")).PrefabName);
        Assert.NotNull(cm.GetConfig<EquipmentConfigureObj, EquipmentConfigure>(1));
        Assert.Equal(3000, cm.GetConfig<StoryItemConfigureObj, StoryItemConfigure>(3000).ItemId);
        Assert.Equal(1057, cm.GetConfig<TutorialsConfigureObj, TutorialsConfigure>(1).TitleMLId);
        Assert.Equal(1000, cm.GetInstanceLevelConfig(1000).PageId);
        // Con_Buffs is compared through its list field as an int array.
        Assert.Equal(new[] { 1 }, cm.GetConfig<CombatCapabilityConfigureObj, CombatCapabilityConfigure>(1).Con_Buffs.list);
        Assert.Equal(1000, cm.GetMissionConfig(1).DestPageId);
        Assert.Equal(3000, cm.GetShopConfig(3000).ItemId);
        Assert.NotNull(ConfigManager.ArtifactConfigs);

        // The JSON repositories are static on ConfigManager and are read by id with GetData.
        Assert.Equal(3, ConfigManager.BuffDatas.GetData(1).StackCap);
        Assert.Equal("Stage_1000", ConfigManager.PageDatas.GetData(1000).DefStagePrefabName);
        Assert.Equal("Idle", ConfigManager.DTDatas.GetData(1).TreeName);
        Assert.Equal(2.5f, ConfigManager.SubtitleDatas.GetData(1).subtileS[0].HideTime);
        SkillData skill = ConfigManager.SkillDatas.GetData(1);
        Assert.Equal(1.5f, skill.Cooldown);

        // Changing Cooldown before the round trip shows an edited value survives: serializing,
        // reading back and serializing again must give the same string.
        skill.Cooldown = 2f;
        string json = JsonDataItem.ToJsonString(skill);
        Assert.Equal(json, JsonDataItem.ToJsonString(JsonDataItem.FromJsonString<SkillData>(json)));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void UnknownIdsAndMissingAssetsGiveNothingAndJsonTypesAreChecked()
    {
        BootTests.BootToTitle();
        ConfigManager cm = AbsSingleton<ConfigManager>.Instance;

        // An id not in the table, a table asked for the wrong item type, and configs with no asset
        // all give null rather than throwing.
        Assert.Null(cm.GetConfig<MonsterConfigureObj, MonsterConfigure>(999));
        Assert.Null(cm.GetConfig<MonsterConfigureObj, MissionConfigure>(101));
        Assert.Null(cm.GetConfig<LanguageTextIdMap>());
        Assert.Null(cm.GetConfig<LanguageTextIdMap, LanguageTextData>(1057));
        Assert.Null(ConfigManager.SkillDatas.GetData(999));
        // A text id with no entry gives an empty string, not null.
        Assert.Equal("", StaticPlatform.GetLanguageContent(999));

        MultipleLanguageData data = new MultipleLanguageData();
        // Two language changes in a row: once isLoaded is true the text is the Chinese one, so the
        // later call is the one that stays loaded.
        data.ChangeLanguage("English");
        data.ChangeLanguage("简体中文");
        TestWorld.RunUntil(() => data.isLoaded);
        Assert.Equal("保存中", data.GetLanguageConfig(1057).TextContent);
        // Asserted right after the call with no frame run: this language has no text for 1057.
        data.ChangeLanguage("Deutsch");
        Assert.Null(data.GetLanguageConfig(1057));

        // Each field gets an unusual JSON value: StackCap a quoted number, GravityFactor a zero,
        // FxOffset a vector string and StateType an enum name.
        BuffData buff = JsonDataItem.FromJsonString<BuffData>(
            "{\"className\": \"BuffData\", \"StackCap\": \"3\", \"GravityFactor\": 0, \"FxOffset\": \"(1, 2)\", \"StateType\": \"Frozen\"}");
        // The quoted "3" leaves StackCap at 1 and the zero GravityFactor reads as 1f, while the
        // vector string and the enum name are parsed.
        Assert.Equal(1, buff.StackCap);
        Assert.Equal(1f, buff.GravityFactor);
        Assert.Equal(new Vector2(1, 2), buff.FxOffset);
        Assert.Equal(EBuffState.Frozen, buff.StateType);
        // A className naming another type, or a type that doesn't exist, gives null, but JSON with
        // no className at all throws.
        Assert.Null(JsonDataItem.FromJsonString<SkillData>("{\"className\": \"BuffData\"}"));
        Assert.Null(JsonDataItem.FromJsonString<SkillData>("{\"className\": \"NoSuchData\"}"));
        Assert.ThrowsAny<Exception>(() => JsonDataItem.FromJsonString<SkillData>("{\"Name\": \"Slash\"}"));

        JsonDataRepository<SkillData> skills = new JsonDataRepository<SkillData>();
        // Two entries share id 5 and the third names BuffData: the first id-5 entry, "A", is kept,
        // and the BuffData entry is left out of the SkillData repository.
        skills.ReadFromJsonStrInGame("[{\"id\": 5, \"className\": \"SkillData\", \"Name\": \"A\"}, {\"id\": 5, \"className\": \"SkillData\", \"Name\": \"B\"}, {\"id\": 6, \"className\": \"BuffData\"}]");
        Assert.Equal("A", skills.GetData(5).Name);
        Assert.False(skills.HasId(6));
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void XConfigTableGivesItemsByKeyWithTypedColumns()
    {
        XConfig.EquipmentConfigMgr table = new XConfig.EquipmentConfigMgr();
        // Reads Data/EquipmentConfig.csv from the test output directory; XConfig tables need no
        // boot.
        table.ReadCsv(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "EquipmentConfig.csv")));

        Assert.Equal("Sword", table.GetItem(1).Name);
        Assert.Equal(new[] { 1, 2 }, table.GetItem(1).SkillIds);
        // Item 2's empty cells give an empty string and an empty id list, and a key missing from
        // the CSV gives null.
        Assert.Equal("", table.GetItem(2).Description);
        Assert.Empty(table.GetItem(2).SkillIds);
        Assert.Null(table.GetItem(3));
    }

    [Fact]
    public void TextShowsTheChosenLanguageAndFillsParameters()
    {
        BootTests.BootToTitle();
        MultipleLanguageSystem languages = Singleton<UIManager>.Instance.UIMultipleLanguage;
        // The object stays inactive until the text id, the child label and its command layout are
        // all set, so activation finds them in place.
        GameObject go = new GameObject("Txt");
        go.SetActive(false);
        XText txt = go.AddComponent<XText>();
        txt.MultipleLanguageId = 1057;
        GameObject prompt = new GameObject("Prompt");
        prompt.transform.SetParent(go.transform);
        XTextMeshUGUI label = new GameObject("Text").AddComponent<XTextMeshUGUI>();
        label.transform.SetParent(prompt.transform);
        // The label under this layout is expected to end with the text for UI_Confirm in the
        // current language.
        prompt.AddComponent<CommandLayout>().InputCommand.Add(new CommandLayout.KeyCommandVo { Command = EInGameCommand.UI_Confirm });
        go.SetActive(true);

        Assert.Equal("保存中", txt.text);
        Assert.EndsWith(" 确认", label.text);
        // Switching language updates both components with no frame run and writes the choice to
        // the game-setting file, which is read back to check ValidMLName.
        languages.SetNewLanguage("English");
        Assert.Equal("Saving", txt.text);
        Assert.EndsWith(" Confirm", label.text);
        GameSettingSaveData saved = XUtil.ReadJDIFromFile<GameSettingSaveData>(Singleton<SaveDataManager>.Instance.GameSettingPath, out bool failed);
        Assert.Equal("English", saved.ValidMLName);

        // Text 1221 takes two parameters: GetNumber(1920, 1080) fills them to give "1920 x 1080".
        txt.SetMultipleLText(1221, MultipleLanguageParam.GetNumber(1920, 1080));
        Assert.Equal("1920 x 1080", txt.text);
        // An empty parameter still leaves the ones after it in place.
        txt.SetMultipleLText(1221, new[] { "", "1080" });
        Assert.Equal(" x 1080", txt.text);
        // XTextMeshUGUI gives the same result as XText for an empty first parameter.
        XTextMeshUGUI mesh = new GameObject("Mesh").AddComponent<XTextMeshUGUI>();
        mesh.SetMultipleLText(1221, new[] { "", "1080" });
        Assert.Equal(" x 1080", mesh.text);
        Assert.Empty(Engine.Exceptions);
    }
}
