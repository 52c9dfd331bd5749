/*
 * Tests the OBJ parser and the model loader, using the shared ModTest fixture. Parse feeds OBJ
 * text to the parser in memory, while the loader tests write files under ModelFolder and let
 * 模型资源加载类 scan them. The loader keeps static state, so the loader test runs its calls in a fixed
 * order: 初始化, lookups and clones, 卸载模型, 重新加载, then 释放资源. Each call reads what the one before it
 * left behind.
 */
using System.IO;
using System.Linq;
using PropEditor.模型解析类;
using UnityEngine;
using Xunit;

namespace PropEditor.Tests
{
    public class ModelTests : ModTest
    {
        /// <summary>
        /// Encodes the text as UTF-8 and passes it to 从字节数组解析, so these tests need no file on disk.
        /// </summary>
        static OBJ解析结果 Parse(string obj) => new OBJ模型解析类().从字节数组解析(System.Text.Encoding.UTF8.GetBytes(obj));

        [Fact]
        public void Models_under_Model_become_inactive_templates_and_active_clones()
        {
            // Two files named a.obj in different folders both load, and the second is registered
            // as "a_1".
            WriteModel("a.obj", Quad);
            WriteModel("sub/a.obj", Quad);
            // empty.obj has a vertex but no face, so the parser gives null for it and it is not
            // counted.
            WriteModel("empty.obj", "v 0 0 0\n");
            Directory.CreateDirectory(ModelFolder);

            // 初始化 returns the number of models loaded: the two a.obj files, not empty.obj.
            Assert.Equal(2, 模型资源加载类.初始化());
            Assert.Equal(new[] { "a", "a_1" }, 模型资源加载类.所有模型名称.OrderBy(n => n));
            Assert.False(模型资源加载类.获取模型("a", false).activeSelf);
            Assert.True(模型资源加载类.尝试获取模型("a_1", out _, false));
            // GetComponentInChildren skips inactive objects by default, so this null comes from
            // the inactive template. The mesh still exists, as 获取模型信息 reports on the next line.
            Assert.Null(模型资源加载类.获取模型("a", false).GetComponentInChildren<MeshFilter>());
            // Quad gives one child with 6 vertices for 2 triangles, so each triangle corner gets
            // its own vertex.
            Assert.Contains("子物体数: 1\n总顶点数: 6\n总三角面数: 2", 模型资源加载类.获取模型信息("a"));

            var parent = new GameObject("父").transform;
            // The clone is active even though its template is not. It is parented under parent
            // with the given local position and scale.
            GameObject clone = 模型资源加载类.获取模型克隆("a", parent, new Vector3(1, 2, 3), null, new Vector3(2, 2, 2));
            Assert.True(clone.activeInHierarchy);
            Assert.Same(parent, clone.transform.parent);
            Assert.Equal(new Vector3(1, 2, 3), clone.transform.localPosition);
            Assert.Equal(new Vector3(2, 2, 2), clone.transform.localScale);
            Assert.Equal(Vector3.zero, 模型资源加载类.获取模型克隆("a").transform.localPosition);
            // An unknown name gives null rather than an exception.
            Assert.Null(模型资源加载类.获取模型克隆("nope"));

            Assert.True(模型资源加载类.卸载模型("a_1"));
            // 重新加载 rescans the folder, so "a_1" comes back and the count is 2 again.
            Assert.Equal(2, 模型资源加载类.重新加载());
            // After 释放资源, the flag is cleared and the stored models are gone, so lookups return
            // null.
            模型资源加载类.释放资源();
            Assert.False(模型资源加载类.是否已初始化);
            Assert.Null(模型资源加载类.获取模型("a"));
        }

        [Fact]
        public void Missing_model_folder_is_created_and_counts_as_loaded()
        {
            // With no model folder, 初始化 creates it and still counts as initialized with zero
            // models.
            Assert.Equal(0, 模型资源加载类.初始化());
            Assert.True(Directory.Exists(ModelFolder));
            Assert.True(模型资源加载类.是否已初始化);
            Assert.Equal(0, 模型资源加载类.模型总数);
        }

        [Theory]
        [InlineData("f 1 2 3")]
        [InlineData("f 1/1 2/2 3/3")]
        [InlineData("f 1/1/1 2/2/1 3/3/1")]
        [InlineData("f 1//1 2//1 3//1")]
        [InlineData("f -3/-3/-1 -2/-2/-1 -1/-1/-1")]
        public void Face_index_forms_give_one_triangle_over_the_same_corners(string face)
        {
            // Every face form names the same three corners. In the negative form, -3 means the
            // third vertex from the end, which is vertex 1.
            var result = Parse("v 0 0 0\nv 2 0 0\nv 0 2 0\nvt 0 0\nvt 1 0\nvt 0 1\nvn 0 0 1\n" + face);
            Mesh mesh = result.网格列表.Single().网格;
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(0, 2, 0) }, mesh.vertices);
            Assert.Equal(new[] { 0, 1, 2 }, mesh.triangles);
            Assert.All(mesh.normals, n => Assert.Equal(new Vector3(0, 0, 1), n));
            // UVs are expected only for the v/vt and v/vt/vn forms. For example, "f 1/1/1"
            // contains "/" but not "//", giving 3 UVs, while "f 1//1" gives none.
            Assert.Equal(face.Contains("/") && !face.Contains("//") ? 3 : 0, mesh.uv.Length);
        }

        [Fact]
        public void Polygons_are_fan_triangulated_and_objects_groups_materials_give_children()
        {
            // The five-corner face is fanned from its first corner into (1,2,3), (1,3,4) and
            // (1,4,5). "g trim" and "usemtl red" each start a new child, giving 3+1+1 = 5
            // triangles.
            var result = Parse("v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nv 0 0 1\n" +
                               "o body\nf 1 2 3 4 5\ng trim\nf 1 2 3\nusemtl red\nf 2 3 4\n");
            Assert.Equal(new[] { "body", "trim", "red" }, result.网格列表.Select(m => m.网格名称));
            Assert.Equal(3, result.网格列表[0].三角面数量);
            // Skipping three vertices lands on the second fan triangle (1,3,4), which has its own
            // copies of those corners.
            Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) }, result.网格列表[0].网格.vertices.Skip(3).Take(3));
            Assert.Equal(5, result.三角面总数);
            // Each child GameObject takes its mesh's name, in the order the file introduced them.
            Assert.Equal(new[] { "body", "trim", "red" }, result.游戏物体.GetComponentsInChildren<MeshFilter>().Select(f => f.name));

            // 21846 triangles give 65538 corners, past what 16-bit indices reach.
            Mesh large = Parse("v 0 0 0\nv 1 0 0\nv 0 1 0\n" + string.Concat(Enumerable.Repeat("f 1 2 3\n", 21846))).网格列表.Single().网格;
            // Both counts stay at 65538, so every corner is kept and none are lost at the 16-bit
            // limit.
            Assert.Equal((65538, 65538), (large.vertexCount, large.triangles.Length));
        }

        [Fact]
        public void Faces_without_normals_get_computed_unit_normals()
        {
            // With no vn lines, the normal comes from the winding: (1,0,0) × (0,1,0) = (0,0,1),
            // which is already unit length.
            Mesh mesh = Parse("v 0 0 0\nv 1 0 0\nv 0 1 0\nf 1 2 3\n").网格列表.Single().网格;
            Assert.Equal(3, mesh.normals.Length);
            Assert.All(mesh.normals, n => Assert.Equal(new Vector3(0, 0, 1), n));
        }

        [Fact]
        public void Model_without_faces_or_file_gives_null()
        {
            // Vertices without faces, a missing file and an empty byte array all give null.
            Assert.Null(Parse("v 0 0 0\nv 1 0 0\n"));
            Assert.Null(new OBJ模型解析类().解析模型(Path.Combine(ModelFolder, "none.obj")));
            Assert.Null(new OBJ模型解析类().从字节数组解析(new byte[0]));
        }

        [Fact]
        public void Mtllib_materials_carry_colours_transparency_and_textures()
        {
            var png = new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 64, 0, 0, 0, 32 };
            Directory.CreateDirectory(ModelFolder);
            // skin.png is used below both as the diffuse map and as the bump map.
            File.WriteAllBytes(Path.Combine(ModelFolder, "skin.png"), png);
            // red sets every supported key. glass has only Ka and Tr, solid only d 1, and haze
            // sets d before Kd.
            WriteModel("hat.mtl", "newmtl red\nKd 1 0 0\nKs 0.5 0.5 0.5\nNs 250\nd 0.5\nmap_Kd skin.png\nbump skin.png\n" +
                                  "newmtl glass\nKa 0 0 1\nTr 0.25\nnewmtl solid\nd 1\nnewmtl haze\nd 0.4\nKd 0.3 0.3 0.3\n");
            WriteModel("hat.obj", "mtllib hat.mtl\nv 0 0 0\nv 1 0 0\nv 0 1 0\nusemtl red\nf 1 2 3\nusemtl glass\nf 1 2 3\nusemtl solid\nf 1 2 3\n");

            OBJ解析结果 result = null;
            // The parse runs inside WithCommaCulture, and the expected values below still read
            // decimals such as 0.5 as written.
            WithCommaCulture(() => result = new OBJ模型解析类().解析模型(Path.Combine(ModelFolder, "hat.obj")));
            Material red = result.材质字典["red"], glass = result.材质字典["glass"], solid = result.材质字典["solid"];
            // Colours are compared through ToString, which rounds each component, so tiny float
            // differences do not fail the check. Alpha 0.5 comes from d.
            Assert.Equal(new Color(1, 0, 0, 0.5f).ToString(), red.color.ToString());
            Assert.Equal(new Color(0.5f, 0.5f, 0.5f).ToString(), red.GetColor("_SpecColor").ToString());
            Assert.True(red.IsKeywordEnabled("_SPECULAR_SETUP"));
            // Ns 250 comes out as a glossiness of 0.25.
            Assert.Equal(0.25f, red.GetFloat("_Glossiness"));
            // With d below 1, red moves to render queue 3000 and enables alpha blending, while
            // solid with d 1 stays at 2000.
            Assert.Equal(3000, red.renderQueue);
            Assert.True(red.IsKeywordEnabled("_ALPHABLEND_ON"));
            Assert.Equal(64, red.GetTexture("_MainTex").width);
            Assert.Equal(32, red.GetTexture("_BumpMap").height);
            Assert.True(red.IsKeywordEnabled("_NORMALMAP"));
            // glass has no Kd, so its colour takes Ka (0,0,1), and Tr 0.25 gives an alpha of 1 −
            // 0.25 = 0.75.
            Assert.Equal(new Color(0, 0, 1, 0.75f).ToString(), glass.color.ToString());
            Assert.Equal(2000, solid.renderQueue);
            // haze sets d 0.4 before Kd, and Kd does not reset that alpha.
            Assert.Equal(new Color(0.3f, 0.3f, 0.3f, 0.4f).ToString(), result.材质字典["haze"].color.ToString());
            // The child made for "usemtl red" renders with the same Material instance that 材质字典
            // holds.
            Assert.Same(red, result.游戏物体.transform.Find("red").GetComponent<MeshRenderer>().sharedMaterial);
        }
    }
}
