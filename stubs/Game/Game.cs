// Stand-in for the game itself: its services, localizer, scene manager, and the scenes the mod meets.
using System;
using System.Collections.Generic;
using Landfall.TABS;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public interface ISaveLoaderService { }

public class SaveLoaderService : ISaveLoaderService { }

public class ServiceLocator : MonoBehaviour
{
    static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
    public static void Register<T>(T service) where T : class => services[typeof(T)] = service;
    public static T GetService<T>() where T : class => services.TryGetValue(typeof(T), out var s) ? (T)s : null;
}

public static class TABSSceneManager
{
    public static void LoadMainMenu() => SceneManager.LoadScene("MainMenu");
}

public class LocalizeText : MonoBehaviour
{
    public string LocaleID;
}

/// <summary>What the game does at boot, and what it puts into the scenes the mod reads.</summary>
public static class GameStandIn
{
    public static void Boot()
    {
        DM.ContentDatabase.Instance();
        EngineLoop.sceneBuilder = BuildScene;
        SceneManager.LoadScene("MainMenu");
    }

    public static void RegisterServices()
    {
        var locator = new GameObject("ServiceLocator");
        locator.AddComponent<ServiceLocator>();
        UnityEngine.Object.DontDestroyOnLoad(locator);
        ServiceLocator.Register<ISaveLoaderService>(new SaveLoaderService());
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go;
    }

    static void BuildScene(string scene)
    {
        if (scene != "CustomContentPage") return;
        Transform tabs = new GameObject("CustomContent").transform;
        foreach (var name in "Title Safe/CanvasUIComponents/ContentBropwser/TABS/TabsContainer".Split('/'))
            tabs = Child(tabs, name).transform;
        Child(tabs, "Dot").AddComponent<Image>();
        var levels = Child(tabs, "Levels");
        Child(Child(levels.transform, "Off").transform, "Background");
        Child(levels.transform.GetChild(0), "Icon").AddComponent<Image>();
        var on = Child(levels.transform, "On").transform;
        Child(on, "Label").AddComponent<LocalizeText>().LocaleID = "CUSTOMCONTENT_LEVELS";
        Child(on, "Icon").AddComponent<Image>();
        levels.AddComponent<Toggle>().onValueChanged.AddListener(isOn => Debug.Log("Levels tab: " + isOn));
        levels.AddComponent<EventTrigger>().triggers.Add(new EventTrigger.Entry());
    }
}

namespace Landfall.TABS
{
    public static class Localizer
    {
        public enum Language { English, Chinese, Japanese, German, French, Russian, Spanish, Italian }

        static Dictionary<Language, Dictionary<string, string>> m_localization = NewTables();

        static Dictionary<Language, Dictionary<string, string>> NewTables()
        {
            var tables = new Dictionary<Language, Dictionary<string, string>>();
            foreach (Language language in Enum.GetValues(typeof(Language))) tables[language] = new Dictionary<string, string>();
            return tables;
        }
    }
}
