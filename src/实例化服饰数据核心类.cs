/*
 * Keeps one preview instance under 总体父级 in step with a settings panel: a mode dropdown picks mode
 * 0 (only clears the instance), mode 1 (a built-in primitive chosen by a second dropdown) or mode
 * 2 (a clone looked up by name through 模型资源加载类). 实例引用 is the single shared handle to that
 * instance, and every path destroys the old one before it builds or clears. After each build, nine
 * input fields are read into the instance's local position, Euler rotation and scale, and the same
 * fields are reapplied whenever one of them finishes editing. Start applies mode 0, binds the
 * listeners and adds this component to a list on the root object; OnDestroy takes it out again and
 * removes the instance.
 */
using System.Collections.Generic;
using System.Globalization;
using PropEditor; // 以便直接访问模型资源加载类
using TMPro;
using UnityEngine;

public class 实例化服饰数据核心类 : MonoBehaviour
{
    // 指定针对的UI
    // 将所有的显示ui 编号为0~2
    // 0~:隐藏本组件，生成/移动到专门生成位置实例化对应服饰索引，并把所有数据都隐藏。位置得让总体父级进行调整。它的父级设置为Prs物体，便于和调适界面刚体独立。
    // 1~:隐藏本组件，生成/移动到专门生成位置实例化对应服饰名称，然后，把对应编号的显示的ui展现出来
    // 2~：寻找 指定操作界面transform组件中名称为 该序号受控制 + name的ui单独（独立于 所有显示ui列表中 以外的其它ui）操作。
    public Transform[] 所有显示ui;

    // 指定针对的下拉菜单
    public TMP_Dropdown 指定下拉菜单;

    // 位置
    public TMP_InputField 缩放数据x;
    public TMP_InputField 缩放数据y;
    public TMP_InputField 缩放数据z;

    public TMP_InputField 位置数据x;
    public TMP_InputField 位置数据y;
    public TMP_InputField 位置数据z;

    public TMP_InputField 旋转数据x;
    public TMP_InputField 旋转数据y;
    public TMP_InputField 旋转数据z;

    // 模式1的默认实例几何体下拉菜单
    public TMP_Dropdown 默认实例几何体下拉菜单
        = null;

    // 模式2的模型名称输入框
    public TMP_InputField 模型名称输入类
      = null;

    // 实例的引用
    private Transform 实例引用 = null;

    // 所有实例的总体父级
    public Transform 总体父级 = null;

    // 是否正在手动更新（防止循环触发）
    private bool isUpdatingFromCode = false;

    /// <summary>
    /// Stays -1 until Start applies mode 0; only the values 1 and 2 let the name and geometry
    /// listeners and the regenerate methods build anything.
    /// </summary>
    private int 当前模式 = -1;

    void Start()
    {
        // 确保模型资源加载类已初始化
        if (!模型资源加载类.是否已初始化)
        {
            // The loader is set up here, before any mode can ask it for a model; 更新实例 repeats the
            // same check before it loads in mode 2.
            Debug.LogWarning("模型资源加载器尚未初始化，正在自动初始化...");
            模型资源加载类.初始化(true, "Model");
        }

        // This runs before the dropdown listener is added, so the panels and the instance start in
        // mode 0 whatever value the dropdown was saved with; the dropdown's own value is not
        // changed here.
        OnDropdownValueChanged(0);
        // 如果下拉菜单组件存在，自动绑定事件
        if (指定下拉菜单)
        {
            指定下拉菜单.onValueChanged.AddListener(OnDropdownValueChanged);
        }

        // 绑定默认实例几何体下拉菜单事件
        if (默认实例几何体下拉菜单)
        {
            默认实例几何体下拉菜单.onValueChanged.AddListener(OnDefaultGeometryChanged);
        }

        // 绑定所有输入框事件
        BindInputEvents();

        // The root object's list is how the owning editor reaches every panel; OnDestroy removes
        // this entry again, so the list only holds live panels.
        var 实体 =
           transform.root.GetComponent<PropEditor.服饰编辑器配置文件1.ui获取并生成对应配置>();
        if (实体)
        {
            实体.所有核心数据.Add(this);
        }
    }

    /// <summary>
    /// 绑定所有输入框的OnEndEdit事件
    /// </summary>
    private void BindInputEvents()
    {
        // 绑定缩放输入框
        if (缩放数据x) 缩放数据x.onEndEdit.AddListener(OnInputChanged);
        if (缩放数据y) 缩放数据y.onEndEdit.AddListener(OnInputChanged);
        if (缩放数据z) 缩放数据z.onEndEdit.AddListener(OnInputChanged);

        // 绑定位置输入框
        if (位置数据x) 位置数据x.onEndEdit.AddListener(OnInputChanged);
        if (位置数据y) 位置数据y.onEndEdit.AddListener(OnInputChanged);
        if (位置数据z) 位置数据z.onEndEdit.AddListener(OnInputChanged);

        // 绑定旋转输入框
        if (旋转数据x) 旋转数据x.onEndEdit.AddListener(OnInputChanged);
        if (旋转数据y) 旋转数据y.onEndEdit.AddListener(OnInputChanged);
        if (旋转数据z) 旋转数据z.onEndEdit.AddListener(OnInputChanged);

        // 绑定模型名称输入框
        if (模型名称输入类)
        {
            模型名称输入类.onEndEdit.AddListener(OnModelNameChanged);
        }
    }

    /// <summary>
    /// 模型名称输入框值改变时的处理（敲击回车后）
    /// </summary>
    private void OnModelNameChanged(string modelName)
    {
        // 只有在模式2下才响应模型名称改变
        if (当前模式 == 2)
        {
            // Reuses the regenerate path, which keeps the current transform while the model is
            // swapped, instead of rebuilding from zero as a mode change does.
            重新生成实例();
        }
    }

    /// <summary>
    /// 模式切换
    /// </summary>
    private void OnDropdownValueChanged(int selectedIndex)
    {
        // 如果指定的下拉菜单组件存在，同步UI显示状态
        if (所有显示ui != null && 所有显示ui.Length == 指定下拉菜单.options.Count)
        {
            // 遍历所有显示ui
            for (int i = 0; i < 所有显示ui.Length; i++)
            {
                // 当索引匹配选中项时，激活对应的UI元素
                // 否则，隐藏UI元素
                所有显示ui[i].gameObject.SetActive(i == selectedIndex);
            }
        }

        // 更新模式
        当前模式 = selectedIndex;

        // 根据选中的模式更新实例
        更新实例(selectedIndex);
    }

    /// <summary>
    /// 默认实例几何体下拉菜单值改变时的处理（对默认实例生效）
    /// </summary>
    private void OnDefaultGeometryChanged(int selectedIndex)
    {
        // 只有在模式1下才响应默认实例几何体改变
        if (当前模式 == 1)
        {
            // Only mode 1 builds primitives, so in the other modes a change to the geometry
            // dropdown is stored but has no effect until mode 1 is chosen.
            重新生成实例();
        }
    }

    /// <summary>
    /// 重新生成当前模式下的实例
    /// </summary>
    private void 重新生成实例()
    {
        // Mode 0 and the unset value -1 have no instance to rebuild.
        if (当前模式 != 1 && 当前模式 != 2) return;

        // 获取当前实例的变换信息（如果存在）
        Vector3? currentPosition = null;
        Vector3? currentRotation = null;
        Vector3? currentScale = null;

        // The transform is captured before Destroy so that the replacement can take over the same
        // local placement.
        if (实例引用 != null)
        {
            currentPosition = 实例引用.localPosition;
            currentRotation = 实例引用.localEulerAngles;
            currentScale = 实例引用.localScale;

            // 销毁当前实例
            Destroy(实例引用.gameObject);
            // Destroy only takes effect at the end of the frame, so the handle is cleared now; an
            // early return below then leaves no handle to a dying object.
            实例引用 = null;
        }

        // 根据模式生成新实例
        GameObject newInstance = null;

        if (当前模式 == 1)
        {
            // 模式1：根据默认实例几何体下拉菜单创建几何体
            int geometryType = 默认实例几何体下拉菜单 ? 默认实例几何体下拉菜单.value : 0;
            newInstance = 创建基本几何体(geometryType);
        }
        else if (当前模式 == 2)
        {
            // 模式2：加载模型
            string modelName =
                模型名称输入类 != null ?
                模型名称输入类.text.Trim() : "";

            // The old instance is already gone at this point, so an empty name leaves the panel
            // with no instance at all.
            if (string.IsNullOrEmpty(modelName))
            {
                Debug.LogWarning("请输入模型名称");
                return;
            }

            // 使用资源加载器加载模型
            newInstance = 模型资源加载类.获取模型克隆(modelName);

            // A failed lookup also leaves no instance; the list of known names is logged to show
            // which names would have matched.
            if (newInstance == null)
            {
                // 加载失败时输出提示
                Debug.LogError($"加载模型失败: {modelName}");

                // 输出所有可用模型名称以便调试
                Debug.Log($"可用模型列表: {string.Join(", ", 模型资源加载类.所有模型名称)}");

                return;
            }

            Debug.Log($"✅ 成功加载模型: {modelName}");
        }

        // 设置实例到指定父级
        if (newInstance != null)
        {
            // 设置实例到指定父级
            if (总体父级 != null)
            {
                // Reparenting happens before the local values are written, so the values below are
                // relative to 总体父级, or to the world when it is null.
                newInstance.transform.SetParent(总体父级);
            }
            else
            {
                // 如果没有指定父级，设置为根对象
                newInstance.transform.SetParent(null);
            }

            // 恢复之前的状态（如果存在）
            if (currentPosition.HasValue)
            {
                // All three nullables are set together above, so checking one of them is enough
                // before reading all three.
                newInstance.transform.localPosition = currentPosition.Value;
                newInstance.transform.localEulerAngles = currentRotation.Value;
                newInstance.transform.localScale = currentScale.Value;
            }
            else
            {
                // 重置为默认状态
                newInstance.transform.localPosition = Vector3.zero;
                newInstance.transform.localEulerAngles = Vector3.zero;
                newInstance.transform.localScale = Vector3.one;
            }

            实例引用 = newInstance.transform;
            // Runs after the restore, so wherever a field is assigned, its parsed value is the one
            // the instance ends with.
            更新实例变换();

            Debug.Log($"重新生成实例: {newInstance.name}，模式: {当前模式}");
        }
    }

    /// <summary>
    /// 创建基本几何体
    /// </summary>
    /// <param name="geometryType">几何体类型：0-立方体，1-球体，2-胶囊体，3-圆柱体</param>
    private GameObject 创建基本几何体(int geometryType)
    {
        GameObject geometry = null;

        // The cases follow the dropdown's option order; any other index, for example 5, logs a
        // warning and gives a cube, so this method never returns null.
        switch (geometryType)
        {
            case 0: // 立方体
                geometry = GameObject.CreatePrimitive(PrimitiveType.Cube);
                break;
            case 1: // 球体
                geometry = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                break;
            case 2: // 胶囊体
                geometry = GameObject.CreatePrimitive(PrimitiveType.Capsule);
                break;
            case 3: // 圆柱体
                geometry = GameObject.CreatePrimitive(PrimitiveType.Cylinder);
                break;
            default:
                Debug.LogWarning($"未知的几何体类型: {geometryType}，默认创建Cube");
                geometry = GameObject.CreatePrimitive(PrimitiveType.Cube);
                break;
        }

        return geometry;
    }

    /// <summary>
    /// 输入框值改变时的处理（敲击回车后）
    /// </summary>
    private void OnInputChanged(string submittedText)
    {
        // 如果没有实例，不执行任何操作
        if (实例引用 == null)
            return;

        // 如果是从代码更新触发的，不执行
        if (isUpdatingFromCode)
            return;

        // 更新实例变换
        更新实例变换();
    }

    /// <summary>
    /// 更新实例的变换信息
    /// </summary>
    private void 更新实例变换()
    {
        // Called both from the input listeners and after every build, so it must tolerate the time
        // when no instance exists.
        if (实例引用 == null)
            return;

        // An unassigned field throws here and the catch only logs it; any part of the transform
        // that was set before the throw keeps its new value.
        try
        {
            // 位置
            var 位置x值 = ParseFloat(位置数据x.text, 0f);
            var 位置y值 = ParseFloat(位置数据y.text, 0f);
            var 位置z值 = ParseFloat(位置数据z.text, 0f);
            实例引用.localPosition = new Vector3(位置x值, 位置y值, 位置z值);

            // 旋转
            var X值 = ParseFloat(旋转数据x.text, 0f);
            var Y值 = ParseFloat(旋转数据y.text, 0f);
            var Z值 = ParseFloat(旋转数据z.text, 0f);
            实例引用.localEulerAngles = new Vector3(X值, Y值, Z值);

            // 缩放
            var 缩放x值 = ParseFloat(缩放数据x.text, 1f);
            var 缩放y值 = ParseFloat(缩放数据y.text, 1f);
            var 缩放z值 = ParseFloat(缩放数据z.text, 1f);
            实例引用.localScale = new Vector3(缩放x值, 缩放y值, 缩放z值);
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning($"更新实例变换时出错: {ex.Message}");
        }
    }

    /// <summary>
    /// 安全解析浮点数
    /// </summary>
    private float ParseFloat(string text, float defaultValue)
    {
        // Callers pass 0 for position and rotation and 1 for scale, so a blank scale field leaves
        // that axis at normal size instead of flattening the instance to zero.
        if (string.IsNullOrEmpty(text))
            return defaultValue;

        // "1.5" and "1,5" read the same whatever the locale, as in 限制写入浮点数; "abc" gives the
        // default.
        if (float.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out float result))
            return result;

        return defaultValue;
    }

    /// <summary>
    /// Unlike 重新生成实例, every mode here starts from a zero position, zero rotation and unit scale
    /// before the fields are applied, and a mode with no case, such as -1, does nothing.
    /// </summary>
    private void 更新实例(int 模式)
    {
        switch (模式)
        {
            case 0:
                // 模式0：生成以特定序号的，某服饰数据列表的第几个为实例
                // 确保实例父级已经生成
                if (实例引用 != null)
                {
                    // Mode 0 only removes the instance; nothing is built in its place.
                    Destroy(实例引用.gameObject);
                    实例引用 = null;
                }

                break;
            case 1:
                // 模式1：生成一个基础的几何体--通过单个下拉菜单【默认实例几何体下拉菜单】决定
                // 先销毁旧实例（如果存在）
                if (实例引用 != null)
                {
                    Destroy(实例引用.gameObject);
                    实例引用 = null;
                }

                // 获取默认实例几何体下拉菜单的索引
                int geometryType =
                    默认实例几何体下拉菜单 ?
                    默认实例几何体下拉菜单.value : 0;

                // 创建几何体
                GameObject newInstance = 创建基本几何体(geometryType);

                // 创建基本几何体 never returns null, so this check always passes.
                if (newInstance != null)
                {
                    // 设置实例到指定父级
                    if (总体父级 != null)
                    {
                        newInstance.transform.SetParent(总体父级);
                    }
                    else
                    {
                        // 如果没有指定父级，设置为根对象
                        newInstance.transform.SetParent(null);
                    }

                    // 初始化变换
                    newInstance.transform.localPosition = Vector3.zero;
                    newInstance.transform.localEulerAngles = Vector3.zero;
                    newInstance.transform.localScale = Vector3.one;
                    实例引用 = newInstance.transform;

                    // 更新实例变换以匹配输入框
                    更新实例变换();

                    Debug.Log($"已创建 {newInstance.name}，几何体类型: {geometryType}");
                }
                break;
            case 2:
                // 模式2：生成的唯一实例是输入框文本对应名称的模型
                // 先销毁旧实例（如果存在）
                if (实例引用 != null)
                {
                    Destroy(实例引用.gameObject);
                    实例引用 = null;
                }

                // 获取输入框的模型名称
                string modelName =
                    模型名称输入类 != null ?
                    模型名称输入类.text.Trim() : "";

                // The return leaves the method with the old instance already destroyed, so mode 2
                // with an empty name shows nothing.
                if (string.IsNullOrEmpty(modelName))
                {
                    Debug.LogWarning("请输入模型名称");
                    return;
                }

                // 确保模型资源加载类已初始化
                if (!模型资源加载类.是否已初始化)
                {
                    Debug.LogWarning("模型资源加载器尚未初始化，正在自动初始化...");
                    模型资源加载类.初始化(true, "Model");
                }

                // 使用资源加载器加载模型
                GameObject modelInstance =
                    模型资源加载类.获取模型克隆(modelName);

                // The two log lines match those in 重新生成实例, so a failed load reads the same
                // whichever path triggered it.
                if (modelInstance == null)
                {
                    Debug.LogError($"加载模型失败: {modelName}");
                    Debug.Log($"可用模型列表: {string.Join(", ", 模型资源加载类.所有模型名称)}");
                    return;
                }

                // 设置实例到指定父级
                if (总体父级 != null)
                {
                    modelInstance.transform.SetParent(总体父级);
                }
                else
                {
                    // 如果没有指定父级，设置为根对象
                    modelInstance.transform.SetParent(null);
                }

                // 初始化变换
                modelInstance.transform.localPosition = Vector3.zero;
                modelInstance.transform.localEulerAngles = Vector3.zero;
                modelInstance.transform.localScale = Vector3.one;
                实例引用 = modelInstance.transform;

                // 更新实例变换以匹配输入框
                更新实例变换();

                Debug.Log($"✅ 已加载模型: {modelName}");
                break;
        }
    }

    /// <summary>
    /// 按当前模式立即重新生成实例
    /// </summary>
    public void 更新手动()
    {
        // OnDropdownValueChanged then shows the matching panel and runs 更新实例 again for the same
        // mode, so the instance left behind is the one from that second call.
        更新实例(当前模式);
        OnDropdownValueChanged(当前模式);
    }

    /// <summary>
    /// 手动触发实例化并更新变换
    /// </summary>
    public void 手动触发更新实例()
    {
        if (实例引用 == null)
        {
            Debug.LogWarning("实例引用为空，无法更新变换");
            return;
        }

        // While the flag is set, OnInputChanged ignores edit events; the finally block clears it
        // even when the update throws.
        isUpdatingFromCode = true;
        try
        {
            // 更新实例变换
            更新实例变换();
            Debug.Log($"✅ 手动触发更新实例变换完成: {实例引用.name}");
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"手动触发更新实例时出错: {ex.Message}");
        }
        finally
        {
            isUpdatingFromCode = false;
        }
    }

    /// <summary>
    /// 手动触发实例重新生成（仅在模式1或2时）
    /// </summary>
    public void 手动触发重新生成实例()
    {
        // 只有在模式1或2才能重新生成实例
        if (当前模式 == 0)
        {
            Debug.LogWarning("当前模式为模式0，无法生成实例");
            return;
        }

        Debug.Log($"手动触发重新生成实例，当前模式: {当前模式}");
        重新生成实例();
    }

    /// <summary>
    /// 手动切换模式并更新实例
    /// </summary>
    /// <param name="模式索引">0=模式0, 1=模式1, 2=模式2</param>
    public void 手动切换模式并更新实例(int 模式索引)
    {
        if (指定下拉菜单 == null)
        {
            Debug.LogError("指定下拉菜单未赋值");
            return;
        }

        // Valid indices run from 0 to the option count minus one; for example, three options allow
        // 0, 1 or 2.
        if (模式索引 < 0 || 模式索引 >= 指定下拉菜单.options.Count)
        {
            Debug.LogError($"无效的模式索引: {模式索引}，有效范围: 0-{指定下拉菜单.options.Count - 1}");
            return;
        }

        // 更新实例 builds for the new mode, setting the dropdown value raises its listener only when
        // the index actually changes, and the explicit call then shows the matching panel in
        // either case; the flag keeps field events quiet throughout.
        isUpdatingFromCode = true;
        try
        {
            // 先更新模式
            更新实例(模式索引);

            // 设置下拉菜单的值
            指定下拉菜单.value = 模式索引;

            // 手动调用一次以确保正确处理
            OnDropdownValueChanged(模式索引);

            Debug.Log($"✅ 手动切换到模式 {模式索引}: {指定下拉菜单.options[模式索引].text}");
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"手动切换模式时出错: {ex.Message}");
        }
        finally
        {
            isUpdatingFromCode = false;
        }
    }

    /// <summary>
    /// 强制刷新当前变换数据（忽略输入框约束）
    /// </summary>
    public void 手动强制刷新变换数据()
    {
        // Parses the same fields with the same defaults as 更新实例变换, but it logs failures as errors
        // and holds the flag while it writes.
        if (实例引用 == null)
        {
            Debug.LogWarning("实例引用为空，无法刷新变换数据");
            return;
        }

        isUpdatingFromCode = true;

        try
        {
            // 强制使用输入框值初始化
            float 位置x值 =
                ParseFloat(位置数据x.text, 0f);
            float 位置y值 =
                  ParseFloat(位置数据y.text, 0f);
            float 位置z值 =
                  ParseFloat(位置数据z.text, 0f);
            实例引用.localPosition = new Vector3(位置x值, 位置y值, 位置z值);

            float X值 =
               ParseFloat(旋转数据x.text, 0f);
            float Y值 =
                  ParseFloat(旋转数据y.text, 0f);
            float Z值 =
                ParseFloat(旋转数据z.text, 0f);
            实例引用.localEulerAngles = new Vector3(X值, Y值, Z值);

            float 缩放x值 =
                ParseFloat(缩放数据x.text, 1f);
            float 缩放y值 =
                ParseFloat(缩放数据y.text, 1f);
            float 缩放z值 =
                ParseFloat(缩放数据z.text, 1f);
            实例引用.localScale = new Vector3(缩放x值, 缩放y值, 缩放z值);

            Debug.Log("✅ 手动强制刷新变换数据完成");
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"手动强制刷新变换数据时出错: {ex.Message}");
        }
        finally
        {
            isUpdatingFromCode = false;
        }
    }

    /// <summary>
    /// Destroying this object also triggers OnDestroy, which takes this panel out of the root list;
    /// its own instance check finds the handle already cleared.
    /// </summary>
    public void 删除这个ui()
    {
        if (实例引用 != null)
        {
            Destroy(实例引用.gameObject);
            实例引用 = null;
        }
        Destroy(gameObject);
    }

    /// <summary>
    /// Leaves the editor list whether or not an instance still exists.
    /// </summary>
    void OnDestroy()
    {
        // transform.root is looked up again at teardown, so a panel that was moved under another
        // root is removed from that root's list, not from the first one.
        var 实体 =
        transform.root.GetComponent<PropEditor.服饰编辑器配置文件1.ui获取并生成对应配置>();

        if (实体)
        {
            实体.所有核心数据.Remove(this);
        }

        // Instances are not children of this panel, so they have to be destroyed here or they
        // would stay in the scene.
        if (实例引用 != null)
        {
            Destroy(实例引用.gameObject);
            实例引用 = null;
        }
    }
}
