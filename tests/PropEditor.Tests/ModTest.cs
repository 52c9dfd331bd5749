/*
 * Shared setup for the tests: each test object boots the game through GameStandIn, and it wipes
 * the mod's files and registered items both before the test and when xUnit disposes it. That state
 * lives in static fields and in folders beside the mod assembly, so the assembly-wide attribute
 * turns off parallel test runs. The class also offers reflection access to private fields, culture
 * switching, input helpers, an item builder and EditorScene, a hand-built editor UI hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Landfall.TABS;
using PropEditor;
using PropEditor.配置文件生成类;
using PropEditor.服饰编辑器配置文件1;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PropEditor.Tests
{
    /// <summary>Each test starts in a fresh main menu with no config, model or item files beside the mod.</summary>
    public abstract class ModTest : IDisposable
    {
        /// <summary>
        /// This is the folder of the assembly that declares UManager; the mod's model folder, item
        /// folder and config file sit beside it.
        /// </summary>
        public static readonly string Folder = Path.GetDirectoryName(typeof(UManager).Assembly.Location);
        public static string ModelFolder => Path.Combine(Folder, "Model");
        public static string ItemFolder => Path.Combine(Folder, "you_propDATA");
        public static string ConfigFile => Path.Combine(Folder, "服饰编辑器配置.json");

        protected ModTest()
        {
            GameStandIn.Boot();
            Clean();
        }

        public void Dispose() => Clean();

        static void Clean()
        {
            // Configs are deleted through the store, which also unregisters their items, before
            // the folders are removed; the frame step lets destroyed objects go away.
            服饰编辑器配置文件生成.删除所有配置();
            模型资源加载类.释放资源();
            EngineLoop.Step();
            foreach (var dir in new[] { ModelFolder, ItemFolder })
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            File.Delete(ConfigFile);
        }

        public static void WriteModel(string relativePath, string text)
        {
            string path = Path.Combine(ModelFolder, relativePath);
            // Creates any subfolders named in relativePath.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// OBJ text with four vertices and one face using all four (1-based indices), giving a
        /// single square.
        /// </summary>
        public const string Quad = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nf 1 2 3 4\n";

        /// <summary>A private field, as the scene or the game sets it; a Type as owner means a static field.</summary>
        static FieldInfo FieldInfo(object owner, string name)
        {
            // Walks from the owner's type up through its base types until a field with that name
            // is found, so fields declared on a base class are found too; a name found nowhere
            // runs past object and ends in a NullReferenceException.
            for (Type t = owner as Type ?? owner.GetType(); ; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public) is FieldInfo f) return f;
        }
        /// <summary>
        /// For a Type owner the target is null, which reads a static field.
        /// </summary>
        public static T Field<T>(object owner, string name) => (T)FieldInfo(owner, name).GetValue(owner is Type ? null : owner);
        public static void Set(object owner, string name, object value) => FieldInfo(owner, name).SetValue(owner is Type ? null : owner, value);

        /// <summary>Runs the steps as on a machine whose culture writes decimals with a comma.</summary>
        public static void WithCommaCulture(Action steps)
        {
            CultureInfo before = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // The previous culture is restored even when an assertion inside steps throws.
            try { steps(); }
            finally { CultureInfo.CurrentCulture = before; }
        }

        /// <summary>
        /// The dictionary is looked up on every access, so callers always see the database's
        /// current one.
        /// </summary>
        public static Dictionary<DatabaseID, GameObject> Props =>
            Field<Dictionary<DatabaseID, GameObject>>(DM.ContentDatabase.Instance().LandfallContentDatabase, "m_characterProps");

        public static Dictionary<DatabaseID, UnityEngine.Object> Assets =>
            Field<Dictionary<DatabaseID, UnityEngine.Object>>(DM.ContentDatabase.Instance().AssetLoader, "m_nonStreamableAssets");

        public static T Make<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            // Passing false as worldPositionStays keeps the new object's local transform as
            // created.
            if (parent != null) go.transform.SetParent(parent, false);
            return go.AddComponent<T>();
        }

        public static TMP_Dropdown Dropdown(string name, Transform parent, params string[] options)
        {
            var d = Make<TMP_Dropdown>(name, parent);
            // Option indexes follow the order of the labels given.
            foreach (var o in options) d.options.Add(new TMP_Dropdown.OptionData(o));
            return d;
        }

        public static void EndEdit(TMP_InputField field, string text)
        {
            // Setting text raises onValueChanged when the text differs, and onEndEdit is then
            // raised with the same text.
            field.text = text;
            field.onEndEdit.Invoke(text);
        }

        public static 服饰编辑器服饰数据容器 Item(string name, int modid, int id, params object[] parts)
        {
            var item = new 服饰编辑器服饰数据容器 { 服饰名称 = name, 服饰所在分类名称 = "Hats" };
            item.此服饰id.Modid = modid;
            item.此服饰id.id = id;
            // Parts are split by type; objects of any other type are ignored, and the order within
            // each type is kept.
            item.默认网格实例数据 = parts.OfType<服饰包含默认网格实例数据>().ToArray();
            item.自定义模型实例数据 = parts.OfType<服饰包含自定义网格数据>().ToArray();
            return item;
        }

        /// <summary>The editor's scene as its components read it: a root with the input reader and the save panel.</summary>
        public sealed class EditorScene
        {
            public ui获取并生成对应配置 Reader;
            public ui返回生成并创建服饰 Saver;
            public TMP_InputField Name, Category, Modid, Id;
            public TMP_Dropdown Gear;
            public Transform Parts, Previews, Total;

            public EditorScene()
            {
                // Reader and Saver share one GameObject, the scene root, and the saver is pointed
                // at the reader.
                Reader = Make<ui获取并生成对应配置>("编辑器");
                Transform root = Reader.transform;
                Saver = Reader.gameObject.AddComponent<ui返回生成并创建服饰>();
                Saver.获取类 = Reader;
                Saver.保存按钮 = Make<Button>("保存", root);
                Saver.重新加载按钮 = Make<Button>("重新加载", root);
                Saver.状态提示文本 = Make<TextMeshProUGUI>("状态", root);
                // The general inputs as 服饰配置选项 finds them: 总配置 > child 0 > 1 name, 3 category, 4 > 1 Modid, 2 id.
                Total = new GameObject("总配置").transform;
                Total.SetParent(root, false);
                Transform basics = new GameObject("基本").transform, ids = new GameObject("ID组").transform;
                basics.SetParent(Total, false);
                new GameObject("标签").transform.SetParent(basics, false);
                Reader.获取输入_服饰名称 = Name = Make<TMP_InputField>("名称", basics);
                new GameObject("标签").transform.SetParent(basics, false);
                Reader.获取输入_服饰所在分类名称 = Category = Make<TMP_InputField>("分类", basics);
                ids.SetParent(basics, false);
                new GameObject("标签").transform.SetParent(ids, false);
                Reader.获取输入_服饰MOdid = Modid = Make<TMP_InputField>("Modid", ids);
                Reader.获取输入_服饰id = Id = Make<TMP_InputField>("id", ids);
                Reader.分类下拉菜单 = Gear = Dropdown("部位", root, "Neck", "Body", "Hips", "Arm", "Forearm", "Thigh", "Leg");
                Parts = new GameObject("部件列表").transform;
                Parts.SetParent(root, false);
                // The add button starts as Parts' only child, so entries made by Entry() come
                // after it.
                new GameObject("添加按钮").transform.SetParent(Parts, false);
                // Previews is left without a parent, outside the root.
                Previews = new GameObject("总体父级").transform;
            }

            /// <summary>One part entry: mode dropdown, shape dropdown, model name and the nine number fields.</summary>
            public 实例化服饰数据核心类 Entry(Transform parent = null)
            {
                var entry = Make<实例化服饰数据核心类>("部件", parent ?? Parts);
                Transform t = entry.transform;
                entry.指定下拉菜单 = Dropdown("模式", t, "无", "几何体", "模型");
                entry.默认实例几何体下拉菜单 = Dropdown("几何体", t, "Cube", "Sphere", "Capsule", "Cylinder");
                entry.模型名称输入类 = Make<TMP_InputField>("模型名称", t);
                var fields = new TMP_InputField[9];
                // The fields are named 数值0 to 数值8: scale x, y, z at 0 to 2, position at 3 to 5 and
                // rotation at 6 to 8, so 数值4 is position y.
                for (int i = 0; i < 9; i++) fields[i] = Make<TMP_InputField>("数值" + i, t);
                (entry.缩放数据x, entry.缩放数据y, entry.缩放数据z) = (fields[0], fields[1], fields[2]);
                (entry.位置数据x, entry.位置数据y, entry.位置数据z) = (fields[3], fields[4], fields[5]);
                (entry.旋转数据x, entry.旋转数据y, entry.旋转数据z) = (fields[6], fields[7], fields[8]);
                entry.总体父级 = Previews;
                return entry;
            }

            public static void Fill(实例化服饰数据核心类 entry, params float[] scalePositionRotation)
            {
                var fields = new[] { entry.缩放数据x, entry.缩放数据y, entry.缩放数据z, entry.位置数据x, entry.位置数据y, entry.位置数据z, entry.旋转数据x, entry.旋转数据y, entry.旋转数据z };
                // Values are written in invariant culture through EndEdit, in scale, position,
                // rotation order, and at least nine values are required.
                for (int i = 0; i < 9; i++) EndEdit(fields[i], scalePositionRotation[i].ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }
}
