/*
 * Tests the item-config store 服饰编辑器配置文件生成 directly. Saving writes a JSON file named after the item
 * and its ids and builds and registers a prop object, and saving the same ids again replaces all
 * three. Model names are matched loosely, with placeholders for anything missing, and reload and
 * delete keep the game tables in step.
 */
using System.IO;
using System.Linq;
using Landfall.TABS;
using Landfall.TABS.UnitRig;
using PropEditor.配置文件生成类;
using PropEditor.服饰编辑器配置文件1;
using UnityEngine;
using Xunit;

namespace PropEditor.Tests
{
    public class ItemTests : ModTest
    {
        /// <summary>
        /// A shape part raised by y and turned 90 degrees about y, at unit scale.
        /// </summary>
        static 服饰包含默认网格实例数据 Shape(默认网格类型 type, float y = 0) =>
            new 服饰包含默认网格实例数据 { 网格类型 = type, 位置数据 = new Vector3(0, y, 0), 旋转数据 = new Vector3(0, 90, 0), 缩放数据 = Vector3.one };
        static 服饰包含自定义网格数据 Model(string name) =>
            new 服饰包含自定义网格数据 { 模型名称 = name, 缩放数据 = new Vector3(2, 2, 2) };
        static string[] Parts(GameObject item) =>
            item.transform.Find("网格容器").Cast<Transform>().Select(t => t.name).ToArray();

        [Fact]
        public void Saving_writes_the_file_and_registers_the_built_item()
        {
            WriteModel("brim.obj", Quad);
            模型资源加载类.重新加载();
            var item = Item("帽子", 5, 7, Shape(默认网格类型.胶囊体, 1.5f), Model("brim"));
            item.服饰分类枚举 = GearType.ARM;

            Assert.True(服饰编辑器配置文件生成.保存配置(item));
            // The file name is name_Modid_id.json.
            Assert.True(File.Exists(Path.Combine(ItemFolder, "帽子_5_7.json")));
            GameObject built = Props[new DatabaseID(5, 7)];
            // The same object is registered both as a character prop and as a non-streamable
            // asset.
            Assert.Same(built, Assets[new DatabaseID(5, 7)]);
            PropItem prop = built.GetComponent<PropItem>();
            Assert.Equal(("帽子", CharacterItem.TagType.CharacterProp, "Hats"), (prop.Entity.Name, prop.tags.Single().tagType, prop.tags.Single().value));
            Assert.Equal(GearType.ARM, Field<GearType>(prop, "m_gearType"));
            // Part names carry a per-kind number starting at 1 and the shape type or model name,
            // and shapes come before models.
            Assert.Equal(new[] { "默认网格_1_胶囊体", "自定义模型_1_brim" }, Parts(built));
            Transform capsule = built.transform.Find("网格容器/默认网格_1_胶囊体");
            Assert.Equal("Capsule", capsule.GetComponent<MeshFilter>().sharedMesh.name);
            // Shape parts get the primitive's mesh but no collider.
            Assert.Null(capsule.GetComponent<Collider>());
            Assert.Equal((new Vector3(0, 1.5f, 0), new Vector3(0, 90, 0)), (capsule.localPosition, capsule.localEulerAngles));
            Assert.Equal(new Vector3(2, 2, 2), built.transform.Find("网格容器/自定义模型_1_brim").localScale);
            // A model part is a container with the part's scale, and the loaded model sits under
            // it as a child named default.
            Assert.NotNull(built.transform.Find("网格容器/自定义模型_1_brim/default").GetComponent<MeshFilter>());
        }

        [Fact]
        public void Saving_the_same_ids_again_replaces_file_object_and_registration()
        {
            服饰编辑器配置文件生成.保存配置(Item("旧帽", 5, 7, Shape(默认网格类型.立方体)));
            GameObject old = Props[new DatabaseID(5, 7)];
            // With false as the second argument, an existing Modid and id is not overwritten and
            // the call returns false.
            Assert.False(服饰编辑器配置文件生成.保存配置(Item("新帽", 5, 7), false));

            string path = 服饰编辑器配置文件生成.保存配置并返回路径(Item("新帽", 5, 7, Shape(默认网格类型.球体)));
            EngineLoop.Step();
            Assert.Equal(new[] { "新帽_5_7.json" }, Directory.GetFiles(ItemFolder).Select(Path.GetFileName));
            Assert.Equal(Path.Combine(ItemFolder, "新帽_5_7.json"), path);
            // After a frame the old file and object are gone, and lookups by id, by name and the
            // name list know only the new item.
            Assert.True(old == null);
            Assert.Equal("新帽", Props[new DatabaseID(5, 7)].name);
            Assert.Equal("新帽", 服饰编辑器配置文件生成.查询配置(5, 7).服饰名称);
            Assert.Null(服饰编辑器配置文件生成.查询配置("旧帽"));
            Assert.Equal(new[] { "新帽" }, 服饰编辑器配置文件生成.获取所有服饰名称());

            // A save before 初始化 still finds the item already on disk.
            string saved = File.ReadAllText(path);
            服饰编辑器配置文件生成.删除所有配置();
            File.WriteAllText(path, saved);
            Set(typeof(服饰编辑器配置文件生成), "已初始化", false);
            服饰编辑器配置文件生成.保存配置(Item("三帽", 5, 7));
            EngineLoop.Step();
            // The file written back by hand is replaced, not kept beside the new one.
            Assert.Equal(new[] { "三帽_5_7.json" }, Directory.GetFiles(ItemFolder).Select(Path.GetFileName));
            Assert.Same(服饰编辑器配置文件生成.获取服饰对象("三帽"), Props[new DatabaseID(5, 7)]);
        }

        [Fact]
        public void Models_are_matched_by_near_names_and_placeholders_stand_in()
        {
            WriteModel("Top_Hat.obj", Quad);
            模型资源加载类.重新加载();
            // Against Top_Hat.obj, the names "top_hat", "Hat" and "tophat" all load the model,
            // while "none" gets a placeholder.
            服饰编辑器配置文件生成.保存配置(Item("近名", 1, 1, Model("top_hat"), Model("Hat"), Model("tophat"), Model("none")));
            GameObject near = 服饰编辑器配置文件生成.获取服饰对象("近名");
            Assert.Equal(new[] { "自定义模型_1_top_hat", "自定义模型_2_Hat", "自定义模型_3_tophat", "自定义模型_4_none" }, Parts(near));
            Assert.All(near.transform.Find("网格容器").Cast<Transform>().Take(3), t => Assert.NotNull(t.Find("default")));
            var red = near.transform.Find("网格容器/自定义模型_4_none").GetComponent<MeshRenderer>().sharedMaterial.color;
            Assert.Equal(new Color(1f, 0.2f, 0.2f, 0.5f).ToString(), red.ToString());

            // An item with no parts gets a single placeholder part, translucent orange at half
            // scale.
            服饰编辑器配置文件生成.保存配置(Item("空", 1, 2));
            Transform empty = 服饰编辑器配置文件生成.获取服饰对象("空").transform.Find("网格容器/占位_无网格");
            Assert.Equal(new Color(1f, 0.5f, 0f, 0.3f).ToString(), empty.GetComponent<MeshRenderer>().sharedMaterial.color.ToString());
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), empty.localScale);
        }

        [Fact]
        public void Reload_registers_the_new_objects_and_delete_unregisters()
        {
            服饰编辑器配置文件生成.保存配置(Item("甲", 3, 1, Shape(默认网格类型.柱体)));
            服饰编辑器配置文件生成.保存配置(Item("乙", 3, 2));
            GameObject before = Props[new DatabaseID(3, 1)];

            // Reloading builds new objects: after a frame the old one is destroyed, and the
            // registered one is the one the store returns by name.
            服饰编辑器配置文件生成.重新加载所有配置();
            EngineLoop.Step();
            Assert.True(before == null);
            Assert.True(Props[new DatabaseID(3, 1)] != null);
            Assert.Same(服饰编辑器配置文件生成.获取服饰对象("甲"), Props[new DatabaseID(3, 1)]);
            Assert.Equal(2, 服饰编辑器配置文件生成.获取所有配置().Count);

            Assert.True(服饰编辑器配置文件生成.删除配置(3, 1));
            Assert.False(Props.ContainsKey(new DatabaseID(3, 1)));
            Assert.False(Assets.ContainsKey(new DatabaseID(3, 1)));
            Assert.False(服饰编辑器配置文件生成.配置ID是否存在(3, 1));
            // Deleting an id that is already gone returns false.
            Assert.False(服饰编辑器配置文件生成.删除配置(3, 1));

            // Deleting all configs also unregisters the remaining item and empties the folder.
            服饰编辑器配置文件生成.删除所有配置();
            Assert.False(Props.ContainsKey(new DatabaseID(3, 2)));
            Assert.Empty(Directory.GetFiles(ItemFolder));
        }
    }
}
