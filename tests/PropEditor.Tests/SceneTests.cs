/*
 * Loads real scenes and records each loaded scene's name through a sceneLoaded handler, which is
 * removed afterwards so it cannot affect later tests. One test opens CustomContentPage with a
 * 场景添加器 kept across loads, and checks that an editor tab is cloned among the game's tabs and that
 * turning it on loads the editor scene. The other checks that 回到主菜单 loads MainMenu.
 */
using System.Collections.Generic;
using System.Linq;
using PropEditor.ui类;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace PropEditor.Tests
{
    public class SceneTests : ModTest
    {
        readonly List<string> loaded = new List<string>();
        /// <summary>
        /// Each read builds a new delegate, but with the same target and method, so the later -=
        /// still removes the one added.
        /// </summary>
        UnityAction<Scene, LoadSceneMode> Record => (scene, mode) => loaded.Add(scene.name);

        [Fact]
        public void Editor_tab_is_cloned_beside_the_games_tabs_and_opens_the_editor()
        {
            UManager.Init();
            var adder = Make<场景添加器>("切换");
            // Kept across LoadScene so the adder survives into the page it works on.
            UnityEngine.Object.DontDestroyOnLoad(adder.gameObject);
            SceneManager.sceneLoaded += Record;
            try
            {
                SceneManager.LoadScene("CustomContentPage");
                Transform tabs = GameObject.Find("CustomContent/Title Safe/CanvasUIComponents/ContentBropwser/TABS/TabsContainer").transform;
                // The added tab is found by its LocaleID, and Last takes the final match.
                Transform tab = tabs.Cast<Transform>().Last(t => t.GetComponentInChildren<LocalizeText>()?.LocaleID == "服饰编辑器");
                Assert.Contains("Dot(Clone)", tabs.Cast<Transform>().Select(t => t.name));
                Assert.Equal("ui图标we山地车fkjsdfip1", tab.GetChild(0).GetChild(1).GetComponent<Image>().sprite.name);
                Assert.Equal("ui图标we山地车fkjsdfip1", tab.GetChild(1).GetChild(1).GetComponent<Image>().sprite.name);
                // The clone's triggers are emptied while the Levels tab keeps its single one, so
                // the clone does not carry the copied tab's handler.
                Assert.Empty(tab.GetComponent<EventTrigger>().triggers);
                Assert.Single(tabs.Find("Levels").GetComponent<EventTrigger>().triggers);

                tab.GetComponent<Toggle>().isOn = true;
                // Turning the tab on loads FUshibianjiq right after the page itself.
                Assert.Equal(new[] { "CustomContentPage", "FUshibianjiq" }, loaded);
            }
            finally
            {
                SceneManager.sceneLoaded -= Record;
                // Removed with DestroyImmediate because DontDestroyOnLoad would otherwise keep it
                // alive into later tests.
                UnityEngine.Object.DestroyImmediate(adder.gameObject);
            }
        }

        [Fact]
        public void Back_to_the_main_menu()
        {
            SceneManager.sceneLoaded += Record;
            Make<回到主菜单ui工具11>("返回").回到主菜单();
            SceneManager.sceneLoaded -= Record;
            Assert.Equal(new[] { "MainMenu" }, loaded);
        }
    }
}
