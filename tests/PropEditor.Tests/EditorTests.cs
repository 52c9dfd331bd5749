/*
 * Drives the prop editor's UI components through ModTest.EditorScene, pressing buttons with
 * onClick.Invoke and changing inputs through their setters. It then checks status texts,
 * registered items, preview objects and files. EngineLoop.Step runs frames between the changes and
 * the checks that depend on them.
 */
using System.IO;
using System.Linq;
using Landfall.TABS;
using Landfall.TABS.UnitRig;
using PropEditor.配置文件生成类;
using PropEditor.服饰编辑器配置文件1;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace PropEditor.Tests
{
    public class EditorTests : ModTest
    {
        static string[] Previews(EditorScene ed) => ed.Previews.Cast<Transform>().Select(t => t.name).ToArray();

        [Fact]
        public void Save_button_turns_the_inputs_into_a_registered_item()
        {
            WriteModel("brim.obj", Quad);
            模型资源加载类.重新加载();
            var ed = new EditorScene();
            // There are three entries: one will show a shape, one a model, and the third stays in
            // mode 0 and contributes no part.
            实例化服饰数据核心类 shape = ed.Entry(), model = ed.Entry(), none = ed.Entry();
            EngineLoop.Step();
            (ed.Name.text, ed.Category.text, ed.Modid.text, ed.Id.text, ed.Gear.value) = ("帽子", "Hats", "9", "4", 3);
            shape.指定下拉菜单.value = 1;
            shape.默认实例几何体下拉菜单.value = 2;
            EditorScene.Fill(shape, 1, 1, 1, 0, 2.5f, 0, 0, 0, 0);
            model.指定下拉菜单.value = 2;
            model.模型名称输入类.text = "brim";

            // The save runs under a comma-decimal culture and the part still lands at 2.5 rather
            // than 25, so the field text "2.5" is parsed independently of the current culture.
            WithCommaCulture(() => ed.Saver.保存按钮.onClick.Invoke());
            Assert.StartsWith("✅ 配置保存成功: 帽子 (Modid:9, id:4)", ed.Saver.状态提示文本.text);
            GameObject item = Props[new DatabaseID(9, 4)];
            Assert.Equal(GearType.ARM, Field<GearType>(item.GetComponent<PropItem>(), "m_gearType"));
            // Each kind numbers its parts from 1, shapes come before models, and the mode-0 entry
            // adds no part.
            Assert.Equal(new[] { "默认网格_1_胶囊体", "自定义模型_1_brim" }, item.transform.Find("网格容器").Cast<Transform>().Select(t => t.name));
            Assert.Equal(new Vector3(0, 2.5f, 0), item.transform.Find("网格容器/默认网格_1_胶囊体").localPosition);

            ed.Saver.保存按钮.onClick.Invoke();
            Assert.StartsWith("✅ 配置已覆盖更新: 帽子", ed.Saver.状态提示文本.text);
            ed.Saver.重新加载按钮.onClick.Invoke();
            Assert.Equal("🔄 重新加载完成，共加载 1 个服饰配置", ed.Saver.状态提示文本.text);
            // Holding F1 for one frame writes a summary into the status text; its category shows
            // the gear label Arm rather than the Hats input.
            EngineLoop.SetKey(KeyCode.F1, true);
            EngineLoop.Step();
            EngineLoop.SetKey(KeyCode.F1, false);
            Assert.Contains("服饰名称: '帽子'", ed.Saver.状态提示文本.text);
            Assert.Contains("分类: 'Arm'", ed.Saver.状态提示文本.text);
            ed.Saver.清除所有配置();
            Assert.Equal("🗑️ 所有配置已删除", ed.Saver.状态提示文本.text);
            Assert.Empty(Directory.GetFiles(ItemFolder));
        }

        [Fact]
        public void Missing_inputs_or_no_parts_give_an_error_and_save_nothing()
        {
            var empty = new EditorScene();
            EngineLoop.Step();
            // Only the name is typed and there are no part entries, which gives the
            // incomplete-inputs error.
            empty.Name.text = "空";
            empty.Saver.保存按钮.onClick.Invoke();
            Assert.Equal("❌ 错误: 获取类的输入字段不完整，请检查Inspector设置", empty.Saver.状态提示文本.text);

            var unbound = new EditorScene();
            unbound.Entry();
            // The reader's id field is unbound after wiring, and calling 执行保存 directly gives the
            // same error as the button.
            unbound.Reader.获取输入_服饰id = null;
            EngineLoop.Step();
            unbound.Saver.执行保存();
            Assert.Equal("❌ 错误: 获取类的输入字段不完整，请检查Inspector设置", unbound.Saver.状态提示文本.text);
            Assert.False(Directory.Exists(ItemFolder) && Directory.GetFiles(ItemFolder).Any());
        }

        [Fact]
        public void Gear_labels_map_to_gear_types()
        {
            var ed = new EditorScene();
            ed.Entry();
            EngineLoop.Step();
            // Dropdown index i maps to expected[i]; the labels built in EditorScene are Neck,
            // Body, Hips, Arm, Forearm, Thigh, Leg.
            var expected = new[] { GearType.NECK, GearType.TORSO, GearType.HIPS, GearType.ARM, GearType.FOREARM, GearType.THIGH, GearType.LEG };
            for (int i = 0; i < expected.Length; i++)
            {
                ed.Gear.value = i;
                Assert.Equal(expected[i], ed.Reader.生成对应配置类().服饰分类枚举);
            }
            // Relabelling option 0 as Head does not change the gear type chosen for index 0.
            ed.Gear.options[0].text = "Head";
            ed.Gear.value = 0;
            Assert.Equal(GearType.NECK, ed.Reader.生成对应配置类().服饰分类枚举);
        }

        [Fact]
        public void Entry_previews_its_shape_or_model_placed_by_its_fields()
        {
            WriteModel("brim.obj", Quad);
            WriteModel("bow.obj", Quad);
            模型资源加载类.重新加载();
            var ed = new EditorScene();
            var entry = ed.Entry();
            EngineLoop.Step();
            Assert.Same(entry, ed.Reader.所有核心数据.Single());

            entry.指定下拉菜单.value = 1;
            Assert.Equal(new[] { "Cube" }, Previews(ed));
            EditorScene.Fill(entry, 2, 2, 2, 1, 0, 0, 0, 45, 0);
            // Changing the shape replaces the Cube: after a frame there is a single preview, a
            // Cylinder placed by the filled scale, position and rotation fields.
            entry.默认实例几何体下拉菜单.value = 3;
            EngineLoop.Step();
            Transform cylinder = ed.Previews.Cast<Transform>().Single();
            Assert.Equal(("Cylinder", new Vector3(2, 2, 2), new Vector3(1, 0, 0)), (cylinder.name, cylinder.localScale, cylinder.localPosition));
            Assert.Equal(45f, cylinder.localEulerAngles.y, 3);

            EndEdit(entry.模型名称输入类, "brim");
            entry.指定下拉菜单.value = 2;
            EngineLoop.Step();
            Assert.Equal(new[] { "brim(Clone)" }, Previews(ed));
            EndEdit(entry.模型名称输入类, "bow");
            EngineLoop.Step();
            // The model swapped in by a later end-edit keeps the entry's position (1, 0, 0).
            Assert.Equal(new Vector3(1, 0, 0), ed.Previews.Cast<Transform>().Single(t => t.name == "bow(Clone)").localPosition);

            entry.指定下拉菜单.value = 0;
            EngineLoop.Step();
            Assert.Empty(Previews(ed));
            entry.指定下拉菜单.value = 1;
            // Deleting the entry removes its preview, unregisters it from the reader and destroys
            // it, so Unity's == reports it as null after the frame.
            entry.删除这个ui();
            EngineLoop.Step();
            Assert.Empty(Previews(ed));
            Assert.Empty(ed.Reader.所有核心数据);
            Assert.True(entry == null);
        }

        [Fact]
        public void Loading_a_saved_item_fills_the_editor_and_rebuilds_its_parts()
        {
            WriteModel("brim.obj", Quad);
            模型资源加载类.重新加载();
            服饰编辑器配置文件生成.保存配置(Item("帽子", 5, 7, new 服饰包含自定义网格数据 { 模型名称 = "brim", 缩放数据 = Vector3.one },
                new 服饰包含默认网格实例数据 { 网格类型 = 默认网格类型.胶囊体, 位置数据 = new Vector3(0, 1, 0), 缩放数据 = Vector3.one },
                new 服饰包含默认网格实例数据 { 网格类型 = 默认网格类型.柱体, 缩放数据 = Vector3.one }));
            var ed = new EditorScene();
            // An inactive entry under the reader serves as the template the loader clones, and an
            // inactive button with a text child serves as the list-button template.
            var template = ed.Entry(ed.Reader.transform);
            template.gameObject.SetActive(false);
            var button = Make<ui点击事件>("按钮模板");
            Make<TextMeshProUGUI>("文本", button.transform);
            button.gameObject.SetActive(false);
            var list = Make<载入配置功能>("载入", ed.Reader.transform);
            (list.指定点击ui, list.生成配置父级, list.配置生成ui, list.指定总配置, list.指定生成配置父级) =
                (button.gameObject, new GameObject("配置列表").transform, template.gameObject, ed.Total, ed.Parts);
            // Two frames let the loader build its list, whose first button is labelled with the
            // saved item's name.
            EngineLoop.Step(2);

            Transform listed = list.生成配置父级.GetChild(0);
            Assert.Equal("帽子", listed.GetComponentInChildren<TextMeshProUGUI>().text);
            listed.GetComponent<ui点击事件>().OnPointerClick(new PointerEventData());
            Assert.Equal(("帽子", "Hats", "5", "7"), (ed.Name.text, ed.Category.text, ed.Modid.text, ed.Id.text));
            // Loading put one entry per saved part ahead of the add button, which had been Parts'
            // only child: three parts leave it at index 3.
            Assert.Equal("添加按钮", ed.Parts.GetChild(3).name);
            EngineLoop.Step(8);

            // After eight frames the previews follow the saved order, shapes first and then the
            // model, with the capsule at its saved position (0, 1, 0).
            Assert.Equal(new[] { "Capsule", "Cylinder", "brim(Clone)" }, Previews(ed));
            Assert.Equal(new Vector3(0, 1, 0), ed.Previews.GetChild(0).localPosition);
            // Loading again after every entry was destroyed rebuilds the same three previews, and
            // a later save keeps both shape kinds in order.
            foreach (var entry in ed.Parts.GetComponentsInChildren<实例化服饰数据核心类>()) UnityEngine.Object.Destroy(entry.gameObject);
            EngineLoop.Step();
            listed.GetComponent<ui点击事件>().OnPointerClick(new PointerEventData());
            EngineLoop.Step(8);
            Assert.Equal(new[] { "Capsule", "Cylinder", "brim(Clone)" }, Previews(ed));
            ed.Saver.保存按钮.onClick.Invoke();
            Assert.Equal(new[] { 默认网格类型.胶囊体, 默认网格类型.柱体 }, 服饰编辑器配置文件生成.查询配置(5, 7).默认网格实例数据.Select(p => p.网格类型));
        }

        [Fact]
        public void Copy_paste_and_duplicate_a_part()
        {
            var ed = new EditorScene();
            实例化服饰数据核心类 a = ed.Entry(), b = ed.Entry();
            var board = Make<粘贴板系统>("粘贴板");
            复制粘贴系统 Copier(实例化服饰数据核心类 e)
            {
                var c = e.gameObject.AddComponent<复制粘贴系统>();
                (c.缩放数据x, c.缩放数据y, c.缩放数据z, c.位置数据x, c.位置数据y, c.位置数据z, c.旋转数据x, c.旋转数据y, c.旋转数据z, c.粘贴板) =
                    (e.缩放数据x, e.缩放数据y, e.缩放数据z, e.位置数据x, e.位置数据y, e.位置数据z, e.旋转数据x, e.旋转数据y, e.旋转数据z, board);
                return c;
            }
            复制粘贴系统 copyA = Copier(a), copyB = Copier(b);
            EngineLoop.Step();
            a.指定下拉菜单.value = 1;
            b.指定下拉菜单.value = 1;
            EditorScene.Fill(a, 3, 3, 3, 0, 5, 0, 0, 0, 0);

            copyA.复制到粘贴板();
            Assert.Equal(("3", "5"), (board.缩放x, board.位置y));
            copyB.粘贴数据();
            Assert.Equal("5", b.位置数据y.text);
            // Pasting fills b's fields and also updates its preview, so both previews now have
            // scale 3.
            Assert.Equal(new[] { new Vector3(3, 3, 3), new Vector3(3, 3, 3) }, ed.Previews.Cast<Transform>().Select(t => t.localScale));

            copyA.复制当前物体();
            Transform copy = ed.Parts.GetChild(a.transform.GetSiblingIndex() + 1);
            Assert.Equal("部件_副本", copy.name);
            // The duplicate's copier points at the duplicate's own 数值4 field (position y), not at
            // a's, and that field holds the copied "5".
            Assert.Same(copy.Find("数值4").GetComponent<TMP_InputField>(), copy.GetComponent<复制粘贴系统>().位置数据y);
            Assert.Equal("5", copy.GetComponent<复制粘贴系统>().位置数据y.text);
            EngineLoop.Step();
            Assert.Equal(2, ed.Previews.childCount);
        }
    }
}
