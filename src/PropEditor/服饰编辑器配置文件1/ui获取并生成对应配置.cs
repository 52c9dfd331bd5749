/*
 * Builds a clothing config container from what the editor UI holds: text fields, a category
 * dropdown and a list of per-part core data objects. 生成对应配置类 checks that every reference is set,
 * copies name and category, maps the dropdown text to a GearType and parses the two ids. It then
 * takes the overall transform from the first core entry. Finally it walks every core entry, using
 * its mode dropdown to send it to the default-geometry list or the custom-model list.
 * 生成配置FromCoreData does the same for one core entry, and all number fields fall back to defaults
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace PropEditor.服饰编辑器配置文件1
{
    public class ui获取并生成对应配置 : MonoBehaviour
    {
        public TMP_InputField 获取输入_服饰名称;
        public TMP_InputField 获取输入_服饰所在分类名称;
        public TMP_InputField 获取输入_服饰MOdid;
        public TMP_InputField 获取输入_服饰id;
        public TMP_Dropdown 分类下拉菜单;

        /// <summary>
        /// Invoked only by 生成对应配置类 when the reference check fails, just before it returns null; a
        /// caught exception does not invoke it.
        /// </summary>
        public UnityEngine.Events.UnityEvent 输入失效事件;
        /// <summary>
        /// Entry 0 supplies the overall transform, and list order becomes the order of the
        /// generated mesh arrays.
        /// </summary>
        public List<实例化服饰数据核心类> 所有核心数据 = new List<实例化服饰数据核心类>();
        /// <summary>
        /// Gates only the 记录调试 messages; the LogError calls in the catch blocks print regardless.
        /// </summary>
        public bool 启用详细调试 = true;

        // 调试方法
        private void 记录调试(string 消息)
        {
            if (启用详细调试)
            {
                Debug.Log($"[UI调试] {消息}");
            }
        }

        
        /// <summary>
        /// RemoveAll drops every entry whose conversion to bool is false. An empty or null list
        /// returns at once without logging.
        /// </summary>
        public void 刷新列表()
        {
            if (所有核心数据 == null || 所有核心数据.Count <= 0)
                return;

            记录调试("开始刷新列表");

            // 清理无效引用
            所有核心数据.RemoveAll(x => !x);

            记录调试("刷新列表完成");
        }

        /// <summary>
        /// Returns null in two ways: failed references (after 输入失效事件) or any exception (logged
        /// only). Because the reference check demands at least one core entry, a returned config
        /// always had an entry 0 to read.
        /// </summary>
        public 服饰编辑器服饰数据容器 生成对应配置类()
        {
            记录调试("开始生成配置类...");

            if (!引用有效检测())
            {
                记录调试("引用检测失败，触发输入失效事件");
                输入失效事件?.Invoke();
                return null;
            }

            try
            {
                var 配置类 = new 服饰编辑器服饰数据容器();

                // 基础数据
                配置类.服饰名称 = 获取输入_服饰名称?.text ?? "";
                配置类.服饰所在分类名称 = 获取输入_服饰所在分类名称?.text ?? "";

                记录调试($"服饰名称: {配置类.服饰名称}, 分类: {配置类.服饰所在分类名称}");

                // 服饰分类 处理
                if (分类下拉菜单 != null && 分类下拉菜单.options.Count > 0)
                {
                    // value is an index into options; if it is not below options.Count the
                    // indexing throws and the catch returns null.
                    int 选择的值 = 分类下拉菜单.value;
                    配置类.服饰分类枚举 = 处理枚举转换(分类下拉菜单.options[选择的值].text);
                    记录调试($"分类枚举: {配置类.服饰分类枚举}");
                }
                else
                {
                    // 引用有效检测 has already ruled out a null dropdown, so this branch runs only for a
                    // dropdown with no options. That gives TORSO, while unknown option text gives
                    // NECK.
                    配置类.服饰分类枚举 = Landfall.TABS.UnitRig.GearType.TORSO;
                    记录调试("分类下拉菜单无效，使用默认枚举 TORSO");
                }

                // ID处理
                if (配置类.此服饰id == null)
                {
                    // A new container may leave 此服饰id null, and it must exist before Modid and id
                    // are written below.
                    配置类.此服饰id = new id标识存储类();
                }

                // 安全解析ID字段（防止非数字输入导致崩溃）
                int modid = 0;
                int id = 0;
                if (获取输入_服饰MOdid != null)
                {
                    // A failed TryParse sets the out value to 0, so "abc" or "12.5" both store 0.
                    int.TryParse(获取输入_服饰MOdid.text, out modid);
                }
                if (获取输入_服饰id != null)
                {
                    int.TryParse(获取输入_服饰id.text, out id);
                }

                配置类.此服饰id.Modid = modid;
                配置类.此服饰id.id = id;

                记录调试($"Modid: {modid}, id: {id}");

                // 确保服饰实例数据已初始化
                if (配置类.服饰实例数据 == null)
                    配置类.服饰实例数据 = new 服饰包含实例数据();

                // 提取第一个核心数据的整体变换
                if (所有核心数据.Count > 0 && 所有核心数据[0] != null)
                {
                    // The same first entry also adds its own mesh entry below from the same
                    // position, rotation and scale fields, so those values appear twice in the
                    // config.
                    提取整体变换数据(所有核心数据[0], 配置类);
                }

                // 收集所有网格数据
                var 默认网格列表 = new List<服饰包含默认网格实例数据>();
                var 自定义模型列表 = new List<服饰包含自定义网格数据>();

                // Both lists fill in 所有核心数据 order, then become the arrays on the config.
                收集所有网格数据(默认网格列表, 自定义模型列表);

                配置类.默认网格实例数据 = 默认网格列表.ToArray();
                配置类.自定义模型实例数据 = 自定义模型列表.ToArray();

                记录调试($"收集到 {默认网格列表.Count} 个默认网格, {自定义模型列表.Count} 个自定义模型");
                记录调试("✅ 配置生成完成");

                return 配置类;
            }
            catch (Exception e)
            {
                Debug.LogError($"❌ 生成配置类失败: {e.Message}");
                Debug.LogError($"堆栈跟踪: {e.StackTrace}");
                return null;
            }
        }

    
        /// <summary>
        /// Does nothing if 服饰实例数据 is null, so both callers create it first. Blank or unreadable
        /// text gives 0 for position and rotation but 1 for scale, so empty scale fields don't
        /// shrink the item to nothing.
        /// </summary>
        private void 提取整体变换数据(实例化服饰数据核心类 核心数据, 服饰编辑器服饰数据容器 配置)
        {
            if (核心数据 == null || 配置.服饰实例数据 == null)
                return;

            // 位置
            float x = 解析浮点数(核心数据.位置数据x?.text, 0f);
            float y = 解析浮点数(核心数据.位置数据y?.text, 0f);
            float z = 解析浮点数(核心数据.位置数据z?.text, 0f);
            配置.服饰实例数据.位置数据 = new Vector3(x, y, z);

            // 旋转
            float rotX = 解析浮点数(核心数据.旋转数据x?.text, 0f);
            float rotY = 解析浮点数(核心数据.旋转数据y?.text, 0f);
            float rotZ = 解析浮点数(核心数据.旋转数据z?.text, 0f);
            配置.服饰实例数据.旋转数据 = new Vector3(rotX, rotY, rotZ);

            // 缩放
            float scaleX = 解析浮点数(核心数据.缩放数据x?.text, 1f);
            float scaleY = 解析浮点数(核心数据.缩放数据y?.text, 1f);
            float scaleZ = 解析浮点数(核心数据.缩放数据z?.text, 1f);
            配置.服饰实例数据.缩放数据 = new Vector3(scaleX, scaleY, scaleZ);

            记录调试($"整体变换: 位置={配置.服饰实例数据.位置数据}, 旋转={配置.服饰实例数据.旋转数据}, 缩放={配置.服饰实例数据.缩放数据}");
        }


        /// <summary>
        /// Mode 1 feeds the geometry list and mode 2 the model list. Null entries are skipped. A
        /// core with no mode dropdown counts as mode 0 and is skipped. The two counters only number
        /// the log lines.
        /// </summary>
        private void 收集所有网格数据(
            List<服饰包含默认网格实例数据> 默认网格列表,
            List<服饰包含自定义网格数据> 自定义模型列表)
        {
            if (所有核心数据 == null || 所有核心数据.Count == 0)
            {
                记录调试("没有核心数据");
                return;
            }

            int 默认计数 = 0;
            int 自定义计数 = 0;

            foreach (var 核心 in 所有核心数据)
            {
                if (核心 == null) continue;

                int 模式 = 核心.指定下拉菜单 != null ? 核心.指定下拉菜单.value : 0;

                switch (模式)
                {
                    case 1: // 几何体
                        var 几何体数据 = 提取默认几何体数据(核心);
                        if (几何体数据 != null)
                        {
                            默认网格列表.Add(几何体数据);
                            默认计数++;
                            记录调试($"添加默认网格 [{默认计数}]: {几何体数据.网格类型}");
                        }
                        break;

                    case 2: // 自定义模型
                        var 模型数据 = 提取自定义模型数据(核心);
                        if (模型数据 != null)
                        {
                            自定义模型列表.Add(模型数据);
                            自定义计数++;
                            记录调试($"添加自定义模型 [{自定义计数}]: {模型数据.模型名称}");
                        }
                        break;

                    default:
                        记录调试($"跳过模式 {模式} (无显示模式)");
                        break;
                }
            }
        }

   
        /// <summary>
        /// Returns null without a geometry dropdown. The try/catch turns a failure into a skipped
        /// entry instead of aborting the whole config.
        /// </summary>
        private 服饰包含默认网格实例数据 提取默认几何体数据(实例化服饰数据核心类 核心数据)
        {
            if (核心数据 == null || 核心数据.默认实例几何体下拉菜单 == null)
                return null;

            try
            {
                int 网格类型索引 = 核心数据.默认实例几何体下拉菜单.value;

                var 数据 = new 服饰包含默认网格实例数据
                {
                    网格类型 = 转换几何体类型(网格类型索引),
                    位置数据 = 提取Vector3(核心数据.位置数据x?.text, 核心数据.位置数据y?.text, 核心数据.位置数据z?.text, 0f),
                    旋转数据 = 提取Vector3(核心数据.旋转数据x?.text, 核心数据.旋转数据y?.text, 核心数据.旋转数据z?.text, 0f),
                    缩放数据 = 提取Vector3(核心数据.缩放数据x?.text, 核心数据.缩放数据y?.text, 核心数据.缩放数据z?.text, 1f)
                };

                return 数据;
            }
            catch (Exception e)
            {
                Debug.LogError($"提取默认几何体数据失败: {e.Message}");
                return null;
            }
        }

        private 服饰包含自定义网格数据 提取自定义模型数据(实例化服饰数据核心类 核心数据)
        {
            if (核心数据 == null || 核心数据.模型名称输入类 == null)
                return null;

            // Trim makes a whitespace-only name count as empty, and "  hat " is stored as "hat".
            string 模型名称 = 核心数据.模型名称输入类.text.Trim();
            if (string.IsNullOrEmpty(模型名称))
            {
                记录调试("模型名称为空，跳过");
                return null;
            }

            try
            {
                var 数据 = new 服饰包含自定义网格数据
                {
                    模型名称 = 模型名称,
                    位置数据 = 提取Vector3(核心数据.位置数据x?.text, 核心数据.位置数据y?.text, 核心数据.位置数据z?.text, 0f),
                    旋转数据 = 提取Vector3(核心数据.旋转数据x?.text, 核心数据.旋转数据y?.text, 核心数据.旋转数据z?.text, 0f),
                    缩放数据 = 提取Vector3(核心数据.缩放数据x?.text, 核心数据.缩放数据y?.text, 核心数据.缩放数据z?.text, 1f)
                };

                return 数据;
            }
            catch (Exception e)
            {
                Debug.LogError($"提取自定义模型数据失败: {e.Message}");
                return null;
            }
        }

        /// <summary>
        /// Each axis falls back on its own, e.g. ("1", "", "x", 0) gives (1, 0, 0).
        /// </summary>
        private Vector3 提取Vector3(string xText, string yText, string zText, float defaultValue)
        {
            float x = 解析浮点数(xText, defaultValue);
            float y = 解析浮点数(yText, defaultValue);
            float z = 解析浮点数(zText, defaultValue);
            return new Vector3(x, y, z);
        }

        /// <summary>
        /// The case order must match the geometry dropdown's option order. Any other index,
        /// negative ones included, becomes 立方体.
        /// </summary>
        private 默认网格类型 转换几何体类型(int 索引)
        {
            switch (索引)
            {
                case 0: return 默认网格类型.立方体;
                case 1: return 默认网格类型.球体;
                case 2: return 默认网格类型.胶囊体;
                case 3: return 默认网格类型.柱体;
                default: return 默认网格类型.立方体;
            }
        }

      
        /// <summary>
        /// Null or empty text returns the default at once. "1,5" parses as 1.5, but "1,000.5"
        /// becomes "1.000.5", fails, and gives the default.
        /// </summary>
        private float 解析浮点数(string text, float defaultValue)
        {
            if (string.IsNullOrEmpty(text))
                return defaultValue;

            // A decimal point or comma reads the same whatever the locale, as in 限制写入浮点数;
            // other text gives the default.
            if (float.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
            {
                return result;
            }

            return defaultValue;
        }

      
        /// <summary>
        /// Needs all four input fields, the dropdown and at least one core entry. Only 生成对应配置类
        /// calls it, so 生成配置FromCoreData runs without it.
        /// </summary>
        private bool 引用有效检测()
        {
            return 获取输入_服饰名称 != null &&
                  获取输入_服饰MOdid != null &&
                  获取输入_服饰id != null &&
                  获取输入_服饰所在分类名称 != null &&
                  分类下拉菜单 != null &&
                  所有核心数据 != null &&
                  所有核心数据.Count > 0;
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the option text, so "body" or any unlisted
        /// text maps to NECK, not TORSO.
        /// </summary>
        private Landfall.TABS.UnitRig.GearType 处理枚举转换(string 选择内容)
        {
            switch (选择内容)
            {
                case "Neck": return Landfall.TABS.UnitRig.GearType.NECK;
                case "Body": return Landfall.TABS.UnitRig.GearType.TORSO;
                case "Hips": return Landfall.TABS.UnitRig.GearType.HIPS;
                case "Arm": return Landfall.TABS.UnitRig.GearType.ARM;
                case "Forearm": return Landfall.TABS.UnitRig.GearType.FOREARM;
                case "Thigh": return Landfall.TABS.UnitRig.GearType.THIGH;
                case "Leg": return Landfall.TABS.UnitRig.GearType.LEG;
                default: return Landfall.TABS.UnitRig.GearType.NECK;
            }
        }


        /// <summary>
        /// Builds a config from one core entry only, with no reference check and no try/catch. Its
        /// mode picks at most one mesh entry, and any other mode leaves both mesh arrays as the new
        /// container has them.
        /// </summary>
        public 服饰编辑器服饰数据容器 生成配置FromCoreData(实例化服饰数据核心类 核心数据)
        {
            if (核心数据 == null)
                return null;

            var 配置 = new 服饰编辑器服饰数据容器();

            // 基础数据
            int 选择模式 = 核心数据.指定下拉菜单 != null ? 核心数据.指定下拉菜单.value : 0;
            配置.服饰名称 = 获取输入_服饰名称?.text ?? "";
            配置.服饰所在分类名称 = 获取输入_服饰所在分类名称?.text ?? "";
            // With no dropdown the whole chain is null, so "Body" is used and the category becomes
            // TORSO.
            配置.服饰分类枚举 = 处理枚举转换(分类下拉菜单?.options[分类下拉菜单.value]?.text ?? "Body");

            // Null text (missing field) makes TryParse return false, leaving 0.
            int.TryParse(获取输入_服饰MOdid?.text, out int modid);
            int.TryParse(获取输入_服饰id?.text, out int id);
            配置.此服饰id.Modid = modid;
            配置.此服饰id.id = id;

            // 确保服饰实例数据已初始化
            if (配置.服饰实例数据 == null)
                配置.服饰实例数据 = new 服饰包含实例数据();

            // Runs after 服饰实例数据 exists, since the method returns early otherwise.
            提取整体变换数据(核心数据, 配置);

            // 根据选择模式填充网格数据
            if (选择模式 == 1) // 几何体
            {
                var 几何体数据 = 提取默认几何体数据(核心数据);
                if (几何体数据 != null)
                {
                    配置.默认网格实例数据 = new[] { 几何体数据 };
                }
            }
            else if (选择模式 == 2) // 自定义模型
            {
                var 模型数据 = 提取自定义模型数据(核心数据);
                if (模型数据 != null)
                {
                    配置.自定义模型实例数据 = new[] { 模型数据 };
                }
            }

            return 配置;
        }

        // ==================== 获取所有数据的方法 ====================

        public List<服饰包含默认网格实例数据> 获取所有默认网格数据()
        {
            // Uses the same mode test as 收集所有网格数据 but keeps only mode 1 entries and writes no log.
            var 列表 = new List<服饰包含默认网格实例数据>();

            foreach (var 核心 in 所有核心数据)
            {
                if (核心 == null) continue;

                int 模式 = 核心.指定下拉菜单 != null ? 核心.指定下拉菜单.value : 0;
                if (模式 == 1) // 几何体
                {
                    var 数据 = 提取默认几何体数据(核心);
                    if (数据 != null) 列表.Add(数据);
                }
            }

            return 列表;
        }

        /// <summary>
        /// Mode 2 counterpart of 获取所有默认网格数据; entries with an empty model name are left out.
        /// </summary>
        public List<服饰包含自定义网格数据> 获取所有自定义模型数据()
        {
            var 列表 = new List<服饰包含自定义网格数据>();

            foreach (var 核心 in 所有核心数据)
            {
                if (核心 == null) continue;

                int 模式 = 核心.指定下拉菜单 != null ? 核心.指定下拉菜单.value : 0;
                if (模式 == 2) // 自定义模型
                {
                    var 数据 = 提取自定义模型数据(核心);
                    if (数据 != null) 列表.Add(数据);
                }
            }

            return 列表;
        }
    }
}
