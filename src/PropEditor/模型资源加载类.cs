/*
 * Loads every OBJ file under a Model folder beside the plugin assembly into inactive GameObjects,
 * parents them under a hidden scene-persistent container, and keys them by file name in a static
 * dictionary. 初始化 builds the container, resolves the folder, clears earlier entries, parses each
 * file and counts successes. The ready flag is raised even when the folder was just created or
 * holds no files, and lowered when creating the folder fails or an unexpected exception occurs.
 * Clone and get calls log an error and return null until the flag is raised. Release, unload and
 * reload destroy cached objects before dropping their entries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace PropEditor
{
    // 模型资源加载器类
    // 支持单文件（.obj）和多文件夹的模型加载
    public static class 模型资源加载类
    {
        // 是否已完成初始化
        private static bool _是否已初始化 = false;

        // 模型资源字典
        // Key: 模型名称（OBJ文件名）
        // Value: 加载后的模型根物体
        public static Dictionary<string, GameObject> 模型资源字典 { get; private set; } = new Dictionary<string, GameObject>();

        // 资源文件夹路径
        private static string _模型文件夹路径 = "";

        // 缓存用的隐藏容器
        private static GameObject _缓存容器 = null;

        // 支持的模型扩展名
        private static List<string> _支持的扩展名 = new List<string> { ".obj", ".OBJ" };

        // 获取是否已初始化
        public static bool 是否已初始化 => _是否已初始化;

        // 获取模型总数
        public static int 模型总数 => 模型资源字典.Count;

        // 获取所有模型名称
        public static List<string> 所有模型名称 => 模型资源字典.Keys.ToList();

        // 初始化加载所有模型
        // 参数1: 是否包含子文件夹
        // 参数2: 模型文件夹名称（可选，默认为Model文件夹）
        public static int 初始化(bool 是否包含子文件夹 = true, string 自定义文件夹名称 = "Model")
        {

            try
            {
                // Runs first so a parent exists for the parsed models; later calls reuse the same
                // container until 释放资源 destroys it.
                创建缓存容器();

                // 构建目标路径：DLL所在目录 + 自定义文件夹
                string DLL所在目录 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // Location is the loaded plugin DLL's path, so a DLL in plugins/PropEditor gives
                // plugins/PropEditor/Model.
                _模型文件夹路径 = Path.Combine(DLL所在目录, 自定义文件夹名称);

                UnityEngine.Debug.Log($"DLL所在路径: {DLL所在目录}");
                UnityEngine.Debug.Log($"模型文件夹路径: {_模型文件夹路径}");

                
                // 若文件夹不存在，自动创建
                if (!Directory.Exists(_模型文件夹路径))
                {
                    UnityEngine.Debug.Log($"模型文件夹不存在，正在自动创建: {_模型文件夹路径}");
                    try
                    {
                       Directory.CreateDirectory(_模型文件夹路径);
                        UnityEngine.Debug.Log($"✅ 模型文件夹已创建: {_模型文件夹路径}");
                        // A freshly created folder is empty, so the loader is marked ready with
                        // zero models and returns early, which lets Loader's polling loop go on.
                        _是否已初始化 = true;
                        UnityEngine.Debug.Log($"模型文件夹已创建，请将OBJ模型文件放入该文件夹后重新加载");
                        return 0;
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogError($"❌ 创建模型文件夹失败: {_模型文件夹路径}\n错误: {e.Message}");
                        _是否已初始化 = false;
                        return 0;
                    }
                }

                // Old models are destroyed before rescanning so a repeated call leaves no stale
                // entries; Object.Destroy takes effect later in the frame, not at once.
                清空字典();

                // 扫描模型文件
                SearchOption 搜索选项 = 是否包含子文件夹 ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

                // 获取所有OBJ文件
                string[] 模型文件 = Directory.GetFiles(_模型文件夹路径, "*.obj", 搜索选项)
                    .Concat(Directory.GetFiles(_模型文件夹路径, "*.OBJ", 搜索选项))
                    .Distinct()
                    .ToArray();

                // Both patterns are queried and Distinct drops paths found twice, which happens
                // where pattern matching ignores case.
                if (模型文件.Length == 0)
                {
                    UnityEngine.Debug.LogWarning($"在 {_模型文件夹路径} 中未找到任何OBJ文件");
                    // An empty folder still counts as initialised, so code waiting on 是否已初始化
                    // proceeds with an empty dictionary.
                    _是否已初始化 = true;
                    return 0;
                }

                UnityEngine.Debug.Log($"找到 {模型文件.Length} 个OBJ文件，开始加载...");

                // 逐个加载模型
                int 成功数量 = 0;
                int 失败数量 = 0;

                // 创建解析器实例
                var objParser = new 模型解析类.OBJ模型解析类();

                foreach (string 文件路径 in 模型文件)
                {
                    // Each file has its own try, so a parse exception counts as one failure and
                    // the loop goes on. Names come from the file name without extension and are
                    // made unique first, so chair.obj in two subfolders yields chair and chair_1.
                    try
                    {
                        // 获取模型名称（使用文件名）
                        string 模型名称 = Path.GetFileNameWithoutExtension(文件路径);

                        // 如果名称重复，添加后缀
                        模型名称 = 获取唯一名称(模型名称);

                        // 使用解析器解析OBJ模型
                        var 解析结果 = objParser.解析模型(文件路径);

                        // A null result, or one with no 游戏物体, counts as a failure without
                        // throwing.
                        if (解析结果 != null && 解析结果.游戏物体 != null)
                        {
                            // 重命名并设置容器
                            解析结果.游戏物体.name = 模型名称;
                            // worldPositionStays false keeps the parsed local transform; the model
                            // is also deactivated itself, so it stays hidden even if later moved
                            // out of the inactive container.
                            解析结果.游戏物体.transform.SetParent(_缓存容器.transform, false);

                            // 存入字典
                            模型资源字典[模型名称] = 解析结果.游戏物体;

                            // 禁用显示
                            解析结果.游戏物体.SetActive(false);

                            成功数量++;
                            UnityEngine.Debug.Log($"✅ 成功加载模型: {模型名称} (顶点: {解析结果.顶点总数}, 三角面: {解析结果.三角面总数})");
                        }
                        else
                        {
                            失败数量++;
                            UnityEngine.Debug.LogWarning($"⚠️ 加载模型失败: {文件路径} - 解析结果为空");
                        }
                    }
                    catch (Exception ex)
                    {
                        失败数量++;
                        UnityEngine.Debug.LogError($"❌ 加载模型异常: {文件路径}\n错误: {ex.Message}");
                    }
                }

                // The loader counts as ready even when some files failed; the return value counts
                // only successes.
                _是否已初始化 = true;
                UnityEngine.Debug.Log($"🎯 模型加载完成！成功: {成功数量}, 失败: {失败数量}, 总计: {模型资源字典.Count}");

                return 成功数量;
            }
            catch (Exception e)
            {
                // Errors outside the per-file loop, such as a failing directory scan, leave the
                // loader not ready and return 0.
                UnityEngine.Debug.LogError($"❌ 初始化模型资源加载器失败: {e.Message}\n{e.StackTrace}");
                _是否已初始化 = false;
                return 0;
            }
        }

        // 创建用于存放缓存模型的隐藏容器
        private static void 创建缓存容器()
        {
            // The guard makes repeated calls reuse one container.
            if (_缓存容器 != null)
                return;

            _缓存容器 = new GameObject("__模型缓存容器__");
            // An inactive parent hides every child whatever the child's own active flag says.
            _缓存容器.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(_缓存容器);
            UnityEngine.Debug.Log("✅ 模型缓存容器已创建（DontDestroyOnLoad）");
        }

        // 清空模型字典
        private static void 清空字典()
        {
            // The null check skips entries whose objects Unity already destroyed, since those
            // compare equal to null; Clear then drops every key.
            foreach (var kvp in 模型资源字典)
            {
                if (kvp.Value != null)
                {
                    UnityEngine.Object.Destroy(kvp.Value);
                }
            }
            模型资源字典.Clear();
        }

        // ---------------- 外部调用API ----------------


        // 根据模型名称克隆一个实例（可选择指定父物体）
        // 模型名称: 模型名称
        // 父物体: 可选的父物体
        // 位置: 可选初始位置
        // 旋转: 可选初始旋转
        // 缩放: 可选初始缩放
        public static GameObject 获取模型克隆(string 模型名称, Transform 父物体 = null,
            Vector3? 位置 = null, Quaternion? 旋转 = null, Vector3? 缩放 = null)
        {
            if (!_是否已初始化)
            {
                UnityEngine.Debug.LogError("模型资源加载器尚未初始化，请先调用 初始化() 方法");
                return null;
            }

            if (!模型资源字典.ContainsKey(模型名称))
            {
                UnityEngine.Debug.LogError($"模型不存在: {模型名称}");
                UnityEngine.Debug.Log($"可用模型: {string.Join(", ", 所有模型名称)}");
                return null;
            }

            try
            {
                GameObject 原始物体 = 模型资源字典[模型名称];
                // Instantiate without a parent and then SetParent with worldPositionStays false,
                // so the values set below are local to the given parent. With no parent the clone
                // sits at the scene root, where local equals world.
                GameObject 克隆体 = UnityEngine.Object.Instantiate(原始物体);

                // 设置父物体
                if (父物体 != null)
                {
                    克隆体.transform.SetParent(父物体, false);
                }
                else
                {
                    克隆体.transform.SetParent(null, false);
                }

                // 设置位置、旋转、缩放
                if (位置.HasValue)
                    克隆体.transform.localPosition = 位置.Value;
                else
                    克隆体.transform.localPosition = Vector3.zero;

                // Any position, rotation or scale not given is reset to zero, identity or one, not
                // to the cached model's values.
                if (旋转.HasValue)
                    克隆体.transform.localRotation = 旋转.Value;
                else
                    克隆体.transform.localRotation = Quaternion.identity;

                if (缩放.HasValue)
                    克隆体.transform.localScale = 缩放.Value;
                else
                    克隆体.transform.localScale = Vector3.one;

                // 激活克隆体
                克隆体.SetActive(true);

                // The clone copies the cached object's inactive state, so it is activated just
                // before being returned.
                return 克隆体;
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError($"克隆模型失败: {模型名称}\n错误: {e.Message}");
                return null;
            }
        }

        // 获取模型原始物体（不可克隆，仅用于读取）
        public static GameObject 获取模型(string 模型名称, bool 自动激活 = true)
        {
            if (!_是否已初始化)
            {
                UnityEngine.Debug.LogError("模型资源加载器尚未初始化，请先调用 初始化() 方法");
                return null;
            }

            if (!模型资源字典.ContainsKey(模型名称))
            {
                UnityEngine.Debug.LogError($"模型不存在: {模型名称}");
                return null;
            }

            GameObject 模型 = 模型资源字典[模型名称];
            // The cached original itself is returned, not a copy. Activating it alone doesn't show
            // it while it sits under the inactive container, and any change made to it carries
            // into later clones.
            if (自动激活 && 模型 != null)
            {
                模型.SetActive(true);
            }

            return 模型;
        }

        // 尝试获取模型（不会抛异常）
        public static bool 尝试获取模型(string 模型名称, out GameObject 模型, bool 自动激活 = true)
        {
            // Wraps 获取模型, so the same errors are logged; it also returns false when the stored
            // object was already destroyed.
            模型 = 获取模型(模型名称, 自动激活);
            return 模型 != null;
        }

        // 释放所有模型资源
        public static void 释放资源()
        {
            清空字典();

            if (_缓存容器 != null)
            {
                // Destroying the container also destroys any object still parented to it; the next
                // 初始化 creates a new container.
                UnityEngine.Object.Destroy(_缓存容器);
                _缓存容器 = null;
            }

            _是否已初始化 = false;
            UnityEngine.Debug.Log("模型资源已释放");
        }

        // 卸载指定模型
        public static bool 卸载模型(string 模型名称)
        {
            if (!模型资源字典.ContainsKey(模型名称))
                return false;

            GameObject 模型 = 模型资源字典[模型名称];
            if (模型 != null)
            {
                // The object is destroyed before its key goes; Remove returns true here, since the
                // key was found above.
                UnityEngine.Object.Destroy(模型);
            }

            return 模型资源字典.Remove(模型名称);
        }

        // 重新加载所有模型（用于热更新）
        public static int 重新加载(bool 是否包含子文件夹 = true)
        {
            清空字典();
            // Clears here and again inside 初始化, and always rescans the default Model folder,
            // whatever folder an earlier call used.
            return 初始化(是否包含子文件夹, "Model");
        }

        // 获取模型信息
        public static string 获取模型信息(string 模型名称)
        {
            if (!模型资源字典.ContainsKey(模型名称))
                return $"模型 '{模型名称}' 不存在";

            GameObject 模型 = 模型资源字典[模型名称];
            if (模型 == null)
                return $"模型 '{模型名称}' 已被销毁";

            int 总顶点数 = 0;
            int 总三角面数 = 0;
            int 子物体数 = 0;

            // The true argument includes inactive children, which matters because cached models
            // are inactive; filters without a sharedMesh are skipped and not counted as child
            // objects.
            MeshFilter[] meshFilters = 模型.GetComponentsInChildren<MeshFilter>(true);
            foreach (var mf in meshFilters)
            {
                if (mf.sharedMesh != null)
                {
                    总顶点数 += mf.sharedMesh.vertexCount;
                    // triangles holds three indices per face across all submeshes, so 36 indices
                    // give 12 faces.
                    总三角面数 += mf.sharedMesh.triangles.Length / 3;
                    子物体数++;
                }
            }

            return $"模型名称: {模型名称}\n" +
                   $"子物体数: {子物体数}\n" +
                   $"总顶点数: {总顶点数}\n" +
                   $"总三角面数: {总三角面数}\n" +
                   $"是否激活: {模型.activeSelf}";
        }

        // 打印所有模型信息（调试用）
        public static void 打印所有模型信息()
        {
            // Lists only after initialisation; each entry goes through 获取模型信息 followed by a
            // separator line.
            if (!_是否已初始化)
            {
                UnityEngine.Debug.Log("模型资源加载器未初始化");
                return;
            }

            UnityEngine.Debug.Log($"========== 模型资源列表 (共 {模型总数} 个) ==========");
            foreach (var 名称 in 所有模型名称)
            {
                UnityEngine.Debug.Log(获取模型信息(名称));
                UnityEngine.Debug.Log("----------------------------------------");
            }
        }

        //  辅助方法 

        // 获取唯一名称（避免重复）
        private static string 获取唯一名称(string 基础名称)
        {
            // Returns the name unchanged when free; otherwise tries _1, _2 and so on in order, so
            // with chair and chair_1 taken it returns chair_2. Only successfully stored models
            // reserve a name.
            if (!模型资源字典.ContainsKey(基础名称))
                return 基础名称;

            int 计数 = 1;
            string 新名称;
            do
            {
                新名称 = $"{基础名称}_{计数}";
                计数++;
            } while (模型资源字典.ContainsKey(新名称));

            return 新名称;
        }
    

    }
}
