/*
 * Keeps the two AssetBundles read from resources embedded in the plugin assembly, and the mod name
 * used in log output.
 */
using UnityEngine;

namespace PropEditor
{
    public static class UManager
    {
        public static AssetBundle ab包_场景;
        public static AssetBundle ab包_普通资源;

        public static void Init()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // GetManifestResourceStream returns null when no resource has this exact name.
            var stream = assembly.GetManifestResourceStream("PropEditor.scenesasset");
            ab包_场景 = AssetBundle.LoadFromStream(stream);

            // 从 DLL 资源流加载
            var stream_普通 = assembly.GetManifestResourceStream("PropEditor.iconassets");
            ab包_普通资源 = AssetBundle.LoadFromStream(stream_普通);

        }


        public static string mod名字 = "PropEditorMOD";
    }
}
