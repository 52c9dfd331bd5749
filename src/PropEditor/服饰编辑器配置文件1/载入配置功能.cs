/*
 * Lists the saved garment configs as clickable buttons and fills the editor with one when it is
 * clicked. 载入配置功能.Start builds one button per config from the static store, attaches a 服饰配置选项
 * carrying that config and the editor targets, and wires its single click to 载入当前配置. That method
 * writes the name, category, Modid and id into fixed child positions of the summary panel, then
 * instantiates one editor row per primitive part and one per model part and fills their transform
 * fields. It moves the add button back to the end and starts a coroutine that re-fires each row's
 * dropdown over the following frames.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace PropEditor.服饰编辑器配置文件1
{
    /// <summary>
    /// 载入配置功能 - 管理配置列表的加载和显示
    /// </summary>
    public class 载入配置功能 : MonoBehaviour
    {
        /// <summary>
        /// Button template; each clone is activated explicitly, so the template itself can stay
        /// inactive in the scene.
        /// </summary>
        public GameObject 指定点击ui;
        public Transform 生成配置父级;
        /// <summary>
        /// Row template passed to each option and cloned once per part when a config is loaded.
        /// </summary>
        public GameObject 配置生成ui;
        public Transform 指定总配置;
        public Transform 指定生成配置父级;

        /// <summary>
        /// 启动时设置配置列表
        /// </summary>
        private void Start()
        {
            // The store is read once, at Start; the button list is not rebuilt when configs change
            // later.
            List<服饰编辑器服饰数据容器> 配置 = PropEditor.配置文件生成类.服饰编辑器配置文件生成.获取所有配置();
            
            if (配置 != null && 配置.Count > 0)
            {
                for (int i = 0; i < 配置.Count; i++)
                {
                    GameObject 输出按钮选项 = Instantiate(指定点击ui, 生成配置父级);
                    输出按钮选项.SetActive(true);
                    
                    // Added at runtime rather than expected on the template, so that each button
                    // gets its own option holding its own config.
                    服饰配置选项 配置选项 = 输出按钮选项.AddComponent<服饰配置选项>();
                    配置选项.对应配置 = 配置[i];
                    配置选项.载入ui = 配置生成ui;
                    配置选项.指定总配置 = 指定总配置;
                    配置选项.生成配置父级 = 指定生成配置父级;
                    
                    ui点击事件 点击事件 = 输出按钮选项.GetComponentInChildren<ui点击事件>();
                    if (点击事件 != null)
                    {
                        // Only a single click loads the config; if the template has no ui点击事件, the
                        // button shows its name but does nothing.
                        点击事件.OnSingleClick.AddListener(配置选项.载入当前配置);
                    }

                    TextMeshProUGUI 按钮文本 = 输出按钮选项.GetComponentInChildren<TextMeshProUGUI>();
                    if (按钮文本 != null)
                    {
                        按钮文本.text = 配置[i].服饰名称;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 单个服饰配置选项 - 处理点击单个配置时的加载逻辑
    /// </summary>
    public class 服饰配置选项 : MonoBehaviour
    {
        public 服饰编辑器服饰数据容器 对应配置;
        public GameObject 载入ui;
        public Transform 指定总配置;
        public Transform 生成配置父级;
        
        /// <summary>
        /// 存储生成的所有服饰核心数据实例
        /// </summary>
        private List<实例化服饰数据核心类> 全部核心 = new List<实例化服饰数据核心类>();
        /// <summary>
        /// The first child of 生成配置父级 as it stands at Start, treated as the add button that must
        /// stay last.
        /// </summary>
        private Transform 添加方法ui;

        private void Start()
        {
            // Requires 生成配置父级 to have at least one child when this component starts, because
            // GetChild(0) throws otherwise.
            添加方法ui = 生成配置父级.GetChild(0);
        }

        /// <summary>
        /// 载入并生成当前配置的所有服饰部分
        /// </summary>
        public void 载入当前配置()
        {
            // Does nothing unless the config and all three targets are set. Rows from earlier
            // loads stay under 生成配置父级; only the tracked core list is cleared.
            if (对应配置 != null && 载入ui != null && 指定总配置 != null && 生成配置父级 != null)
            {
                服饰包含默认网格实例数据[] 全部默认网格 = 对应配置.默认网格实例数据;
                服饰包含自定义网格数据[] 全部自定义网格 = 对应配置.自定义模型实例数据;
                string 分类名称 = 对应配置.服饰所在分类名称;
                string 服饰名称 = 对应配置.服饰名称;
                string Modid = 对应配置.此服饰id.Modid.ToString();
                string id = 对应配置.此服饰id.id.ToString();
                全部核心.Clear();
                
                // 更新基本信息输入框
                TMP_InputField 生成物品名 = 指定总配置.GetChild(0).GetChild(1).GetComponent<TMP_InputField>();
                if (生成物品名) { 生成物品名.text = 服饰名称; }
                
                TMP_InputField 生成物品所在分类名 = 指定总配置.GetChild(0).GetChild(3).GetComponent<TMP_InputField>();
                if (生成物品所在分类名) { 生成物品所在分类名.text = 分类名称; }
                
                TMP_InputField 生成物品Modid = 指定总配置.GetChild(0).GetChild(4).GetChild(1).GetComponent<TMP_InputField>();
                if (生成物品Modid) { 生成物品Modid.text = Modid; }
                
                TMP_InputField 生成物品id = 指定总配置.GetChild(0).GetChild(4).GetChild(2).GetComponent<TMP_InputField>();
                if (生成物品id) { 生成物品id.text = id; }

                // 生成默认网格实例
                if (全部默认网格 != null && 全部默认网格.Length > 0)
                {
                    for (int i = 0; i < 全部默认网格.Length; i++)
                    {
                        GameObject 输出物品 = Instantiate(载入ui, 生成配置父级);
                        输出物品.SetActive(true);
                        实例化服饰数据核心类 输出物品数据 = 输出物品.GetComponent<实例化服饰数据核心类>();
                        
                        if (输出物品数据 != null)
                        {
                            // The shape dropdown lists cube, sphere, capsule, cylinder, so the last
                            // two enum values swap places.
                            默认网格类型 网格类型 = 全部默认网格[i].网格类型;
                            // Traced: 柱体 (value 2) becomes index 3, 胶囊体 (value 3) becomes index 2,
                            // and 立方体 (0) and 球体 (1) pass through unchanged.
                            输出物品数据.默认实例几何体下拉菜单.value = 网格类型 == 默认网格类型.柱体 ? 3 : 网格类型 == 默认网格类型.胶囊体 ? 2 : (int)网格类型;
                            变换配置器默认网格
                            (输出物品数据.缩放数据x,
                                输出物品数据.缩放数据y,
                                输出物品数据.缩放数据z,
                                输出物品数据.位置数据x,
                                输出物品数据.位置数据y,
                                输出物品数据.位置数据z,
                                输出物品数据.旋转数据x,
                                输出物品数据.旋转数据y,
                                输出物品数据.旋转数据z,
                                全部默认网格[i]);
                        }
                            
                        // Mode 1 is used for primitive parts here and mode 2 for model parts
                        // below. This call sits outside the null check, so the row template must
                        // carry 实例化服饰数据核心类.
                        输出物品数据.手动切换模式并更新实例(1);
                        // These parts are kept so the coroutine can refresh them; each load
                        // starts the list afresh.
                        全部核心.Add(输出物品数据);
                    }
                }

                // 生成自定义网格实例
                if (全部自定义网格 != null && 全部自定义网格.Length > 0)
                {
                    for (int i = 0; i < 全部自定义网格.Length; i++)
                    {
                        GameObject 输出物品 = Instantiate(载入ui, 生成配置父级);
                        输出物品.SetActive(true);
                        实例化服饰数据核心类 输出物品数据 = 输出物品.GetComponent<实例化服饰数据核心类>();
                     
                        if (输出物品数据 != null)
                        {
                            变换配置器定制网格
                            (输出物品数据.缩放数据x,
                                输出物品数据.缩放数据y,
                                输出物品数据.缩放数据z,
                                输出物品数据.位置数据x,
                                输出物品数据.位置数据y,
                                输出物品数据.位置数据z,
                                输出物品数据.旋转数据x,
                                输出物品数据.旋转数据y,
                                输出物品数据.旋转数据z,
                                输出物品数据.模型名称输入类,
                                全部自定义网格[i]);
                        }
                            
                        输出物品数据.手动切换模式并更新实例(2);
                        全部核心.Add(输出物品数据);
                    }
                }

                // 添加方法按钮移到末尾
                if (添加方法ui)
                {
                    // The new rows were appended after the add button, so it is moved back to the
                    // end.
                    添加方法ui.SetAsLastSibling();
                }
                
         
                // Deferred so that the newly created rows finish their own initialisation before
                // the refresh.
                StartCoroutine(更新协程());
            }
        }

        /// <summary>
        /// 刷新生成的所有物体显示 - 使用协程确保UI更新顺序
        /// </summary>
        private System.Collections.IEnumerator 更新协程()
        {
            // 等待几帧确保所有UI组件初始化完成
            yield return null;
            // Together with the yield above and the one below, this skips three frames before
            // refreshing.
            yield return null;
            yield return null;
            
            Debug.Log("执行刷新操作");
            if (全部核心.Count > 0)
            {
                for (int i = 0; i < 全部核心.Count; i++)
                {
                    // Invokes each dropdown's listeners with its unchanged value so the row
                    // reapplies what that selection drives, refreshing one row per frame.
                    全部核心[i].指定下拉菜单.onValueChanged.Invoke(全部核心[i].指定下拉菜单.value);
                    yield return null; // 每次刷新后等待一帧
                }
            }
            
            Debug.Log("再下一帧执行这里");
        }

        /// <summary>
        /// 配置默认网格的变换参数
        /// </summary>
        private void 变换配置器默认网格(TMP_InputField 缩放x, TMP_InputField 缩放y, TMP_InputField 缩放z, 
            TMP_InputField 位置x, TMP_InputField 位置y, TMP_InputField 位置z, 
            TMP_InputField 旋转x, TMP_InputField 旋转y, TMP_InputField 旋转z, 
            服饰包含默认网格实例数据 变换对象)
        {
            // float.ToString() follows the current culture, so under some locales 1.5 is written
            // as 1,5.
            缩放x.text = 变换对象.缩放数据.x.ToString();
            缩放y.text = 变换对象.缩放数据.y.ToString();
            缩放z.text = 变换对象.缩放数据.z.ToString();

            位置x.text = 变换对象.位置数据.x.ToString();
            位置y.text = 变换对象.位置数据.y.ToString();
            位置z.text = 变换对象.位置数据.z.ToString();

            旋转x.text = 变换对象.旋转数据.x.ToString();
            旋转y.text = 变换对象.旋转数据.y.ToString();
            旋转z.text = 变换对象.旋转数据.z.ToString();
        }
        
        /// <summary>
        /// 配置自定义网格的变换参数
        /// </summary>
        private void 变换配置器定制网格(TMP_InputField 缩放x, TMP_InputField 缩放y, TMP_InputField 缩放z, 
            TMP_InputField 位置x, TMP_InputField 位置y, TMP_InputField 位置z, 
            TMP_InputField 旋转x, TMP_InputField 旋转y, TMP_InputField 旋转z, TMP_InputField 自定义网格名称, 
            服饰包含自定义网格数据 变换对象)
        {
            缩放x.text = 变换对象.缩放数据.x.ToString();
            缩放y.text = 变换对象.缩放数据.y.ToString();
            缩放z.text = 变换对象.缩放数据.z.ToString();

            位置x.text = 变换对象.位置数据.x.ToString();
            位置y.text = 变换对象.位置数据.y.ToString();
            位置z.text = 变换对象.位置数据.z.ToString();

            旋转x.text = 变换对象.旋转数据.x.ToString();
            旋转y.text = 变换对象.旋转数据.y.ToString();
            旋转z.text = 变换对象.旋转数据.z.ToString();

            // Only model parts carry a name; primitive parts get their shape from the dropdown
            // instead.
            自定义网格名称.text = 变换对象.模型名称;
        }
    }
}
