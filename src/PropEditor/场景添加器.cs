/*
 * Hooks scene loads so that each time the custom content page opens, its Levels tab and separator
 * dot are copied into the tab container. The copy gets a new icon and locale key, and is rewired
 * so switching it on loads the editor scene.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace PropEditor
{
    public class 场景添加器:MonoBehaviour
    {
        public 场景添加器()
        {
            // Registering here hooks the handler as soon as AddComponent creates the component,
            // before any scene load that follows.
            SceneManager.sceneLoaded += SceneLoaded;
        }

        public void SceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
        {

            if (scene.name == "CustomContentPage")
            {
                var custom内容根 = GameObject.Find("CustomContent");

                if (custom内容根 != null)
                {

                    // These paths are fixed to the page's hierarchy; Find returns null when any
                    // segment differs.
                    var toggle菜单盒子 = custom内容根.transform.Find("Title Safe/CanvasUIComponents/ContentBropwser/TABS/TabsContainer/Levels");
                    var toggle点菜单盒子 = custom内容根.transform.Find("Title Safe/CanvasUIComponents/ContentBropwser/TABS/TabsContainer/Dot");
                    var toggle菜单盒子根 = custom内容根.transform.Find("Title Safe/CanvasUIComponents/ContentBropwser/TABS/TabsContainer");
                    // 实例化 Dot
                    GameObject new_Dot = UnityEngine.Object.Instantiate(toggle点菜单盒子.gameObject, toggle菜单盒子根);
                    // 实例化 Level
                    var new_左右切换菜单盒子 = UnityEngine.Object.Instantiate(toggle菜单盒子.gameObject, toggle菜单盒子根);
                    Sprite 图标 = UManager.ab包_普通资源.LoadAsset<Sprite>("ui图标we山地车fkjsdfip1");


                    // The child indices assume the copied tab's layout: children 0 and 1 each hold
                    // an Image at their child 1, and child 1 holds the label at its child 0.
                    Image image = new_左右切换菜单盒子.transform.GetChild(0).GetChild(1).GetComponent<Image>();
                    if (image) image.sprite = 图标;
                    Image image1 = new_左右切换菜单盒子.transform.GetChild(1).GetChild(1).GetComponent<Image>();
                    if (image1) image1.sprite = 图标;
                    LocalizeText localizeText = new_左右切换菜单盒子.transform.GetChild(1).GetChild(0).GetComponent<LocalizeText>();
                    if (localizeText) localizeText.LocaleID = "服饰编辑器";


                    Toggle 开关 = new_左右切换菜单盒子.GetComponentInChildren<Toggle>();
                    if (开关)
                    {
                        
                        // Clearing the copied listeners stops the clone from behaving like the
                        // original Levels tab; switching it off does nothing.
                        开关.onValueChanged.RemoveAllListeners();
                        开关.onValueChanged.AddListener(isOn =>
                        {
                            if (isOn)
                            {
                                SceneManager.LoadScene("FUshibianjiq");
                            }
                        });
                        EventTrigger 触发器 = new_左右切换菜单盒子.GetComponentInChildren<EventTrigger>();
                        if (触发器)
                        {
                            // The copied trigger entries are cleared too, so the original tab's
                            // event handlers don't run from the clone.
                            触发器.triggers.Clear(); // 清空所有触发器实例
                        }
                        

                    }
                }
            }
        }

    }
}
