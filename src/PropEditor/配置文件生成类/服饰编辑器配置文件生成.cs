/*
 * Reads clothing configurations from JSON files in a folder beside the executing assembly, turns
 * each into a hidden GameObject carrying a PropItem plus child meshes, and registers it through
 * 游戏内容工具. Three static dictionaries share the same container instances: one keyed by file path,
 * one by the "Modid_id" key and one by 服饰名称, and reverse lookups compare containers by reference.
 * 初始化 sets the assembly directory and storage parent, then loads every file. Saving writes the
 * JSON, replaces any entry with the same id key and generates a new object. The 正在初始化 and 正在加载配置
 * flags stop re-entry while loading runs.
 */
namespace PropEditor.配置文件生成类
{
    using Landfall.TABS;
    using Landfall.TABS.Workshop;
    using Newtonsoft.Json;
    using PropEditor.物品添加类;
    using PropEditor.服饰编辑器配置文件1;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using UnityEngine;

    public static class 服饰编辑器配置文件生成
    {
        #region 核心属性
        /// <summary>
        /// Created once by 创建存储父级; every generated clothing object is parented under it, so each
        /// one sits under an inactive, hidden root.
        /// </summary>
        public static GameObject 对象存储父级;
        /// <summary>
        /// Folder name joined to 当前程序集目录; loading, saving and deleting all work on files in this
        /// one folder.
        /// </summary>
        public static string 文件夹名称 = "you_propDATA";
        /// <summary>
        /// Keyed by 生成ID键, so Modid 5 with id 12 is stored under "5_12"; its values are the same
        /// instances held by the path dictionary.
        /// </summary>
        public static Dictionary<string, 服饰编辑器服饰数据容器> 字典_配置ID对应服饰数据类 = new Dictionary<string, 服饰编辑器服饰数据容器>();
        /// <summary>
        /// Keyed by the full file path; 删除旧配置, 删除配置 and 保存配置并返回路径 recover a path by searching these
        /// values for a reference-equal container.
        /// </summary>
        public static Dictionary<string, 服饰编辑器服饰数据容器> 字典_配置文件路径对应服饰数据类 = new Dictionary<string, 服饰编辑器服饰数据容器>();
        /// <summary>
        /// Keyed by 服饰名称, so a later object whose config has the same name replaces the earlier
        /// reference here even when the id keys differ.
        /// </summary>
        public static Dictionary<string, GameObject> 字典_服饰名称对应游戏对象 = new Dictionary<string, GameObject>();

        // 调试开关
        public static bool 启用详细调试 = true;
        /// <summary>
        /// Set only when the try block in 初始化 completes; once true, 初始化 returns at once, so a later
        /// reload has to go through 重新加载所有配置.
        /// </summary>
        private static bool 已初始化 = false;
        private static bool 正在初始化 = false; // 防止重复初始化
        private static bool 正在加载配置 = false; // 防止加载配置循环调用
        /// <summary>
        /// Null until 初始化 or 确保程序集目录有效 fills it; 加载所有配置文件 combines it without checking.
        /// </summary>
        private static string 当前程序集目录;
        #endregion

        #region 调试工具
        /// <summary>
        /// Writes only while 启用详细调试 is true; 记录错误 logs regardless of that switch.
        /// </summary>
        private static void 记录调试(string 消息)
        {
            if (启用详细调试)
            {
                Debug.Log($"[Config调试] {消息}");
            }
        }

        /// <summary>
        /// With an exception, logs its message, its stack trace and the message of the first inner
        /// exception only; callers passing an empty 消息 still get the exception text.
        /// </summary>
        private static void 记录错误(string 消息, Exception e = null)
        {
            if (e != null)
            {
                Debug.LogError($"❌ {消息}: {e.Message}");
                Debug.LogError($"堆栈跟踪: {e.StackTrace}");
                if (e.InnerException != null)
                {
                    Debug.LogError($"内部异常: {e.InnerException.Message}");
                }
            }
            else
            {
                Debug.LogError($"❌ {消息}");
            }
        }
        #endregion

        #region 初始化方法
        public static void 初始化()
        {
            if (已初始化) return;

            // 防止重复初始化
            if (正在初始化)
            {
                记录调试("⚠️ 正在初始化中，跳过重复调用");
                return;
            }
            // Raised before any work and lowered in finally, so a nested call returns early
            // instead of recursing; 已初始化 stays false if the try throws, so the next call retries.
            正在初始化 = true;

            记录调试("开始初始化...");

            try
            {
                // 获取当前程序集目录
                当前程序集目录 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                记录调试($"当前程序集目录: {当前程序集目录}");

                // The parent has to exist before loading, because 设置服饰父级 parents each loaded
                // object under it and leaves objects at the scene root when it is null.
                创建存储父级();
                加载所有配置文件();
                已初始化 = true;
                Debug.Log("✅ 服饰编辑器配置文件生成 初始化完成");
            }
            catch (Exception e)
            {
                记录错误("", e);
            }
            finally
            {
                正在初始化 = false;
            }
        }

        private static void 创建存储父级()
        {
            // A UnityEngine.Object that has been destroyed compares equal to null, so a destroyed
            // parent is recreated here.
            if (对象存储父级 != null) return;

            // HideAndDontSave keeps the root out of the hierarchy and out of scene saves, and
            // SetActive(false) keeps every child inactive in the hierarchy.
            对象存储父级 = new GameObject
            {
                hideFlags = HideFlags.HideAndDontSave
            };
            对象存储父级.SetActive(false);
            对象存储父级.name = "自定义服饰资源库";
            记录调试("✅ 对象存储父级创建成功");
        }
        #endregion

        #region 配置加载
        /// <summary>
        /// Loads every top-level *.json file in the folder, deserializes it and generates its
        /// object; when the folder is missing it is created and the method returns without clearing
        /// the dictionaries.
        /// </summary>
        public static void 加载所有配置文件()
        {
            // 防止加载配置循环调用
            if (正在加载配置)
            {
                记录调试("⚠️ 正在加载配置中，跳过重复调用");
                return;
            }
            正在加载配置 = true;

            记录调试("开始加载所有配置文件...");

            try
            {
                // When 当前程序集目录 is still null, Path.Combine throws ArgumentNullException, which the
                // catch below only logs.
                string 配置文件夹 = Path.Combine(当前程序集目录, 文件夹名称);

                if (!Directory.Exists(配置文件夹))
                {
                    Debug.Log($"配置文件文件夹不存在，将创建: {配置文件夹}");
                    Directory.CreateDirectory(配置文件夹);
                    return;
                }

                string[] 配置文件列表 = Directory.GetFiles(配置文件夹, "*.json");
                记录调试($"找到 {配置文件列表.Length} 个配置文件");

                // The clear happens only after the folder listing succeeds; objects referenced by
                // the name dictionary are not destroyed here, which is why 重新加载所有配置 destroys them
                // first.
                清空字典数据();

                // Ignoring null values on read leaves members that the JSON sets to null at the
                // values the container already holds.
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    NullValueHandling = NullValueHandling.Ignore
                };

                int 成功加载数量 = 0;
                // Each file is handled by 尝试加载单个配置文件, which catches its own exceptions, so one bad
                // file does not stop the rest.
                foreach (string 配置文件路径 in 配置文件列表)
                {
                    if (尝试加载单个配置文件(配置文件路径, settings))
                    {
                        成功加载数量++;
                    }
                }

                Debug.Log($"📊 配置文件加载完成: 成功 {成功加载数量}, 总计 {配置文件列表.Length}");
            }
            catch (Exception e)
            {
                记录错误("", e);
            }
            finally
            {
                正在加载配置 = false;
            }
        }

        /// <summary>
        /// Counts as success once the container is stored, even when object generation returns
        /// null; the object is just left out of the name dictionary.
        /// </summary>
        private static bool 尝试加载单个配置文件(string 配置文件路径, JsonSerializerSettings settings)
        {
            try
            {
                string json = File.ReadAllText(配置文件路径);
                服饰编辑器服饰数据容器 配置 = JsonConvert.DeserializeObject<服饰编辑器服饰数据容器>(json, settings);

                // A file whose content is the JSON literal null deserializes to null and fails
                // here without touching any dictionary.
                if (配置 == null) return false;

                字典_配置文件路径对应服饰数据类[配置文件路径] = 配置;

                string id键 = 生成ID键(配置.此服饰id.Modid, 配置.此服饰id.id);
                // A later file with the same id key replaces the earlier one in the ID dictionary
                // while both stay in the path dictionary; "later" follows the order
                // Directory.GetFiles returns.
                字典_配置ID对应服饰数据类[id键] = 配置;

                // 加载配置时生成服饰对象，不检查初始化状态避免循环
                GameObject 生成的物品 = 生成服饰对象_内部(配置, false);

                if (生成的物品 != null)
                {
                    字典_服饰名称对应游戏对象[配置.服饰名称] = 生成的物品;
                }

                记录调试($"✅ 加载配置文件成功: {Path.GetFileName(配置文件路径)}");
                return true;
            }
            catch (Exception e)
            {
                记录错误($"加载配置文件失败 {Path.GetFileName(配置文件路径)}", e);
                return false;
            }
        }

        /// <summary>
        /// Clears dictionaries only; it neither destroys objects nor deletes files.
        /// </summary>
        private static void 清空字典数据()
        {
            字典_配置文件路径对应服饰数据类.Clear();
            字典_配置ID对应服饰数据类.Clear();
            字典_服饰名称对应游戏对象.Clear();
        }

        /// <summary>
        /// Objects are destroyed while the name dictionary still references them, then cleared;
        /// this clear also matters when the folder is missing, because loading then returns before
        /// its own clear.
        /// </summary>
        public static void 重新加载所有配置()
        {
            记录调试("重新加载所有配置...");
            销毁所有服饰对象();
            清空字典数据();
            加载所有配置文件();
        }

        /// <summary>
        /// Each object is unregistered by GUID, then destroyed; Object.Destroy takes effect at the
        /// end of the frame, and the dictionary is not changed during this loop.
        /// </summary>
        private static void 销毁所有服饰对象()
        {
            foreach (GameObject 对象 in 字典_服饰名称对应游戏对象.Values)
            {
                if (对象 != null)
                {
                    从数据库中删除服饰(对象);
                    UnityEngine.Object.Destroy(对象);
                }
            }
        }
        #endregion

        #region 配置保存
        /// <summary>
        /// Returns false for a null container, a null id, an existing key with 覆盖已存在 false, or any
        /// exception; a failed object generation only warns and still returns true.
        /// </summary>
        public static bool 保存配置(服饰编辑器服饰数据容器 配置, bool 覆盖已存在 = true)
        {
            记录调试("=== 开始保存配置 ===");

            if (配置 == null)
            {
                记录错误("配置容器为 null");
                return false;
            }

            if (配置.此服饰id == null)
            {
                记录错误("配置ID为 null");
                return false;
            }

            记录调试($"配置名称: {配置.服饰名称}, Modid: {配置.此服饰id.Modid}, id: {配置.此服饰id.id}");

            try
            {
                // 先初始化，重复检查才能看到已保存的配置
                初始化();
                // Covers the case where 初始化 threw before setting the directory.
                确保程序集目录有效();
                string 文件夹路径 = Path.Combine(当前程序集目录, 文件夹名称);

                确保文件夹存在(文件夹路径);

                string id键 = 生成ID键(配置.此服饰id.Modid, 配置.此服饰id.id);
                记录调试($"生成的ID键: {id键}");

                // The duplicate test uses only Modid and id; a config with the same name but a
                // different id is not treated as a duplicate.
                if (字典_配置ID对应服饰数据类.ContainsKey(id键))
                {
                    if (!覆盖已存在)
                    {
                        Debug.LogWarning($"配置ID {id键} 已存在，且不允许覆盖");
                        return false;
                    }
                    // Removes the old file, its database entry, its object and its dictionary
                    // entries before the new file is written.
                    删除旧配置(id键);
                }

                string 文件路径 = 保存配置到文件(配置, 文件夹路径);
                if (string.IsNullOrEmpty(文件路径))
                {
                    return false;
                }

                更新字典(文件路径, 配置, id键);

                // Initialization has already run above, so this call does not start it again
                // unless the first attempt failed.
                GameObject 服饰物品 = 生成服饰对象(配置);
                if (服饰物品 != null)
                {
                    字典_服饰名称对应游戏对象[配置.服饰名称] = 服饰物品;
                    记录调试($"✅ 服饰对象生成成功: {配置.服饰名称}");
                }
                else
                {
                    Debug.LogWarning($"⚠️ 服饰对象生成失败: {配置.服饰名称}");
                }

                Debug.Log($"✅ 配置保存成功: {文件路径}");
                记录调试($"=== 保存配置完成 ===");
                return true;
            }
            catch (Exception e)
            {
                记录错误("保存配置失败", e);
                return false;
            }
        }

        private static void 确保程序集目录有效()
        {
            if (string.IsNullOrEmpty(当前程序集目录))
            {
                当前程序集目录 = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                记录调试($"当前程序集目录: {当前程序集目录}");
            }
        }

        private static void 确保文件夹存在(string 路径)
        {
            if (!Directory.Exists(路径))
            {
                Directory.CreateDirectory(路径);
                记录调试($"创建文件夹: {路径}");
            }
        }

        /// <summary>
        /// Expects id键 to be present, since the indexer throws KeyNotFoundException otherwise; 保存配置
        /// checks ContainsKey before calling.
        /// </summary>
        private static void 删除旧配置(string id键)
        {
            服饰编辑器服饰数据容器 旧配置 = 字典_配置ID对应服饰数据类[id键];
            记录调试($"⚠️ 发现重复ID: {id键}, 旧配置: {旧配置?.服饰名称}");

            // FirstOrDefault over key-value pairs yields a pair with a null Key when no path holds
            // this container, and the file step is then skipped.
            string 旧配置文件路径 = 字典_配置文件路径对应服饰数据类.FirstOrDefault(x => x.Value == 旧配置).Key;
            if (!string.IsNullOrEmpty(旧配置文件路径) && File.Exists(旧配置文件路径))
            {
                File.Delete(旧配置文件路径);
                记录调试($"🗑️ 删除旧配置文件: {Path.GetFileName(旧配置文件路径)}");
                字典_配置文件路径对应服饰数据类.Remove(旧配置文件路径);
            }

            if (字典_服饰名称对应游戏对象.TryGetValue(旧配置.服饰名称, out GameObject 旧对象))
            {
                if (旧对象 != null)
                {
                    从数据库中删除服饰(旧对象);
                    UnityEngine.Object.Destroy(旧对象);
                    记录调试($"🗑️ 删除旧游戏对象: {旧配置.服饰名称}");
                }
                字典_服饰名称对应游戏对象.Remove(旧配置.服饰名称);
            }

            字典_配置ID对应服饰数据类.Remove(id键);
        }

        /// <summary>
        /// Only objects carrying a PropItem are unregistered, using the entity's GUID and the
        /// "m_characterProps" name passed to 游戏内容工具.
        /// </summary>
        private static void 从数据库中删除服饰(GameObject 服饰对象)
        {
            PropItem propItem = 服饰对象.GetComponent<PropItem>();
            if (propItem != null)
            {
                游戏内容工具.从数据库中删除对象(((CharacterItem)propItem).Entity.GUID, "m_characterProps");
            }
        }

        private static string 保存配置到文件(服饰编辑器服饰数据容器 配置, string 文件夹路径)
        {
            char[] 无效字符 = Path.GetInvalidFileNameChars();
            // Name 帽子:红 with Modid 3 and id 7 gives "帽子:红_3_7.json"; on Windows ':' is an invalid
            // file-name character, so the loop below turns it into "帽子_红_3_7.json".
            string 文件名 = $"{配置.服饰名称}_{配置.此服饰id.Modid}_{配置.此服饰id.id}.json";

            foreach (char 字符 in 无效字符)
            {
                文件名 = 文件名.Replace(字符, '_');
            }

            string 文件路径 = Path.Combine(文件夹路径, 文件名);
            记录调试($"新配置文件路径: {文件路径}");

            // The same name, Modid and id always map to the same path, so saving again replaces
            // the earlier file.
            if (File.Exists(文件路径))
            {
                File.Delete(文件路径);
            }

            // Indented output keeps the files readable, and null members are left out of the JSON
            // entirely.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Ignore
            };

            string json = JsonConvert.SerializeObject(配置, settings);
            File.WriteAllText(文件路径, json);

            记录调试($"✅ 文件写入成功, JSON长度: {json.Length} 字符");
            return 文件路径;
        }

        /// <summary>
        /// Does not touch the name dictionary; 保存配置 fills it only after the object is generated.
        /// </summary>
        private static void 更新字典(string 配置文件路径, 服饰编辑器服饰数据容器 配置, string id键)
        {
            字典_配置文件路径对应服饰数据类[配置文件路径] = 配置;
            字典_配置ID对应服饰数据类[id键] = 配置;
            记录调试("✅ 字典更新成功");
        }

        /// <summary>
        /// Returns null when the save fails, including for a null container, because 保存配置 is
        /// checked before 配置 is dereferenced.
        /// </summary>
        public static string 保存配置并返回路径(服饰编辑器服饰数据容器 配置)
        {
            if (保存配置(配置, true))
            {
                string id键 = 生成ID键(配置.此服饰id.Modid, 配置.此服饰id.id);
                if (字典_配置ID对应服饰数据类.TryGetValue(id键, out var 保存的配置))
                {
                    return 字典_配置文件路径对应服饰数据类.FirstOrDefault(x => x.Value == 保存的配置).Key;
                }
            }
            return null;
        }
        #endregion

        #region 服饰对象生成
        /// <summary>
        /// Public entry point; unlike the loading path it starts 初始化 when that has not yet
        /// succeeded.
        /// </summary>
        public static GameObject 生成服饰对象(服饰编辑器服饰数据容器 服饰配置)
        {
            return 生成服饰对象_内部(服饰配置, true);
        }

        /// <summary>
        /// Order matters: PropItem setup first, then parenting so the transform reset is relative
        /// to the storage root, then meshes, then registration, so the recursive hide flags reach
        /// every mesh child.
        /// </summary>
        private static GameObject 生成服饰对象_内部(服饰编辑器服饰数据容器 服饰配置, bool 检查初始化)
        {
            if (检查初始化 && !已初始化)
            {
                记录调试("未初始化，执行初始化...");
                初始化();
            }

            if (服饰配置 == null)
            {
                记录错误("服饰配置为 null");
                return null;
            }

            try
            {
                GameObject 服饰对象 = 创建服饰游戏对象(服饰配置);

                PropItem 服饰道具 = 设置PropItem属性(服饰对象, 服饰配置);
                // A null here means AddComponent failed, and generation stops before parenting or
                // registration.
                if (服饰道具 == null) return null;

                设置服饰父级(服饰对象);
                重置服饰变换(服饰对象);
                实例化所有服饰网格(服饰对象, 服饰配置);
                注册道具(服饰对象);

                记录调试($"✅ 服饰生成完成: {服饰对象.name}");
                return 服饰对象;
            }
            catch (Exception e)
            {
                记录错误($"生成服饰失败: {服饰配置.服饰名称}", e);
                return null;
            }
        }

        private static GameObject 创建服饰游戏对象(服饰编辑器服饰数据容器 服饰配置)
        {
            GameObject 服饰对象 = new GameObject(服饰配置.服饰名称);
            记录调试($"创建GameObject: {服饰对象.name}");
            return 服饰对象;
        }

        /// <summary>
        /// Each of the three setup steps catches its own exceptions, so one failure is logged and
        /// the others still run; the PropItem is returned either way.
        /// </summary>
        private static PropItem 设置PropItem属性(GameObject 服饰对象, 服饰编辑器服饰数据容器 服饰配置)
        {
            PropItem 服饰道具 = 服饰对象.AddComponent<PropItem>();
            记录调试($"添加PropItem组件");

            if (服饰道具 == null)
            {
                记录错误("无法创建PropItem组件");
                return null;
            }

            设置服饰标签(服饰道具, 服饰配置);
            设置服饰Entity(服饰道具, 服饰配置);
            设置服饰装备类型(服饰道具, 服饰配置);

            return 服饰道具;
        }

        /// <summary>
        /// Replaces any existing tags with exactly one CharacterProp tag; a null category becomes
        /// "默认分类".
        /// </summary>
        private static void 设置服饰标签(PropItem 服饰道具, 服饰编辑器服饰数据容器 服饰配置)
        {
            try
            {
                if (((CharacterItem)服饰道具).tags == null)
                {
                    ((CharacterItem)服饰道具).tags = new List<CharacterItem.Tag>();
                }

                ((CharacterItem)服饰道具).tags.Clear();
                ((CharacterItem)服饰道具).tags.Add(
                    new CharacterItem.Tag(CharacterItem.TagType.CharacterProp, 服饰配置.服饰所在分类名称 ?? "默认分类")
                );
                记录调试($"设置tags: {服饰配置.服饰所在分类名称}");
            }
            catch (Exception e)
            {
                记录错误("设置标签失败", e);
            }
        }

        /// <summary>
        /// Uses reflection on the non-public m_entity field of CharacterItem; if it holds no
        /// DatabaseEntity, a new CharacterProp entity is stored; if the field is missing, neither
        /// GUID nor Name is set.
        /// </summary>
        private static void 设置服饰Entity(PropItem 服饰道具, 服饰编辑器服饰数据容器 服饰配置)
        {
            try
            {
                FieldInfo EntityFieldInfo = typeof(CharacterItem).GetField("m_entity",
                    BindingFlags.NonPublic | BindingFlags.Instance);

                if (EntityFieldInfo == null)
                {
                    Debug.LogWarning("找不到 m_entity 字段");
                    return;
                }

                object obj = EntityFieldInfo.GetValue(服饰道具);
                if (!(obj is DatabaseEntity EntityObj))
                {
                    EntityObj = new DatabaseEntity(WorkshopContentType.CharacterProp);
                    EntityFieldInfo.SetValue(服饰道具, EntityObj);
                    记录调试("创建新的DatabaseEntity");
                }

                // Configs reaching here from 保存配置 or from loading always have a non-null id, since
                // both dereference it earlier; the NewID branch serves other callers of 生成服饰对象.
                if (服饰配置.此服饰id != null)
                {
                    EntityObj.GUID = new DatabaseID(服饰配置.此服饰id.Modid, 服饰配置.此服饰id.id);
                    记录调试($"设置GUID: Modid={服饰配置.此服饰id.Modid}, id={服饰配置.此服饰id.id}");
                }
                else
                {
                    EntityObj.GUID = DatabaseID.NewID();
                    记录调试("使用自动生成的GUID");
                }

                EntityObj.Name = 服饰配置.服饰名称;
            }
            catch (Exception e)
            {
                记录错误("设置Entity失败", e);
            }
        }

        /// <summary>
        /// Writes 服饰分类枚举 into the non-public m_gearType field; FieldInfo.SetValue throws
        /// ArgumentException on a type mismatch, which the catch logs.
        /// </summary>
        private static void 设置服饰装备类型(PropItem 服饰道具, 服饰编辑器服饰数据容器 服饰配置)
        {
            try
            {
                FieldInfo GearingTypeFieldInfo = typeof(CharacterItem).GetField("m_gearType",
                    BindingFlags.NonPublic | BindingFlags.Instance);

                if (GearingTypeFieldInfo != null)
                {
                    GearingTypeFieldInfo.SetValue(服饰道具, 服饰配置.服饰分类枚举);
                    记录调试($"设置装备类型: {服饰配置.服饰分类枚举}");
                }
            }
            catch (Exception e)
            {
                记录错误("设置装备类型失败", e);
            }
        }

        private static void 设置服饰父级(GameObject 服饰对象)
        {
            try
            {
                if (对象存储父级 != null)
                {
                    // SetParent keeps the world position by default, which is why 重置服饰变换 runs
                    // right after it.
                    服饰对象.transform.SetParent(对象存储父级.transform);
                    记录调试($"设置父级: {对象存储父级.name}");
                }
            }
            catch (Exception e)
            {
                记录错误("设置父级失败", e);
            }
        }

        private static void 重置服饰变换(GameObject 服饰对象)
        {
            服饰对象.transform.localPosition = Vector3.zero;
            服饰对象.transform.localRotation = Quaternion.identity;
            服饰对象.transform.localScale = Vector3.one;
        }

        private static void 注册道具(GameObject 服饰对象)
        {
            try
            {
                记录调试("正在注册道具...");
                // DontSave | DontUnloadUnusedAsset is applied to the object and every descendant
                // before it is handed to 游戏内容工具.
                SetHideFlagsRecursive(服饰对象, HideFlags.DontSave | HideFlags.DontUnloadUnusedAsset);
                游戏内容工具.注册道具(服饰对象);
                记录调试($"✅ 注册道具完成");
            }
            catch (Exception e)
            {
                记录错误("注册道具失败", e);
            }
        }

        /// <summary>
        /// Builds a "网格容器" child, fills it with default primitives and then custom models, and adds
        /// a placeholder cube when nothing succeeded; null entries and custom entries with an empty
        /// 模型名称 are skipped without counting as failures.
        /// </summary>
        private static void 实例化所有服饰网格(GameObject 服饰对象, 服饰编辑器服饰数据容器 服饰配置)
        {
            记录调试("开始实例化所有服饰网格...");

            GameObject 网格容器 = new GameObject("网格容器");
            网格容器.transform.SetParent(服饰对象.transform);
            网格容器.transform.localPosition = Vector3.zero;
            网格容器.transform.localRotation = Quaternion.identity;
            网格容器.transform.localScale = Vector3.one;

            int 成功创建数量 = 0;
            int 失败数量 = 0;

            if (服饰配置.默认网格实例数据 != null && 服饰配置.默认网格实例数据.Length > 0)
            {
                记录调试($"开始实例化 {服饰配置.默认网格实例数据.Length} 个默认网格...");

                for (int i = 0; i < 服饰配置.默认网格实例数据.Length; i++)
                {
                    服饰包含默认网格实例数据 默认数据 = 服饰配置.默认网格实例数据[i];
                    if (默认数据 == null) continue;

                    try
                    {
                        GameObject 生成的物体 = 创建单个默认网格(默认数据);
                        if (生成的物体 != null)
                        {
                            // Parenting comes before 应用变换数据 so the configured position, rotation
                            // and scale are applied relative to the container.
                            生成的物体.transform.SetParent(网格容器.transform);
                            // The name uses the array index plus one, so skipped entries leave
                            // gaps: valid entries at indexes 0 and 2 become 默认网格_1 and 默认网格_3.
                            生成的物体.name = $"默认网格_{i + 1}_{默认数据.网格类型}";
                            应用变换数据(生成的物体, 默认数据);
                            成功创建数量++;
                            记录调试($"✅ 创建默认网格 [{i + 1}]: {默认数据.网格类型}");
                        }
                        else
                        {
                            失败数量++;
                            记录调试($"❌ 创建默认网格 [{i + 1}] 失败");
                        }
                    }
                    catch (Exception e)
                    {
                        失败数量++;
                        记录错误($"创建默认网格 [{i + 1}] 异常", e);
                    }
                }
            }

            if (服饰配置.自定义模型实例数据 != null && 服饰配置.自定义模型实例数据.Length > 0)
            {
                记录调试($"开始实例化 {服饰配置.自定义模型实例数据.Length} 个自定义模型...");

                for (int i = 0; i < 服饰配置.自定义模型实例数据.Length; i++)
                {
                    服饰包含自定义网格数据 自定义数据 = 服饰配置.自定义模型实例数据[i];
                    if (自定义数据 == null || string.IsNullOrEmpty(自定义数据.模型名称)) continue;

                    try
                    {
                        // 创建单个自定义模型 returns a placeholder cube for a missing model, so such
                        // entries are counted as successes.
                        GameObject 生成的物体 = 创建单个自定义模型(自定义数据);
                        if (生成的物体 != null)
                        {
                            生成的物体.transform.SetParent(网格容器.transform);
                            生成的物体.name = $"自定义模型_{i + 1}_{自定义数据.模型名称}";
                            应用变换数据(生成的物体, 自定义数据);
                            成功创建数量++;
                            记录调试($"✅ 创建自定义模型 [{i + 1}]: {自定义数据.模型名称}");
                        }
                        else
                        {
                            失败数量++;
                            记录调试($"❌ 创建自定义模型 [{i + 1}] 失败: {自定义数据.模型名称}");
                        }
                    }
                    catch (Exception e)
                    {
                        失败数量++;
                        记录错误($"创建自定义模型 [{i + 1}] 异常", e);
                    }
                }
            }

            // Reached only when no default mesh or custom model was created; the fallback is a
            // half-size orange, semi-transparent cube with its colliders removed.
            if (成功创建数量 == 0)
            {
                Debug.LogWarning($"⚠️ 服饰 '{服饰配置.服饰名称}' 没有任何有效的网格数据");
                GameObject 默认占位 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                默认占位.name = "占位_无网格";
                默认占位.transform.SetParent(网格容器.transform);
                默认占位.transform.localPosition = Vector3.zero;
                默认占位.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

                Renderer renderer = 默认占位.GetComponent<Renderer>();
                if (renderer != null)
                {
                    Material 材质 = new Material(Shader.Find("Standard"));
                    材质.color = new Color(1f, 0.5f, 0f, 0.3f);
                    renderer.sharedMaterial = 材质;
                }

                移除碰撞组件(默认占位);
            }

            if (服饰配置.服饰实例数据 != null)
            {
                网格容器.transform.localPosition = Vector3.zero;
                网格容器.transform.localEulerAngles = Vector3.zero;
                网格容器.transform.localScale = Vector3.one;
                记录调试($"应用整体变换: 位置={服饰配置.服饰实例数据.位置数据}, 旋转={服饰配置.服饰实例数据.旋转数据}, 缩放={服饰配置.服饰实例数据.缩放数据}");
            }

            记录调试($"✅ 网格实例化完成: 成功 {成功创建数量}, 失败 {失败数量}");
        }

        /// <summary>
        /// 转换几何体类型 maps the enum to a primitive, with Cube for unmapped values.
        /// </summary>
        private static GameObject 创建单个默认网格(服饰包含默认网格实例数据 默认数据)
        {
            if (默认数据 == null)
            {
                记录调试("默认数据为 null");
                return null;
            }

            try
            {
                PrimitiveType 类型 = 转换几何体类型(默认数据.网格类型);
                GameObject 新物体 = GameObject.CreatePrimitive(类型);
                // CreatePrimitive attaches a collider, and it is removed at once so the mesh keeps
                // only its rendering components.
                移除碰撞组件(新物体);
                return 新物体;
            }
            catch (Exception e)
            {
                记录错误($"创建默认网格失败: {默认数据.网格类型}", e);
                return null;
            }
        }

        /// <summary>
        /// Returns null only for a null or empty name, a loader that stays uninitialized, or a
        /// failure inside 创建占位模型; missing models, failed clones and exceptions produce a
        /// placeholder instead.
        /// </summary>
        private static GameObject 创建单个自定义模型(服饰包含自定义网格数据 自定义数据)
        {
            if (自定义数据 == null || string.IsNullOrEmpty(自定义数据.模型名称))
            {
                记录调试($"自定义数据为 null 或模型名称为空");
                return null;
            }

            // Surrounding spaces are dropped before lookup, so " Hat " is looked up as "Hat".
            string 模型名称 = 自定义数据.模型名称.Trim();
            记录调试($"尝试加载自定义模型: {模型名称}");

            try
            {
                if (!模型资源加载类.是否已初始化)
                {
                    记录调试("模型资源加载器尚未初始化，正在自动初始化...");
                    模型资源加载类.初始化(true, "Model");

                    if (!模型资源加载类.是否已初始化)
                    {
                        Debug.LogError("❌ 模型资源加载器初始化失败");
                        return null;
                    }
                }

                // List.Contains is case-sensitive, so "hat" misses "Hat" here, and 尝试模糊匹配模型名称 then
                // picks it up.
                if (!模型资源加载类.所有模型名称.Contains(模型名称))
                {
                    Debug.LogError($"❌ 模型不存在: {模型名称}");
                    Debug.Log($"可用模型列表: {string.Join(", ", 模型资源加载类.所有模型名称)}");

                    string 相似模型 = 尝试模糊匹配模型名称(模型名称);
                    if (!string.IsNullOrEmpty(相似模型))
                    {
                        Debug.Log($"💡 是否想使用: {相似模型}？");
                        模型名称 = 相似模型;
                    }
                    else
                    {
                        return 创建占位模型(模型名称);
                    }
                }

                GameObject 模型原型 = 模型资源加载类.获取模型克隆(模型名称);
                if (模型原型 == null)
                {
                    Debug.LogError($"❌ 获取模型克隆失败: {模型名称}");
                    return 创建占位模型(模型名称);
                }

                记录调试($"✅ 成功加载自定义模型: {模型名称}");
                return 模型原型;
            }
            catch (Exception e)
            {
                记录错误($"加载自定义模型失败: {模型名称}", e);
                return 创建占位模型(模型名称);
            }
        }

        /// <summary>
        /// Same body as the overload below; the two overloads exist because the parameter types
        /// differ.
        /// </summary>
        private static void 应用变换数据(GameObject 目标对象, 服饰包含自定义网格数据 变换数据)
        {
            if (目标对象 == null || 变换数据 == null) return;

            Transform transform = 目标对象.transform;
            transform.localPosition = 变换数据.位置数据;
            transform.localEulerAngles = 变换数据.旋转数据;
            transform.localScale = 变换数据.缩放数据;
        }

        private static void 应用变换数据(GameObject 目标对象, 服饰包含默认网格实例数据 变换数据)
        {
            if (目标对象 == null || 变换数据 == null) return;

            Transform transform = 目标对象.transform;
            transform.localPosition = 变换数据.位置数据;
            transform.localEulerAngles = 变换数据.旋转数据;
            transform.localScale = 变换数据.缩放数据;
        }

        /// <summary>
        /// Tries three passes in order, each returning the first hit in list order:
        /// case-insensitive equality, case-insensitive substring in a candidate, then equality
        /// after keeping only letters and digits. For "hat" against ["Big_Hat","hat_01"], the
        /// second pass returns "Big_Hat".
        /// </summary>
        private static string 尝试模糊匹配模型名称(string 目标名称)
        {
            if (string.IsNullOrEmpty(目标名称)) return null;

            List<string> 所有模型 = 模型资源加载类.所有模型名称;
            if (所有模型 == null || 所有模型.Count == 0) return null;

            string 完全匹配 = 所有模型.FirstOrDefault(n =>
                string.Equals(n, 目标名称, StringComparison.OrdinalIgnoreCase));
            if (!string.IsNullOrEmpty(完全匹配)) return 完全匹配;

            string 包含匹配 = 所有模型.FirstOrDefault(n =>
                n.IndexOf(目标名称, StringComparison.OrdinalIgnoreCase) >= 0);
            if (!string.IsNullOrEmpty(包含匹配)) return 包含匹配;

            // "top-hat" becomes "tophat" and matches "Top_Hat", which becomes "TopHat";
            // char.IsLetterOrDigit keeps CJK characters, so Chinese names survive this pass.
            string 清理名称 = new string(目标名称.Where(c => char.IsLetterOrDigit(c)).ToArray());
            if (!string.IsNullOrEmpty(清理名称))
            {
                string 清理匹配 = 所有模型.FirstOrDefault(n =>
                {
                    string 清理 = new string(n.Where(c => char.IsLetterOrDigit(c)).ToArray());
                    return string.Equals(清理, 清理名称, StringComparison.OrdinalIgnoreCase);
                });
                if (!string.IsNullOrEmpty(清理匹配)) return 清理匹配;
            }

            return null;
        }

        /// <summary>
        /// Builds a red, semi-transparent cube named after the missing model, without colliders;
        /// any exception is swallowed and null is returned.
        /// </summary>
        private static GameObject 创建占位模型(string 模型名称)
        {
            try
            {
                GameObject 占位 = GameObject.CreatePrimitive(PrimitiveType.Cube);
                占位.name = $"占位_{模型名称}";

                Renderer renderer = 占位.GetComponent<Renderer>();
                if (renderer != null)
                {
                    Material material = new Material(Shader.Find("Standard"));
                    material.color = new Color(1f, 0.2f, 0.2f, 0.5f);
                    renderer.sharedMaterial = material;
                }

                移除碰撞组件(占位);

                Debug.LogWarning($"⚠️ 创建占位模型: {模型名称} (请将OBJ模型放入Model文件夹)");

                return 占位;
            }
            catch
            {
                return null;
            }
        }

        private static void SetHideFlagsRecursive(GameObject obj, HideFlags flags)
        {
            if (obj == null) return;
            obj.hideFlags = flags;
            // Enumerating a Transform yields only its direct children, so the recursion is what
            // reaches deeper levels.
            foreach (Transform child in obj.transform)
            {
                if (child != null)
                {
                    SetHideFlagsRecursive(child.gameObject, flags);
                }
            }
        }

        /// <summary>
        /// Modid 5 and id 12 give "5_12"; the underscore keeps pairs such as 1/23 and 12/3 apart as
        /// "1_23" and "12_3".
        /// </summary>
        private static string 生成ID键(int Modid, int id)
        {
            return $"{Modid}_{id}";
        }

        private static PrimitiveType 转换几何体类型(默认网格类型 网格类型)
        {
            switch (网格类型)
            {
                case 默认网格类型.立方体: return PrimitiveType.Cube;
                case 默认网格类型.球体: return PrimitiveType.Sphere;
                case 默认网格类型.胶囊体: return PrimitiveType.Capsule;
                case 默认网格类型.柱体: return PrimitiveType.Cylinder;
                default: return PrimitiveType.Cube;
            }
        }

        /// <summary>
        /// DestroyImmediate removes the colliders before the object is used later this frame, and
        /// GetComponents returns an array, so destroying during the loop is fine.
        /// </summary>
        private static void 移除碰撞组件(GameObject 目标对象)
        {
            if (目标对象 == null) return;

            Collider[] colliders = 目标对象.GetComponents<Collider>();
            foreach (Collider collider in colliders)
            {
                UnityEngine.Object.DestroyImmediate(collider);
            }
        }
        #endregion

        #region 配置查询和管理
        public static 服饰编辑器服饰数据容器 查询配置(int Modid, int id)
        {
            string id键 = 生成ID键(Modid, id);
            return 字典_配置ID对应服饰数据类.TryGetValue(id键, out var 配置) ? 配置 : null;
        }

        /// <summary>
        /// Scans the path dictionary values and returns the first container with this name in
        /// enumeration order, or null.
        /// </summary>
        public static 服饰编辑器服饰数据容器 查询配置(string 服饰名称)
        {
            return 字典_配置文件路径对应服饰数据类.Values.FirstOrDefault(x => x.服饰名称 == 服饰名称);
        }

        public static bool 配置ID是否存在(int Modid, int id)
        {
            string id键 = 生成ID键(Modid, id);
            return 字典_配置ID对应服饰数据类.ContainsKey(id键);
        }

        /// <summary>
        /// Reads the ID dictionary, so a file whose id key was replaced by a later duplicate file
        /// is not included.
        /// </summary>
        public static List<服饰编辑器服饰数据容器> 获取所有配置()
        {
            return 字典_配置ID对应服饰数据类.Values.ToList();
        }

        /// <summary>
        /// Lists only configs whose object was generated and stored, keyed by 服饰名称.
        /// </summary>
        public static List<string> 获取所有服饰名称()
        {
            return 字典_服饰名称对应游戏对象.Keys.ToList();
        }

        public static GameObject 获取服饰对象(string 服饰名称)
        {
            return 字典_服饰名称对应游戏对象.TryGetValue(服饰名称, out var 对象) ? 对象 : null;
        }

        /// <summary>
        /// Does the same steps as 删除旧配置, but with logging and a catch, and returns false when the
        /// id key is unknown.
        /// </summary>
        public static bool 删除配置(int Modid, int id)
        {
            string id键 = 生成ID键(Modid, id);

            if (!字典_配置ID对应服饰数据类.TryGetValue(id键, out var 配置))
            {
                Debug.LogWarning($"未找到配置: Modid={Modid}, id={id}");
                return false;
            }

            try
            {
                string 配置文件路径 = 字典_配置文件路径对应服饰数据类.FirstOrDefault(x => x.Value == 配置).Key;
                if (!string.IsNullOrEmpty(配置文件路径) && File.Exists(配置文件路径))
                {
                    File.Delete(配置文件路径);
                    Debug.Log($"🗑️ 删除配置文件: {Path.GetFileName(配置文件路径)}");
                    字典_配置文件路径对应服饰数据类.Remove(配置文件路径);
                }

                if (字典_服饰名称对应游戏对象.TryGetValue(配置.服饰名称, out var 服饰对象))
                {
                    if (服饰对象 != null)
                    {
                        从数据库中删除服饰(服饰对象);
                        UnityEngine.Object.Destroy(服饰对象);
                    }
                    字典_服饰名称对应游戏对象.Remove(配置.服饰名称);
                }

                字典_配置ID对应服饰数据类.Remove(id键);

                Debug.Log($"✅ 配置删除成功: {配置.服饰名称}");
                return true;
            }
            catch (Exception e)
            {
                记录错误($"删除配置失败: {配置.服饰名称}", e);
                return false;
            }
        }

        /// <summary>
        /// Deletes only files recorded in the path dictionary, each in its own try so one failure
        /// does not stop the rest; other JSON files in the folder are left alone.
        /// </summary>
        public static void 删除所有配置()
        {
            销毁所有服饰对象();
            字典_服饰名称对应游戏对象.Clear();

            foreach (string 文件路径 in 字典_配置文件路径对应服饰数据类.Keys.ToList())
            {
                try
                {
                    if (File.Exists(文件路径))
                    {
                        File.Delete(文件路径);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError($"删除文件失败 {文件路径}: {e.Message}");
                }
            }

            字典_配置文件路径对应服饰数据类.Clear();
            字典_配置ID对应服饰数据类.Clear();
            Debug.Log($"🗑️ 所有配置已删除");
        }
        #endregion
    }
}
