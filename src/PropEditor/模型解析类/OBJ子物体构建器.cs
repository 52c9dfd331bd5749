/*
 * Turns parsed OBJ face data into Unity meshes and reads MTL files into materials. OBJ子物体构建器
 * collects the triangle index triples for one named sub-object through 添加面. Then 构建网格 looks each
 * corner up in shared vertex, normal and UV lists and emits a mesh with its material name.
 * MTL材质加载器 reads an MTL file line by line into a name-to-Material dictionary on the Standard
 * shader, loading textures relative to the MTL file's folder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using System.Linq; 

namespace PropEditor.模型解析类
{
    internal class OBJ子物体构建器
    {
        public string 名称 { get; private set; }
        /// <summary>
        /// The three index lists run in parallel, three entries per face. They are positions in the
        /// shared lists later passed to 构建网格.
        /// </summary>
        public List<int> 顶点索引列表 { get; private set; } = new List<int>();
        public List<int> 法线索引列表 { get; private set; } = new List<int>();
        public List<int> UV索引列表 { get; private set; } = new List<int>();
        /// <summary>
        /// Each face overwrites this, so the material of the last face added applies to the whole
        /// sub-object; "default" stays only if no face is added.
        /// </summary>
        public string 材质名称 { get; private set; } = "default";

        public OBJ子物体构建器(string 名称)
        {
            this.名称 = 名称;
        }

        public void 添加面(string 材质, List<int> 顶点索引, List<int> 法线索引, List<int> uv索引)
        {
            // Only triangles are kept; a quad or larger polygon is dropped whole. Normal and UV
            // list lengths are not checked here.
            if (顶点索引.Count != 3) return;

            材质名称 = 材质;
            顶点索引列表.AddRange(顶点索引);
            法线索引列表.AddRange(法线索引);
            UV索引列表.AddRange(uv索引);
        }

        public 网格构建结果 构建网格(List<Vector3> 所有顶点, List<Vector3> 所有法线, List<Vector2> 所有UV)
        {
            // A sub-object with no faces gives null instead of an empty mesh.
            if (顶点索引列表.Count == 0) return null;

            // 创建一个新的网格
            Mesh mesh = new Mesh();
            mesh.name = 名称;

            // One mesh vertex per face corner with no sharing, so two triangles on a common edge
            // still make 6 vertices.
            Vector3[] 顶点数组 = new Vector3[顶点索引列表.Count];
            Vector3[] 法线数组 = new Vector3[顶点索引列表.Count];
            Vector2[] UV数组 = new Vector2[顶点索引列表.Count];

            // 检查是否有有效的法线和UV索引
            bool 有法线 = 法线索引列表.Count == 顶点索引列表.Count && 法线索引列表.All(i => i >= 0 && i < 所有法线.Count);
            bool 有UV = UV索引列表.Count == 顶点索引列表.Count && UV索引列表.All(i => i >= 0 && i < 所有UV.Count);

            for (int i = 0; i < 顶点索引列表.Count; i++)
            {
                int 顶点索引 = 顶点索引列表[i];
                // A bad vertex index leaves Vector3.zero in that slot rather than throwing.
                if (顶点索引 >= 0 && 顶点索引 < 所有顶点.Count)
                {
                    顶点数组[i] = 所有顶点[顶点索引];
                }

                if (有法线)
                {
                    int 法线索引 = 法线索引列表[i];
                    if (法线索引 >= 0 && 法线索引 < 所有法线.Count)
                    {
                        法线数组[i] = 所有法线[法线索引];
                    }
                }

                if (有UV)
                {
                    int uv索引 = UV索引列表[i];
                    if (uv索引 >= 0 && uv索引 < 所有UV.Count)
                    {
                        UV数组[i] = 所有UV[uv索引];
                    }
                }
            }

            // Vertices have to be assigned before normals, UVs and triangles, because Unity checks
            // that those arrays have the same length as the vertex array. Over 65535 vertices the
            // 16-bit default index format cannot address them, so 32-bit indices are used.
            if (顶点数组.Length > ushort.MaxValue) mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            mesh.vertices = 顶点数组;
            if (有法线)
            {
                mesh.normals = 法线数组;
            }

            if (有UV)
            {
                mesh.uv = UV数组;
            }

            // 创建三角形数组
            int[] 三角形数组 = new int[顶点索引列表.Count];
            for (int i = 0; i < 顶点索引列表.Count; i++)
            {
                三角形数组[i] = i;
            }
            mesh.triangles = 三角形数组;
            // With no shared vertices, recalculated normals come out flat, one per triangle.
            if (!有法线)
            {
                mesh.RecalculateNormals(); // 如果没有法线，则重新计算
            }


            mesh.RecalculateBounds(); // 重新计算边界
            // Tangents are derived from the normals and UVs just set, which normal maps from the
            // MTL need.
            mesh.RecalculateTangents(); // 重新计算切线

            return new 网格构建结果
            {
                网格 = mesh,
                材质名称 = 材质名称
            };
        }
    }

    /// <summary>
    /// Pairs the mesh with its material name so a caller can look it up in the dictionary from
    /// 加载材质.
    /// </summary>
    internal class 网格构建结果
    {
        public Mesh 网格 { get; set; }
        public string 材质名称 { get; set; }
    }

    internal class MTL材质加载器
    {
        /// <summary>
        /// A missing file gives an empty dictionary. Property lines before the first newmtl are
        /// ignored because no material is current yet. A repeated material name replaces the
        /// earlier entry.
        /// </summary>
        public Dictionary<string, Material> 加载材质(string 材质文件路径)
        {
            Dictionary<string, Material> 材质字典 = new Dictionary<string, Material>();

            if (!File.Exists(材质文件路径))
                return 材质字典;

            string 当前材质名 = "";
            Material 当前材质 = null;

            foreach (string 行 in File.ReadLines(材质文件路径))
            {
                // The # test runs on the untrimmed line; an indented comment still yields a "#"
                // command that matches no case.
                if (string.IsNullOrWhiteSpace(行) || 行.StartsWith("#"))
                    continue;

                // Splits on spaces only, so a tab-separated line keeps its tab inside the command
                // token and matches no case.
                string[] 标记 = 行.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (标记.Length == 0) continue;

                string 命令 = 标记[0];

                switch (命令)
                {
                    case "newmtl":
                        // A nameless newmtl is named from the dictionary size, e.g. 材质_2 when two
                        // entries exist.
                        当前材质名 = 标记.Length > 1 ? 标记[1] : "材质_" + 材质字典.Count.ToString();
                        当前材质 = new Material(Shader.Find("Standard"));
                        当前材质.name = 当前材质名;
                        材质字典[当前材质名] = 当前材质;
                        break;

                    // Ka and Kd both write to _Color, so whichever of them appears later in the
                    // file wins; both keep the alpha already set.
                    case "Ka": // 环境色
                        if (当前材质 != null && 标记.Length >= 4)
                        {
                            // Numbers are read with a decimal point whatever the locale. A malformed
                            // number throws, and any exception ends the whole load, because nothing
                            // here catches it.
                            float r = float.Parse(标记[1], CultureInfo.InvariantCulture);
                            float g = float.Parse(标记[2], CultureInfo.InvariantCulture);
                            float b = float.Parse(标记[3], CultureInfo.InvariantCulture);
                            当前材质.SetColor("_Color", new Color(r, g, b, 当前材质.GetColor("_Color").a));
                        }
                        break;

                    case "Kd": // 漫反射色
                        if (当前材质 != null && 标记.Length >= 4)
                        {
                            float r = float.Parse(标记[1], CultureInfo.InvariantCulture);
                            float g = float.Parse(标记[2], CultureInfo.InvariantCulture);
                            float b = float.Parse(标记[3], CultureInfo.InvariantCulture);
                            当前材质.SetColor("_Color", new Color(r, g, b, 当前材质.GetColor("_Color").a));
                        }
                        break;

                    case "Ks": // 镜面发光颜色
                        if (当前材质 != null && 标记.Length >= 4)
                        {
                            float r = float.Parse(标记[1], CultureInfo.InvariantCulture);
                            float g = float.Parse(标记[2], CultureInfo.InvariantCulture);
                            float b = float.Parse(标记[3], CultureInfo.InvariantCulture);
                            当前材质.SetColor("_SpecColor", new Color(r, g, b));

                   
                            当前材质.EnableKeyword("_SPECULAR_SETUP");
                        }
                        break;

                    // Example: Ns 250 sets _Glossiness to 0.25; values above 1000 go above 1.
                    case "Ns": // 高光指数  
                        if (当前材质 != null && 标记.Length >= 2)
                        {
                            float 光泽度 = float.Parse(标记[1], CultureInfo.InvariantCulture);
                            当前材质.SetFloat("_Glossiness", 光泽度 / 1000f); // 将0-1000范围转换为Unity的0-1范围
                        }
                        break;

                    case "d": // 透明
                    case "Tr":  
                        if (当前材质 != null && 标记.Length >= 2)
                        {
                            float 透明度 = float.Parse(标记[1], CultureInfo.InvariantCulture);
                            // Example: Tr 0.2 gives an alpha of 0.8.
                            if (命令 == "Tr") 透明度 = 1f - 透明度; // Tr 与 d 互补
                            Color 当前颜色 = 当前材质.GetColor("_Color");
                            当前颜色.a = 透明度;
                            当前材质.SetColor("_Color", 当前颜色);
                            // Only alpha below 1 changes the blend setup, and a later d 1 does not
                            // switch it back.
                            if (透明度 < 1f)
                            {
                                // These match the Standard shader's Fade mode: alpha blending, no
                                // depth writes and the transparent render queue 3000.
                                当前材质.SetFloat("_Mode", 2); // 透明渲染模式  
                                当前材质.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                                当前材质.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                                当前材质.SetInt("_ZWrite", 0);
                                当前材质.DisableKeyword("_ALPHATEST_ON");
                                当前材质.EnableKeyword("_ALPHABLEND_ON");
                                当前材质.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                                当前材质.renderQueue = 3000;
                            }
                        }
                        break;

                    case "map_Kd":
                        if (当前材质 != null && 标记.Length >= 2)
                        {
                            // Only the token after the command is taken, so a line with options
                            // such as "map_Kd -s 1 1 1 a.png" takes "-s" as the path, and paths
                            // with spaces are cut.
                            string 纹理路径 = 标记[1];
                            Texture2D 纹理 = 加载纹理(纹理路径, Path.GetDirectoryName(材质文件路径));
                            if (纹理 != null)
                            {
                                当前材质.SetTexture("_MainTex", 纹理);
                            }
                        }
                        break;

                    // Recognised but ignored, like every unknown command.
                    case "map_Ks":
                        break;

                    case "map_bump":
                    case "bump":
                        if (当前材质 != null && 标记.Length >= 2)
                        {
                            string 法线路径 = 标记[1];
                            Texture2D 法线纹理 = 加载纹理(法线路径, Path.GetDirectoryName(材质文件路径));
                            if (法线纹理 != null)
                            {
                                当前材质.SetTexture("_BumpMap", 法线纹理);
                                当前材质.EnableKeyword("_NORMALMAP");
                            }
                        }
                        break;
                }
            }

            return 材质字典;
        }

        /// <summary>
        /// A relative path is resolved against the MTL folder, while Path.Combine keeps an absolute
        /// path as it is. The 2×2 size is a placeholder that LoadImage replaces with the image's
        /// own size. A missing file or any exception gives null, and the material then keeps no
        /// texture.
        /// </summary>
        private Texture2D 加载纹理(string 路径, string 目录)
        {
            try
            {
                string 完整路径 = Path.Combine(目录, 路径);
                if (!File.Exists(完整路径))
                    return null;

                byte[] 纹理数据 = File.ReadAllBytes(完整路径);
                Texture2D 纹理 = new Texture2D(2, 2);
                纹理.LoadImage(纹理数据);
                纹理.wrapMode = TextureWrapMode.Repeat;
                纹理.filterMode = FilterMode.Bilinear;
                return 纹理;
            }
            catch
            {
                return null;
            }
        }
    }
}
