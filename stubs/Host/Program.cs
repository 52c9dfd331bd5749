// Stand-in for the game's executable with BepInEx: boots the game, loads the plug-ins, registers the
// game's services a few frames later, runs frames until the plug-ins' start-up is done, then opens
// the custom content page as the player would.
using System;
using System.IO;
using BepInEx;
using UnityEngine;
using UnityEngine.SceneManagement;

string plugins = Path.Combine(AppContext.BaseDirectory, "BepInEx", "plugins");
Console.WriteLine("Plug-in folder: " + plugins);

GameStandIn.Boot();
PluginFolderLoader.LoadPlugins(plugins);
EngineLoop.Step(10);
GameStandIn.RegisterServices();
if (!EngineLoop.StepUntil(() => EngineLoop.RunningCoroutines == 0))
{
    Console.WriteLine("The plug-ins' start-up did not finish.");
    return 1;
}

SceneManager.LoadScene("CustomContentPage");
EngineLoop.Step();
Transform tabs = GameObject.Find("CustomContent/Title Safe/CanvasUIComponents/ContentBropwser/TABS/TabsContainer").transform;
Console.WriteLine("Tabs on the custom content page:");
foreach (Transform tab in tabs)
    Console.WriteLine($"  {tab.name} {tab.GetComponentInChildren<LocalizeText>()?.LocaleID}");
return 0;
