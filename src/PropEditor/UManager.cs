using UnityEngine;

namespace PropEditor
{
    public static class UManager
    {
        public static AssetBundle ab包_场景;
        public static AssetBundle ab包_普通资源;

        /// <summary>
        /// Loads both bundles from resources embedded in this DLL; the resource names must match
        /// the embedded names exactly.
        /// </summary>
        public static void Init()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            var stream = assembly.GetManifestResourceStream("PropEditor.scenesasset");

            
            var ab = AssetBundle.LoadFromStream(stream);

            ab包_场景 = ab;



            // 从 DLL 资源流加载
            System.Reflection.Assembly assembly_普通 = System.Reflection.Assembly.GetExecutingAssembly();
            var stream_普通 = assembly_普通.GetManifestResourceStream("PropEditor.iconassets");
            var ab_普通 = AssetBundle.LoadFromStream(stream_普通);
            ab包_普通资源 = ab_普通;

        }


        public static string mod名字 = "PropEditorMOD";
    }
}
