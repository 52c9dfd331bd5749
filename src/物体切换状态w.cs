/*
 * Shows or hides one object, either the button's own object or 指定物体, and can animate the change by
 * scaling its height between 0 and 1 in a coroutine. Start takes the saved state from PlayerPrefs
 * under 状态存储键 when that key exists, otherwise 初始状态, and applies it without animation. 切换物体状态 is
 * the single path that flips the state: it applies the new state, saves it as 1 or 0 and swaps the
 * button sprite, and 展开UI and 关闭UI call it only when the state needs to change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class 物体切换状态w : MonoBehaviour
{
    [Header("目标物体设置")]
    public Transform 指定物体;

    [Header("可选：按钮图片变化")]
    public Image 按钮图片;
    public Sprite 展开状态图片;
    public Sprite 关闭状态图片;

    public bool 初始状态 = true; // 物体的初始状态（显示/隐藏）

    [Header("切换效果")]
    public bool 使用动画效果 = false; // 是否使用过渡动画
    public float 动画时长 = 0.3f; // 过渡动画时长
    public AnimationCurve 动画曲线 = AnimationCurve.EaseInOut(0, 0, 1, 1); // 动画曲线

    [Header("其他设置")]
    public bool 切换按钮自身 = false; // 切换按钮自身（而不是指定的物体）
    /// <summary>
    /// The saved key is shared by every instance that keeps the default name, so two panels with
    /// the same key restore each other's state.
    /// </summary>
    public bool 自动记录状态 = true; // 自动保存当前状态（下次启动时恢复）
    public string 状态存储键 = "UI状态"; // 用于保存状态的键名

    private RectTransform 目标RectTransform; // 缓存RectTransform
    private Vector2 原始大小; // UI的原始大小
    private bool 当前状态; // 当前状态跟踪
    private Coroutine 动画协程; // 用于渐变动画的协程
    private Vector3 原始位置; // UI的原始位置

    void Start()
    {
        // 缓存RectTransform和原始尺寸
        GameObject 目标物体 = 切换按钮自身 ? gameObject : (指定物体 != null ? 指定物体.gameObject : null);

        if (目标物体 != null)
        {
            // Size and position are cached once here; 重置状态 later restores the position from this
            // cache.
            目标RectTransform = 目标物体.GetComponent<RectTransform>();
            原始大小 = 目标RectTransform != null ? 目标RectTransform.sizeDelta : Vector2.zero;
            原始位置 = 目标RectTransform.localPosition;
        }

        // 初始化状态（优先使用保存的状态，没有则使用配置的初始状态）
        if (自动记录状态 && PlayerPrefs.HasKey(状态存储键))
        {
            // The state is stored as an int: 1 means open and any other value means closed.
            当前状态 = PlayerPrefs.GetInt(状态存储键) == 1;
        }
        else
        {
            当前状态 = 初始状态;
        }

        // 直接设置初始状态（不使用动画，避免启动时闪烁）
        SetUIState(当前状态, false);

        // 更新按钮图片
        UpdateButtonImage();
    }

    // 在Unity按钮中绑定这个方法
    public void 切换物体状态()
    {
        // 切换状态
        当前状态 = !当前状态;

        // 应用切换（可选动画）
        SetUIState(当前状态, 使用动画效果);

        // 保存状态
        if (自动记录状态)
        {
            // Saving right away keeps the state even if the application exits without a normal
            // shutdown.
            PlayerPrefs.SetInt(状态存储键, 当前状态 ? 1 : 0);
            PlayerPrefs.Save();
        }

        // 更新按钮图片
        UpdateButtonImage();

        Debug.Log($"UI状态切换为：{(当前状态 ? "展开" : "关闭")}");
    }

    // 更新UI状态
    private void SetUIState(bool isOpen, bool useAnimation)
    {
        // 获取要切换的目标物体
        GameObject targetObject = 切换按钮自身 ? gameObject : (指定物体 != null ? 指定物体.gameObject : null);

        // Both a null 指定物体 and a missing RectTransform block the change in different ways: with no
        // target the method returns, and without a RectTransform it switches instantly.
        if (targetObject == null)
        {
            Debug.LogWarning("没有指定要切换的物体！");
            return;
        }

        // 停止之前的动画协程
        if (动画协程 != null)
        {
            // A toggle during an animation stops the old coroutine; the new one starts from the
            // current part-way scale, so a stop at height 0.5 that reopens grows from 0.5 to 1.
            StopCoroutine(动画协程);
            动画协程 = null;
        }

        // 执行动画或直接切换
        if (useAnimation && 目标RectTransform != null)
        {
            动画协程 = StartCoroutine(动画切换(targetObject, isOpen));
        }
        else
        {
            // 恢复动画关闭时压扁的高度
            if (使用动画效果 && 目标RectTransform != null) 目标RectTransform.localScale = Vector3.one;
            targetObject.SetActive(isOpen);
        }
    }

    // 渐变動画切换（协程）
    private IEnumerator 动画切换(GameObject 目标物体, bool 最终状态)
    {
        // 确保目标物体是激活的（动画期间）
        if (最终状态 && !目标物体.activeSelf)
        {
            // An inactive object opens from height 0; an object that is still active, such as one
            // stopped during a close, keeps its current scale as the start point.
            目标物体.SetActive(true);
            if (目标RectTransform != null)
            {
                目标RectTransform.localScale = new Vector3(1, 0, 1); // 从高度0开始
            }
        }

        // 动画过渡
        float 当前时间 = 0;
        Vector3 起始缩放 = 目标RectTransform != null ? 目标RectTransform.localScale : Vector3.one;
        Vector3 目标缩放 = 最终状态 ?
            new Vector3(1, 1, 1) : new Vector3(1, 0, 1);

        // 如果是关闭动画，缩放效果从高缩小到0
        if (!最终状态)
        {
            起始缩放 = 目标RectTransform != null ? 目标RectTransform.localScale : Vector3.one;
        }

        // With 动画时长 0.3 and frames of 0.1 seconds, progress runs 0.33, 0.67 and then 1.0; a zero
        // duration skips the loop and jumps straight to the final scale.
        while (当前时间 < 动画时长)
        {
            当前时间 += Time.deltaTime;
            float 进度 = 当前时间 / 动画时长;
            float 曲线值 = 动画曲线.Evaluate(进度);

            // 仅做高度（Y轴）变化动画
            if (目标RectTransform != null)
            {
                // Vector3.Lerp clamps its factor to 0..1, so a last frame that overshoots the
                // duration, or a curve that leaves that range, cannot scale past the end value.
                目标RectTransform.localScale = Vector3.Lerp(起始缩放, 目标缩放, 曲线值);
            }

            yield return null;
        }

        // 确保动画结束后状态精准
        if (目标RectTransform != null)
        {
            目标RectTransform.localScale = 目标缩放;
        }

        // 动画结束后设置目标物体激活状态（关闭时禁用）
        if (!最终状态)
        {
            // The object is only deactivated once it has reached height 0, so the close stays
            // visible for the whole animation.
            目标物体.SetActive(false);
        }

        动画协程 = null;
    }

    // 更新按钮图片（支持动态切换按钮图片，比如✅和❌）
    private void UpdateButtonImage()
    {
        if (按钮图片 != null)
        {
            // When the sprite for the current state is null, the button keeps whatever sprite it
            // shows now.
            if (当前状态 && 展开状态图片 != null)
            {
                按钮图片.sprite = 展开状态图片;
            }
            else if (!当前状态 && 关闭状态图片 != null)
            {
                按钮图片.sprite = 关闭状态图片;
            }
        }
    }

    // 手动设置状态方法（外部调用接口）
    public void 展开UI()
    {
        // Going through 切换物体状态 means this call also saves the state, updates the sprite and uses
        // the animation setting.
        if (!当前状态)
        {
            切换物体状态();
        }
    }

    // 手动关闭状态方法（外部调用接口）
    public void 关闭UI()
    {
        if (当前状态)
        {
            切换物体状态();
        }
    }
    /// <summary>
    /// 面板是否展开
    /// </summary>
    /// <returns></returns>
    public bool 获取当前状态()
    {
        return 当前状态;
    }

    // 可选：重置功能（用于恢复初始状态）
    public void 重置状态()
    {
        // This uses the RectTransform cached in Start, so it only works once Start has found one
        // on the target.
        目标RectTransform.localPosition = 原始位置;

        当前状态 = 初始状态;
        SetUIState(当前状态, false);
        UpdateButtonImage();

        if (自动记录状态)
        {
            PlayerPrefs.SetInt(状态存储键, 当前状态 ? 1 : 0);
            PlayerPrefs.Save();
        }
    }
}
