/*
 * A BepInEx plugin that, after reading or creating its config, loads the embedded bundles and
 * waits until the game's ServiceLocator object and save loader service exist. It then waits out
 * the configured real-time delay, loads the OBJ models, installs the persistent scene hook and
 * adds the UI translations. Config generation runs last, and only once the models report ready.
 */
using BepInEx;
using PropEditor.模组配置项;
using System.Collections;
using UnityEngine;

namespace PropEditor
{
    [BepInPlugin("PropEditorMOD", "PropEditorMOD", "1.0.0")]
    internal class Loader : BaseUnityPlugin
    {

        private void Awake()
        {
            Debug.Log("已加载" + UManager.mod名字);
            服饰编辑器配置文件 配置文件 = 模组配置项配置文件生成工具.读取或生成配置文件();
            if (配置文件 != null)
            {
                // Nothing loads when the config cannot be read or created; the configured delay
                // holds back the loading once the game is ready.
                StartCoroutine(等待游戏后加载(配置文件.延迟加载));
            }
        }

        /// <summary>
        /// 挂载协程
        /// </summary>
        /// <returns></returns>
        private IEnumerator 等待游戏后加载(float time)
        {
            UManager.Init();

            yield return new WaitUntil(() => FindObjectOfType<ServiceLocator>() != null);
            yield return new WaitUntil(() => ServiceLocator.GetService<ISaveLoaderService>() != null);

            yield return new WaitForSecondsRealtime(time);

            模型资源加载类.初始化(true);


            GameObject 场景切换管理 = new GameObject("服饰编辑器模组场景切换管理");
            场景切换管理.AddComponent<场景添加器>();
            // Persists across scene loads so the hook keeps reacting to every later scene load.
            DontDestroyOnLoad(场景切换管理);

            翻译器.服饰编辑器ui翻译器.添加语言();

            int 重试次数 = 0;
            // Checks once per real second; after 30 failed checks it logs an error and stops, so
            // config generation is skipped.
            while (!模型资源加载类.是否已初始化)
            {
                yield return new WaitForSecondsRealtime(1f);
                重试次数++;
                if (重试次数 >= 30)
                {
                    Debug.LogError("模型文件初始化错误！！");
                    yield break;
                }

            }

            配置文件生成类.服饰编辑器配置文件生成.初始化();


        }

    }


}
