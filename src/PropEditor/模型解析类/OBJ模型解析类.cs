/*
 * Reads OBJ model text line by line into shared position, normal and UV lists, then turns it into
 * a Unity parent GameObject with one child mesh per builder. Both public entry points clear that
 * shared state, pass every line to 解析行 and finish with 构建游戏物体, so one instance can parse models
 * one after another but keeps only the latest model's data. Faces are fan-triangulated and sent to
 * the current builder, which usemtl, o and g lines switch. Builders are keyed only by name, so a
 * group and a material with the same name collect into one child. Materials come from an mtllib
 * file beside the model, and only when a directory is known.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace PropEditor.模型解析类
{
    // 解析类
    public class OBJ模型解析类
    {
        // 临时数据存储
        private List<Vector3> _顶点列表 = new List<Vector3>();
        /// <summary>
        /// Normals and UVs are indexed separately from positions, because face corners carry their
        /// own index parts. All three lists cover the whole file, not one builder.
        /// </summary>
        private List<Vector3> _法线列表 = new List<Vector3>();
        private List<Vector2> _UV列表 = new List<Vector2>();
        /// <summary>
        /// Maps material names to materials from every mtllib read during this parse. It is handed
        /// to the result as is.
        /// </summary>
        private Dictionary<string, Material> _材质字典 = new Dictionary<string, Material>();
        
        // 当前OBJ文件的子物体构建器
        private Dictionary<string, OBJ子物体构建器> _构建器字典 = new Dictionary<string, OBJ子物体构建器>();
        /// <summary>
        /// Receives triangles from f lines. usemtl, o and g replace it, and each parse starts it at
        /// the "default" builder so faces before any such line still have a target.
        /// </summary>
        private OBJ子物体构建器 _当前构建器;
        /// <summary>
        /// Material name passed with each face. o and g lines leave it unchanged, so a new group
        /// keeps the last material.
        /// </summary>
        private string _当前材质 = "default";
        /// <summary>
        /// Empty means no directory is known, which makes 解析材质库 skip mtllib lines.
        /// </summary>
        private string _模型所在目录 = "";
        private string _模型名称 = "";
        
        /// <summary>
        /// 解析OBJ模型文件
        /// </summary>
        public OBJ解析结果 解析模型(string 模型路径)
        {
            // A missing file is logged and yields null before any state is cleared, so the
            // previous parse's lists stay as they were.
            if (!File.Exists(模型路径))
            {
                Debug.LogError($"OBJ文件不存在: {模型路径}");
                return null;
            }
            
            // 重置状态
            _顶点列表.Clear();
            _法线列表.Clear();
            _UV列表.Clear();
            _材质字典.Clear();
            _构建器字典.Clear();
            
            // Relative mtllib file names are resolved against this directory.
            _模型所在目录 = Path.GetDirectoryName(模型路径);
            _模型名称 = Path.GetFileNameWithoutExtension(模型路径);
            // A builder that never gets faces is skipped when objects are built.
            _当前构建器 = 获取或创建构建器("default");
            _当前材质 = "default";
            
            // 逐行读取解析
            using (StreamReader 读取器 = new StreamReader(模型路径))
            {
                string 行;
                int 行号计数 = 0;
                
                while ((行 = 读取器.ReadLine()) != null)
                {
                    行号计数++;
                    // A line that throws, such as one with a non-numeric coordinate, is logged and
                    // skipped, and reading continues with the next line.
                    try
                    {
                        解析行(行);
                    }
                    catch (Exception 异常)
                    {
                        Debug.LogWarning($"解析第{行号计数}行时出错: {行}\n错误: {异常.Message}");
                    }
                }
            }
            
            // 构建游戏物体和子物体
            return 构建游戏物体();
        }
        
        /// <summary>
        /// 从字节数组解析OBJ模型
        /// </summary>
        public OBJ解析结果 从字节数组解析(byte[] 数据, string 模型名称 = "模型")
        {
            // Null or empty input is logged and yields null, and the previous state stays
            // untouched.
            if (数据 == null || 数据.Length == 0)
            {
                Debug.LogError("数据为空");
                return null;
            }
            
            // 重置状态
            _顶点列表.Clear();
            _法线列表.Clear();
            _UV列表.Clear();
            _材质字典.Clear();
            _构建器字典.Clear();
            
            _模型名称 = 模型名称;
            // With no directory, every mtllib line does nothing and the material dictionary stays
            // empty, so every child gets the fallback Standard material.
            _模型所在目录 = "";
            _当前构建器 = 获取或创建构建器("default");
            _当前材质 = "default";
            
            // 将字节数组转换为流进行解析
            using (MemoryStream 内存流 = new MemoryStream(数据))
            using (StreamReader 读取器 = new StreamReader(内存流))
            {
                string 行;
                while ((行 = 读取器.ReadLine()) != null)
                {
                    // There is no per-line catch here: the first line that throws ends the parse,
                    // and the exception reaches the caller after both streams are disposed.
                    解析行(行);
                }
            }
            
            return 构建游戏物体();
        }
        
        /// <summary>
        /// 解析OBJ文件的单行
        /// </summary>
        private void 解析行(string 行)
        {
            // Blank and whitespace-only lines are skipped before splitting.
            if (string.IsNullOrWhiteSpace(行))
                return;
                
            // 去除首尾空白
            行 = 行.Trim();
            // Tokens are split on spaces only. Repeated spaces add no empty tokens: "v  1 2  3"
            // gives four parts.
            string[] 部分 = 行.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (部分.Length == 0)
                return;
            
            string 命令 = 部分[0];
            
            // Any command not listed here, such as s or l, and tokens such as "#text", fall
            // through and are ignored.
            switch (命令)
            {
                case "#":
                    // 忽略注释
                    break;
                    
                case "v":
                    // 顶点
                    解析顶点(部分);
                    break;
                    
                case "vn":
                    // 法线
                    解析法线(部分);
                    break;
                    
                case "vt":
                    // UV坐标
                    解析UV(部分);
                    break;
                    
                case "f":
                    // 面
                    解析面(部分);
                    break;
                    
                case "usemtl":
                    // 使用材质
                    解析材质切换(部分);
                    break;
                    
                case "mtllib":
                    // 材质库
                    解析材质库(部分);
                    break;
                    
                case "o":
                case "g":
                    // 对象/组
                    解析对象分组(命令, 部分);
                    break;
            }
        }
        
        /// <summary>
        /// 解析顶点
        /// </summary>
        private void 解析顶点(string[] 部分)
        {
            // A vertex needs the command plus three coordinates. Shorter lines are ignored
            // silently, and values after z are not read.
            if (部分.Length < 4)
                return;
                
            // The invariant culture makes "0.5" parse the same on any system locale. A malformed
            // number throws FormatException, which only the file-path entry point catches per
            // line.
            float x = float.Parse(部分[1], CultureInfo.InvariantCulture);
            float y = float.Parse(部分[2], CultureInfo.InvariantCulture);
            float z = float.Parse(部分[3], CultureInfo.InvariantCulture);
            _顶点列表.Add(new Vector3(x, y, z));
        }
        
        /// <summary>
        /// 解析法线
        /// </summary>
        private void 解析法线(string[] 部分)
        {
            if (部分.Length < 4)
                return;
                
            float x = float.Parse(部分[1], CultureInfo.InvariantCulture);
            float y = float.Parse(部分[2], CultureInfo.InvariantCulture);
            float z = float.Parse(部分[3], CultureInfo.InvariantCulture);
            _法线列表.Add(new Vector3(x, y, z));
        }
        
        /// <summary>
        /// 解析UV
        /// </summary>
        private void 解析UV(string[] 部分)
        {
            // Only u and v are kept. A third w value is ignored.
            if (部分.Length < 3)
                return;
                
            float u = float.Parse(部分[1], CultureInfo.InvariantCulture);
            float v = float.Parse(部分[2], CultureInfo.InvariantCulture);
            _UV列表.Add(new Vector2(u, v));
        }
        
        /// <summary>
        /// 解析面
        /// </summary>
        private void 解析面(string[] 部分)
        {
            // A face needs the command plus at least three corners. Lines with fewer are ignored.
            if (部分.Length < 4)
                return;
            
            // 解析面顶点（支持多边形）
            List<int> 顶点索引列表 = new List<int>();
            List<int> 法线索引列表 = new List<int>();
            List<int> UV索引列表 = new List<int>();
            
            // Each corner adds one entry to all three lists, with -1 for a missing part, so the
            // lists stay aligned by corner.
            for (int i = 1; i < 部分.Length; i++)
            {
                解析顶点索引(部分[i], out int 顶点索引, out int UV索引, out int 法线索引);
                顶点索引列表.Add(顶点索引);
                法线索引列表.Add(法线索引);
                UV索引列表.Add(UV索引);
            }
            
            // 将多边形三角化
            if (顶点索引列表.Count >= 3)
            {
                // Fan triangulation around the first corner: a quad a b c d yields (a,b,c) and
                // (a,c,d), and an n-sided face yields n-2 triangles.
                for (int i = 1; i < 顶点索引列表.Count - 1; i++)
                {
                    // 构建三角形
                    List<int> 三角顶点 = new List<int> { 顶点索引列表[0], 顶点索引列表[i], 顶点索引列表[i + 1] };
                    List<int> 三角UV = new List<int> { UV索引列表[0], UV索引列表[i], UV索引列表[i + 1] };
                    List<int> 三角法线 = new List<int> { 法线索引列表[0], 法线索引列表[i], 法线索引列表[i + 1] };
                    
                    // 添加到当前构建器
                    _当前构建器.添加面(_当前材质, 三角顶点, 三角法线, 三角UV);
                }
            }
        }
        
        /// <summary>
        /// 解析顶点索引（支持多种格式：v, v/vt, v/vt/vn, v//vn）
        /// </summary>
        private void 解析顶点索引(string 索引字符串, out int 顶点索引, out int UV索引, out int 法线索引)
        {
            顶点索引 = -1;
            UV索引 = -1;
            法线索引 = -1;
            
            // "7//3" splits into ["7","","3"], giving position 6, UV -1 and normal 2. A bare "7"
            // leaves UV and normal at -1.
            string[] 部分 = 索引字符串.Split('/');
            
            // 解析顶点索引
            if (部分.Length != 0 && !string.IsNullOrEmpty(部分[0]))
            {
                // The current count is passed so a negative index resolves against the elements
                // read so far, not the whole file.
                顶点索引 = 解析索引(部分[0], _顶点列表.Count);
            }
            
            // 解析UV索引
            if (部分.Length > 1 && !string.IsNullOrEmpty(部分[1]))
            {
                UV索引 = 解析索引(部分[1], _UV列表.Count);
            }
            
            // 解析法线索引
            if (部分.Length > 2 && !string.IsNullOrEmpty(部分[2]))
            {
                法线索引 = 解析索引(部分[2], _法线列表.Count);
            }
        }
        
        /// <summary>
        /// 解析索引值（处理负索引）
        /// </summary>
        private int 解析索引(string 索引字符串, int 总数量)
        {
            if (string.IsNullOrEmpty(索引字符串))
                return -1;
                
            // int.Parse throws on values such as "1.5", which fails the whole line.
            int 索引 = int.Parse(索引字符串);
            
            // OBJ使用1基索引，负数表示从末尾开始
            if (索引 > 0)
            {
                // OBJ indices start at 1, so "3" becomes list index 2.
                return 索引 - 1;
            }
            else if (索引 < 0)
            {
                // With 10 vertices read, "-1" becomes 9 and "-10" becomes 0.
                return 总数量 + 索引; // 负索引转换为正索引
            }
            
            // Zero maps to -1, the same marker used for a missing part.
            return -1;
        }
        
        /// <summary>
        /// 解析材质切换
        /// </summary>
        private void 解析材质切换(string[] 部分)
        {
            if (部分.Length < 2)
                return;
                
            _当前材质 = 部分[1];
            // The material name is also the builder key. Faces after usemtl go to a child named
            // after the material, which earlier uses of that name and any o or g of the same name
            // share.
            _当前构建器 = 获取或创建构建器(_当前材质);
        }
        
        /// <summary>
        /// 解析材质库
        /// </summary>
        private void 解析材质库(string[] 部分)
        {
            // mtllib lines are only processed when the model directory is known.
            if (部分.Length < 2 || string.IsNullOrEmpty(_模型所在目录))
                return;
                
            // Only the first token after mtllib is read. A second library on the same line, or a
            // file name containing spaces, is not loaded in full.
            string 材质库文件名 = 部分[1];
            string 完整材质路径 = Path.Combine(_模型所在目录, 材质库文件名);
            
            // A library file that doesn't exist is skipped without a message.
            if (File.Exists(完整材质路径))
            {
                try
                {
                    MTL材质加载器 材质加载器 = new MTL材质加载器();
                    Dictionary<string, Material> 材质 = 材质加载器.加载材质(完整材质路径);
                    
                    foreach (var kvp in 材质)
                    {
                        // On a duplicate material name, the material from the earlier library is
                        // kept.
                        if (!_材质字典.ContainsKey(kvp.Key))
                        {
                            _材质字典.Add(kvp.Key, kvp.Value);
                        }
                    }
                }
                catch (Exception 异常)
                {
                    // A loader failure is logged and adds nothing from this library. Parsing goes
                    // on.
                    Debug.LogWarning($"加载材质库失败: {完整材质路径}\n错误: {异常.Message}");
                }
            }
        }
        
        /// <summary>
        /// 解析对象分组
        /// </summary>
        private void 解析对象分组(string 命令, string[] 部分)
        {
            if (部分.Length < 2)
                return;
                
            // Only the first word becomes the name. The current material stays as it was.
            string 名称 = 部分[1];
            _当前构建器 = 获取或创建构建器(名称);
        }
        
        /// <summary>
        /// 获取或创建构建器
        /// </summary>
        private OBJ子物体构建器 获取或创建构建器(string 名称)
        {
            // Reopening a known name returns its builder, so its later faces append to the same
            // child.
            if (_构建器字典.TryGetValue(名称, out var 构建器))
            {
                return 构建器;
            }
            
            构建器 = new OBJ子物体构建器(名称);
            _构建器字典[名称] = 构建器;
            return 构建器;
        }
        
        /// <summary>
        /// 构建游戏物体
        /// </summary>
        private OBJ解析结果 构建游戏物体()
        {
            // The parent is created first and destroyed at the end if no child was built.
            GameObject 父物体 = new GameObject(_模型名称);
            OBJ解析结果 结果 = new OBJ解析结果
            {
                模型名称 = _模型名称,
                材质字典 = _材质字典
            };
            
            int 总顶点数 = 0;
            int 总三角面数 = 0;
            
            // 为每个构建器创建子物体
            foreach (var 键值对 in _构建器字典)
            {
                var 构建器 = 键值对.Value;
                
                // 跳过空物体
                if (构建器.顶点索引列表.Count == 0)
                    continue;
                    
                // 构建网格
                var 网格结果 = 构建器.构建网格(_顶点列表, _法线列表, _UV列表);
                // Builders whose mesh building returns null are skipped like empty ones.
                if (网格结果 == null)
                    continue;
                
                // 创建子物体
                GameObject 子物体 = new GameObject(键值对.Key);
                // Passing false keeps the child's local transform, so it sits at the parent's
                // origin.
                子物体.transform.SetParent(父物体.transform, false);
                
                // 添加组件
                MeshFilter 网格过滤器 = 子物体.AddComponent<MeshFilter>();
                MeshRenderer 网格渲染器 = 子物体.AddComponent<MeshRenderer>();
                
                // 设置网格
                网格过滤器.sharedMesh = 网格结果.网格;
                
                // 设置材质
                Material 材质 = null;
                // Lookup uses the material name reported by the mesh result. On a miss, each such
                // child gets its own new Standard-shader material.
                if (_材质字典.TryGetValue(网格结果.材质名称, out 材质))
                {
                    网格渲染器.sharedMaterial = 材质;
                }
                else
                {
                    // 默认材质
                    网格渲染器.sharedMaterial = new Material(Shader.Find("Standard"));
                }
                
                // 创建网格数据并添加到结果
                网格数据 网格数据 = new 网格数据
                {
                    网格 = 网格结果.网格,
                    材质 = 网格渲染器.sharedMaterial,
                    网格名称 = 键值对.Key
                };
                结果.网格列表.Add(网格数据);
                
                // 累计统计
                总顶点数 += 网格结果.网格.vertexCount;
                // Index count divided by three: 36 triangle indices count as 12 triangles.
                总三角面数 += 网格结果.网格.triangles.Length / 3;
            }
            
            结果.游戏物体 = 父物体;
            结果.顶点总数 = 总顶点数;
            结果.三角面总数 = 总三角面数;
            
            // 如果没有子物体，销毁父物体
            if (结果.网格列表.Count == 0)
            {
                // Object.Destroy takes effect later in the frame, but the caller receives null
                // either way.
                UnityEngine.Object.Destroy(父物体);
                return null;
            }
            
            return 结果;
        }
    }
}
