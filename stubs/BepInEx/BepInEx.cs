// Stand-in for the BepInEx plug-in loader: the plug-in attribute, the plug-in base class, and the
// loading of every plug-in class from the DLLs of a folder onto one kept GameObject.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour { }

    public static class PluginFolderLoader
    {
        /// <summary>Adds each [BepInPlugin] class found in the folder's DLLs to one kept GameObject.</summary>
        public static GameObject LoadPlugins(string folder)
        {
            var manager = new GameObject("BepInEx_Manager");
            UnityEngine.Object.DontDestroyOnLoad(manager);
            foreach (string dll in Directory.GetFiles(folder, "*.dll"))
            {
                Type[] types;
                try { types = Assembly.LoadFrom(dll).GetTypes(); }
                catch (Exception e) when (e is BadImageFormatException || e is ReflectionTypeLoadException) { continue; }
                foreach (var type in types.Where(t => typeof(BaseUnityPlugin).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    var info = type.GetCustomAttribute<BepInPlugin>();
                    if (info == null) continue;
                    Console.WriteLine($"[Info   :   BepInEx] Loading [{info.Name} {info.Version}]");
                    manager.AddComponent(type);
                }
            }
            return manager;
        }
    }
}
