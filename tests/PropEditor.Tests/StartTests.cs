/*
 * Covers plugin startup, the config file and the translation tables. Startup goes from LoadPlugins
 * through asset bundles, then waits for game services and the configured delay before models,
 * props and the scene manager appear. Tables reads Localizer's private static m_localization by
 * reflection, so the tests can count and inspect the keys that were added.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using Landfall.TABS;
using Newtonsoft.Json;
using PropEditor.模组配置项;
using PropEditor.配置文件生成类;
using UnityEngine;
using Xunit;

namespace PropEditor.Tests
{
    public class StartTests : ModTest
    {
        static Dictionary<Localizer.Language, Dictionary<string, string>> Tables =>
            (Dictionary<Localizer.Language, Dictionary<string, string>>)typeof(Localizer)
                .GetField("m_localization", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

        [Fact]
        public void Loader_starts_the_mod_once_the_game_is_ready()
        {
            WriteModel("cube.obj", Quad);
            Directory.CreateDirectory(ItemFolder);
            // The item is saved as JSON under its name and IDs. ReferenceLoopHandling.Ignore makes
            // the serializer skip self-references instead of throwing.
            File.WriteAllText(Path.Combine(ItemFolder, "帽子_5_7.json"), JsonConvert.SerializeObject(Item("帽子", 5, 7),
                new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }));
            // Clears the static 已初始化 flag so startup runs again in this test.
            Set(typeof(服饰编辑器配置文件生成), "已初始化", false);

            PluginFolderLoader.LoadPlugins(Folder);
            // Five frames in, with no services registered yet, both bundles are loaded but no
            // scene switch manager exists.
            EngineLoop.Step(5);
            Assert.Null(GameObject.Find("服饰编辑器模组场景切换管理"));
            Assert.NotNull(UManager.ab包_场景);
            Assert.NotNull(UManager.ab包_普通资源);

            GameStandIn.RegisterServices();
            float start = Time.realtimeSinceStartup;
            // After 9 seconds nothing is registered yet. Once every coroutine ends, at least 10
            // seconds have passed, matching the default 延迟加载 of 10.
            EngineLoop.StepUntil(() => Time.realtimeSinceStartup - start >= 9f);
            Assert.False(Props.ContainsKey(new DatabaseID(5, 7)) || GameObject.Find("服饰编辑器模组场景切换管理"));
            Assert.True(EngineLoop.StepUntil(() => EngineLoop.RunningCoroutines == 0));
            Assert.True(Time.realtimeSinceStartup - start >= 10f);
            Assert.True(File.Exists(ConfigFile));
            Assert.True(模型资源加载类.模型资源字典.ContainsKey("cube"));
            Assert.NotNull(GameObject.Find("服饰编辑器模组场景切换管理").GetComponent<场景添加器>());
            Assert.Equal("退出", Tables[Localizer.Language.Chinese]["UI_EXIT_PropEditor"]);
            Assert.Equal("帽子", Props[new DatabaseID(5, 7)].name);
        }

        [Fact]
        public void Config_holding_null_starts_nothing()
        {
            // A config holding "null" starts no coroutine, and the file is left as it was.
            File.WriteAllText(ConfigFile, "null");
            PluginFolderLoader.LoadPlugins(Folder);
            Assert.Equal(0, EngineLoop.RunningCoroutines);
            Assert.Equal("null", File.ReadAllText(ConfigFile));
        }

        [Fact]
        public void Config_file_is_written_with_defaults_then_read_back()
        {
            Assert.False(模组配置项配置文件生成工具.配置文件是否存在());
            // With no file, reading writes one with the default delay of 10.
            Assert.Equal(10f, 模组配置项配置文件生成工具.读取或生成配置文件().延迟加载);
            Assert.True(File.Exists(ConfigFile));

            模组配置项配置文件生成工具.保存配置文件(new 服饰编辑器配置文件 { 延迟加载 = 2.5f });
            Assert.Equal(2.5f, 模组配置项配置文件生成工具.读取或生成配置文件().延迟加载);

            // Deleting returns true when a file was removed and false when none is left.
            Assert.True(模组配置项配置文件生成工具.删除配置文件());
            Assert.False(模组配置项配置文件生成工具.删除配置文件());
        }

        [Fact]
        public void Broken_config_is_replaced_with_defaults()
        {
            // Truncated JSON is replaced: reading returns the defaults and the file is rewritten
            // with them.
            File.WriteAllText(ConfigFile, "{ 延迟加载: ");
            Assert.Equal(10f, 模组配置项配置文件生成工具.读取或生成配置文件().延迟加载);
            Assert.Equal(10f, JsonConvert.DeserializeObject<服饰编辑器配置文件>(File.ReadAllText(ConfigFile)).延迟加载);
        }

        [Fact]
        public void Translations_land_in_all_eight_languages()
        {
            翻译器.服饰编辑器ui翻译器.添加语言();
            // Eight language tables, each receiving 18 PropEditor keys.
            Assert.Equal(8, Tables.Count);
            foreach (var table in Tables.Values)
                Assert.Equal(18, table.Keys.Count(k => k.Contains("PropEditor")));
            Assert.Equal("Speichern", Tables[Localizer.Language.German]["UI_SAVE_PropEditor"]);
        }

        [Theory]
        [InlineData("", "a#b#c#d#e#f#g#h")]
        [InlineData("K_empty_text", "")]
        [InlineData("K_seven", "a#b#c#d#e#f#g")]
        [InlineData("K_blank", "a# #c#d#e#f#g#h")]
        public void Bad_translations_are_refused_and_change_nothing(string key, string text)
        {
            var before = Tables.Values.Sum(t => t.Count);
            翻译器.服饰编辑器ui翻译器.语言添加(key, text);
            Assert.Equal(before, Tables.Values.Sum(t => t.Count));
        }

        [Fact]
        public void Existing_key_is_kept()
        {
            // The text splits on '#' into one entry per table. Here the English table receives
            // "one", the second part.
            翻译器.服饰编辑器ui翻译器.语言添加("K_kept", "一#one#1#eins#un#один#uno#uno");
            翻译器.服饰编辑器ui翻译器.语言添加("K_kept", "二#two#2#zwei#deux#два#dos#due");
            // The first text added for a key stays, and the second call does not overwrite it.
            Assert.Equal("one", Tables[Localizer.Language.English]["K_kept"]);
        }
    }
}
