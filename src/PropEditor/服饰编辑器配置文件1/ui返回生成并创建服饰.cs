/*
 * Drives the save and reload buttons of the garment editor. At start it initialises the static
 * 服饰编辑器配置文件生成 store, binds both buttons and shows how many configs are loaded. On save it checks
 * that 获取类 and its input references are present, asks it to build a 服饰编辑器服饰数据容器, checks whether
 * that Modid/id pair already exists, then hands the config to 保存配置 and reports the result. Each
 * stage reports to the status text through 更新状态提示 and to the Unity log through 记录调试信息, and a
 * failure returns early with a message instead of throwing. Listeners added in Start are removed
 * in OnDestroy, and F1 dumps the current state.
 */
using System;
using System.Collections.Generic;
using PropEditor.配置文件生成类;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PropEditor.服饰编辑器配置文件1
{
    /// <summary>
    /// UI返回配置类 - 处理保存当前输入的服饰配置
    /// </summary>
    public class ui返回生成并创建服饰 : MonoBehaviour
    {
        /// <summary>
        /// Builds the config from the editor inputs; 执行保存 stops with an error while it is unset,
        /// whereas Start only warns about it.
        /// </summary>
        public ui获取并生成对应配置 获取类;

        public Button 保存按钮;
        public Button 重新加载按钮;

        /// <summary>
        /// Optional: when it is unset, 更新状态提示 still writes every message to the Unity log.
        /// </summary>
        public TextMeshProUGUI 状态提示文本;
        
        /// <summary>
        /// Controls only 记录调试信息; messages passed to 更新状态提示 are logged whatever this is set to.
        /// </summary>
        public bool 启用详细调试 = true;

        private void Start()
        {
            // The store is initialised before the buttons are bound, so if initialisation throws,
            // the catch below reports it and neither button gets a listener.
            记录调试信息("=== UI初始化开始 ===");
            
            // 初始化配置文件系统
            try
            {
                记录调试信息("正在初始化服饰编辑器配置文件生成...");
                服饰编辑器配置文件生成.初始化();
                记录调试信息("✅ 服饰编辑器配置文件生成 初始化完成");

                // 绑定按钮事件
                if (保存按钮 != null)
                {
                    保存按钮.onClick.AddListener(执行保存);
                    记录调试信息("✅ 保存按钮事件已绑定");
                }
                else
                {
                    记录调试信息("⚠️ 保存按钮未绑定");
                }
                
                if (重新加载按钮 != null)
                {
                    重新加载按钮.onClick.AddListener(执行重新加载);
                    记录调试信息("✅ 重新加载按钮事件已绑定");
                }
                else
                {
                    记录调试信息("⚠️ 重新加载按钮未绑定");
                }

                // 输出当前配置数量
                int configCount = 服饰编辑器配置文件生成.获取所有配置().Count;
                更新状态提示($"✅ 已加载 {configCount} 个服饰配置");
                
                记录调试信息($"当前配置数量: {configCount}");
                
                // 检查获取类是否绑定
                if (获取类 == null)
                {
                    记录调试信息("⚠️ 警告: 获取类未绑定");
                    // Replaces the config count message shown just above, so a missing 获取类 is what
                    // the user sees.
                    更新状态提示("⚠️ 警告: 获取类未绑定，请检查Inspector设置");
                }
                else
                {
                    记录调试信息("✅ 获取类已绑定");
                }
            }
            catch (Exception ex)
            {
                记录调试信息($"❌ 初始化失败: {ex.Message}");
                记录调试信息($"堆栈跟踪: {ex.StackTrace}");
                更新状态提示($"❌ 初始化失败: {ex.Message}");
            }
            
            记录调试信息("=== UI初始化结束 ===");
        }

        /// <summary>
        /// 执行保存当前配置
        /// </summary>
        public void 执行保存()
        {
            // Each stage returns early on failure, and only a successful save lists the stored
            // configs afterwards.
            记录调试信息("=== 开始执行保存操作 ===");
            
            try
            {
                // 第一步：检查获取类
                记录调试信息("步骤1: 检查获取类是否为空...");
                if (获取类 == null)
                {
                    string error = "❌ 错误: 获取类未绑定 (ui获取并生成对应配置)";
                    记录调试信息(error);
                    更新状态提示(error);
                    return;
                }
                记录调试信息("✅ 获取类不为空");

                // 第二步：检查获取类的所有引用字段
                记录调试信息("步骤2: 检查获取类的输入字段...");
                // Reports every missing reference in one pass; see 检查获取类字段 for which ones make
                // this false.
                var fieldsValid = 检查获取类字段();
                if (!fieldsValid)
                {
                    string error = "❌ 错误: 获取类的输入字段不完整，请检查Inspector设置";
                    记录调试信息(error);
                    更新状态提示(error);
                    return;
                }
                记录调试信息("✅ 所有输入字段有效");

                // 第三步：调用生成方法
                记录调试信息("步骤3: 调用生成对应配置类()...");
                服饰编辑器服饰数据容器 newConfig = null;
                // Generation has its own catch so its exception is labelled separately from errors
                // thrown while saving.
                try
                {
                    newConfig = 获取类.生成对应配置类();
                }
                catch (Exception genEx)
                {
                    记录调试信息($"❌ 生成配置时发生异常: {genEx.Message}");
                    记录调试信息($"异常类型: {genEx.GetType().Name}");
                    记录调试信息($"堆栈跟踪: {genEx.StackTrace}");
                    更新状态提示($"❌ 生成配置异常: {genEx.Message}");
                    return;
                }

                // A null result means the builder rejected the inputs, so the raw input texts are
                // shown in place of a fixed error message to help locate the bad value.
                if (newConfig == null)
                {
                    string error = "❌ 错误: 配置生成失败，返回null (请检查输入数据)";
                    记录调试信息(error);
                    UpdateStatusWithInputValues();
                    return;
                }

                记录调试信息($"✅ 配置生成成功: 服饰名称={newConfig.服饰名称}, Modid={newConfig.此服饰id.Modid}, id={newConfig.此服饰id.id}");
                
                // 检查是否重复
                记录调试信息("步骤4: 检查配置ID是否重复...");
                // Duplicate means a stored config already has both the same Modid and the same id;
                // for example, saving Modid 1, id 5 a second time takes the duplicate branch.
                bool isDuplicate = 服饰编辑器配置文件生成.配置ID是否存在(newConfig.此服饰id.Modid, newConfig.此服饰id.id);
                记录调试信息($"配置ID存在: {isDuplicate}");

                // 保存配置
                记录调试信息("步骤5: 调用保存配置...");
                bool success = false;
                try
                {
                    // Both branches call 保存配置 with true; the duplicate flag only changes the
                    // wording of the messages.
                    if (isDuplicate)
                    {
                        记录调试信息($"⚠️ 发现重复ID，将覆盖旧配置 (Modid:{newConfig.此服饰id.Modid}, id:{newConfig.此服饰id.id})");
                        success = 服饰编辑器配置文件生成.保存配置(newConfig, true); // 覆盖
                        if (success)
                        {
                            更新状态提示($"✅ 配置已覆盖更新: {newConfig.服饰名称} (Modid:{newConfig.此服饰id.Modid}, id:{newConfig.此服饰id.id})");
                            记录调试信息("✅ 配置覆盖保存成功");
                        }
                        else
                        {
                            更新状态提示($"❌ 配置覆盖失败: {newConfig.服饰名称}");
                            记录调试信息("❌ 配置覆盖保存失败");
                        }
                    }
                    else
                    {
                        记录调试信息("配置ID不重复，直接保存");
                        success = 服饰编辑器配置文件生成.保存配置(newConfig, true); // 新增
                        if (success)
                        {
                            更新状态提示($"✅ 配置保存成功: {newConfig.服饰名称} (Modid:{newConfig.此服饰id.Modid}, id:{newConfig.此服饰id.id})");
                            记录调试信息("✅ 配置保存成功");
                        }
                        else
                        {
                            更新状态提示($"❌ 配置保存失败: {newConfig.服饰名称}");
                            记录调试信息("❌ 配置保存失败");
                        }
                    }
                }
                catch (Exception saveEx)
                {
                    记录调试信息($"❌ 保存配置时发生异常: {saveEx.Message}");
                    记录调试信息($"异常类型: {saveEx.GetType().Name}");
                    记录调试信息($"堆栈跟踪: {saveEx.StackTrace}");
                    更新状态提示($"❌ 保存配置异常: {saveEx.Message}");
                    return;
                }

                记录调试信息($"=== 保存操作完成，结果: {(success ? "成功" : "失败")} ===");
                
                if (success)
                {
                    // 输出当前所有配置
                    输出当前配置列表();
                }
            }
            catch (Exception ex)
            {
                记录调试信息($"❌ 执行保存时发生未预期的异常: {ex.Message}");
                记录调试信息($"异常类型: {ex.GetType().Name}");
                记录调试信息($"堆栈跟踪: {ex.StackTrace}");
                更新状态提示($"❌ 保存操作失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 检查获取类的所有输入字段是否有效
        /// </summary>
        private bool 检查获取类字段()
        {
            // Keeps checking after the first null so that a single call logs every missing
            // reference. The result is false if any top-level input or the dropdown is null, or if
            // the core list is null or empty.
            bool valid = true;

            // 检查所有输入字段
            if (获取类.获取输入_服饰名称 == null)
            {
                记录调试信息("⚠️ 获取输入_服饰名称 为 null");
                valid = false;
            }

            if (获取类.获取输入_服饰所在分类名称 == null)
            {
                记录调试信息("⚠️ 获取输入_服饰所在分类名称 为 null");
                valid = false;
            }

            if (获取类.获取输入_服饰MOdid == null)
            {
                记录调试信息("⚠️ 获取输入_服饰MOdid 为 null");
                valid = false;
            }

            if (获取类.获取输入_服饰id == null)
            {
                记录调试信息("⚠️ 获取输入_服饰id 为 null");
                valid = false;
            }

            if (获取类.分类下拉菜单 == null)
            {
                记录调试信息("⚠️ 分类下拉菜单 为 null");
                valid = false;
            }

            // 检查核心数据列表
            if (获取类.所有核心数据 == null)
            {
                记录调试信息("⚠️ 所有核心数据 为 null");
                valid = false;
            }
            else if (获取类.所有核心数据.Count == 0)
            {
                记录调试信息("⚠️ 所有核心数据 列表为空 (Count=0)");
                valid = false;
            }
            else
            {
                记录调试信息($"✅ 所有核心数据 数量: {获取类.所有核心数据.Count}");
                
                // ✅ 强制刷新核心数据列表（确保字段被正确绑定）
                获取类.刷新列表();
                
                // 检查每个核心数据的字段
                for (int i = 0; i < 获取类.所有核心数据.Count; i++)
                {
                    // The list is read after 刷新列表, so the entries checked here may differ from the
                    // count logged just before the refresh.
                    var core = 获取类.所有核心数据[i];
                    if (core == null)
                    {
                        记录调试信息($"⚠️ 所有核心数据[{i}] 为 null");
                        valid = false;
                    }
                    else
                    {
                        // Null sub-fields of a core entry are only logged and do not set valid to
                        // false.
                        记录调试信息($"✅ 所有核心数据[{i}] 有效: {core.gameObject.name}");
                        
                        // 检查核心数据的关键字段
                        if (core.指定下拉菜单 == null) 记录调试信息($"  ⚠️ 核心数据[{i}].指定下拉菜单 为 null");
                        if (core.默认实例几何体下拉菜单 == null) 记录调试信息($"  ⚠️ 核心数据[{i}].默认实例几何体下拉菜单 为 null");
                        if (core.模型名称输入类 == null) 记录调试信息($"  ⚠️ 核心数据[{i}].模型名称输入类 为 null");
                        if (core.缩放数据x == null) 记录调试信息($"  ⚠️ 核心数据[{i}].缩放数据x 为 null");
                        if (core.位置数据x == null) 记录调试信息($"  ⚠️ 核心数据[{i}].位置数据x 为 null");
                        if (core.旋转数据x == null) 记录调试信息($"  ⚠️ 核心数据[{i}].旋转数据x 为 null");
                    }
                }
            }

            return valid;
        }

        /// <summary>
        /// 使用当前输入值更新状态
        /// </summary>
        private void UpdateStatusWithInputValues()
        {
            // Builds a multi-line report of the raw text in each input, writing null for unset
            // references, then shows it in both the status text and the log.
            string info = "📋 当前输入值:\n";
            
            if (获取类.获取输入_服饰名称 != null)
                info += $"服饰名称: '{获取类.获取输入_服饰名称.text}'\n";
            else
                info += "服饰名称: null\n";
                
            if (获取类.获取输入_服饰所在分类名称 != null)
                info += $"分类名称: '{获取类.获取输入_服饰所在分类名称.text}'\n";
            else
                info += "分类名称: null\n";
                
            if (获取类.获取输入_服饰MOdid != null)
                info += $"Modid: '{获取类.获取输入_服饰MOdid.text}'\n";
            else
                info += "Modid: null\n";
                
            if (获取类.获取输入_服饰id != null)
                info += $"id: '{获取类.获取输入_服饰id.text}'\n";
            else
                info += "id: null\n";

            // Shows the option at the dropdown's current value; the only guard is a non-empty
            // options list. For example, value 2 with options A, B, C shows 'C'.
            if (获取类.分类下拉菜单 != null && 获取类.分类下拉菜单.options.Count > 0)
                info += $"分类: '{获取类.分类下拉菜单.options[获取类.分类下拉菜单.value].text}'\n";
            else
                info += "分类: null\n";

            更新状态提示(info);
            记录调试信息(info);
        }

        /// <summary>
        /// 输出所有当前配置
        /// </summary>
        private void 输出当前配置列表()
        {
            // Reads the store again so that the listing includes the config just saved.
            var configs = 服饰编辑器配置文件生成.获取所有配置();
            记录调试信息($"=== 当前共有 {configs.Count} 个配置 ===");
            foreach (var config in configs)
            {
                记录调试信息($"  - {config.服饰名称} (Modid:{config.此服饰id.Modid}, id:{config.此服饰id.id})");
            }
        }

        /// <summary>
        /// 执行重新加载所有配置
        /// </summary>
        public void 执行重新加载()
        {
            记录调试信息("=== 开始执行重新加载 ===");
            
            try
            {
                记录调试信息("正在重新加载所有配置...");
                // The count is taken after the reload, so the message reflects what the store now
                // holds.
                服饰编辑器配置文件生成.重新加载所有配置();
                int count = 服饰编辑器配置文件生成.获取所有配置().Count;
                更新状态提示($"🔄 重新加载完成，共加载 {count} 个服饰配置");
                
                记录调试信息($"重新加载完成，共加载 {count} 个服饰配置");
                输出当前配置列表();
            }
            catch (Exception ex)
            {
                记录调试信息($"❌ 重新加载失败: {ex.Message}");
                记录调试信息($"堆栈跟踪: {ex.StackTrace}");
                更新状态提示($"❌ 重新加载失败: {ex.Message}");
            }
            
            记录调试信息("=== 重新加载结束 ===");
        }

        /// <summary>
        /// 更新状态提示
        /// </summary>
        private void 更新状态提示(string 消息)
        {
            // Without a status text, the message still reaches the Unity log with a [UI] prefix.
            if (状态提示文本 != null)
            {
                状态提示文本.text = 消息;
            }
            Debug.Log($"[UI] {消息}");
        }
        
        /// <summary>
        /// 记录调试信息
        /// </summary>
        private void 记录调试信息(string 消息)
        {
            if (启用详细调试)
            {
                Debug.Log($"[调试] {消息}");
            }
        }

        /// <summary>
        /// 获取当前配置数量
        /// </summary>
        public int 获取配置数量()
        {
            // This method and the two below forward directly to the static store for other UI
            // callers.
            return 服饰编辑器配置文件生成.获取所有配置().Count;
        }

        /// <summary>
        /// 获取所有服饰名称列表
        /// </summary>
        public List<string> 获取所有服饰名称()
        {
            return 服饰编辑器配置文件生成.获取所有服饰名称();
        }

        /// <summary>
        /// 清空所有配置（危险操作）
        /// </summary>
        public void 清除所有配置()
        {
            记录调试信息("⚠️ 正在删除所有配置...");
            // Deletes through the store as soon as it is called; this method asks for no
            // confirmation.
            服饰编辑器配置文件生成.删除所有配置();
            更新状态提示("🗑️ 所有配置已删除");
            记录调试信息("所有配置已删除");
        }
        
        /// <summary>
        /// Removes the same method-group listeners that Start added, so the buttons stop calling
        /// into this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            // 清理按钮事件
            if (保存按钮 != null)
            {
                保存按钮.onClick.RemoveListener(执行保存);
            }
            
            if (重新加载按钮 != null)
            {
                重新加载按钮.onClick.RemoveListener(执行重新加载);
            }
            
            记录调试信息("UI已销毁，事件绑定已清理");
        }
        
        /// <summary>
        /// On F1 it runs the field check and the input dump; the check also triggers 刷新列表, and the
        /// dump overwrites the status text.
        /// </summary>
        private void Update()
        {
            // 按F1键输出调试信息
            if (Input.GetKeyDown(KeyCode.F1))
            {
                Debug.Log("=== 手动触发调试输出 ===");
                记录调试信息($"获取类: {(获取类 != null ? "已绑定" : "null")}");
                if (获取类 != null)
                {
                    检查获取类字段();
                    UpdateStatusWithInputValues();
                }
                
                int count = 服饰编辑器配置文件生成.获取所有配置().Count;
                Debug.Log($"当前配置数量: {count}");
                输出当前配置列表();
            }
        }
    }
}
