/*
 * Lets a UI panel be dragged by pointer inside its parent or canvas, and moved back to its
 * recorded start, a preset, the parent's centre or the nearest edge. Start records the anchored
 * position; drag events turn screen points into the parent's local space and add each event's
 * delta either straight to anchoredPosition or to targetPosition, which Update eases toward when
 * smoothDrag is on. Every placement passes through ApplyConstraints, which clamps by panel size,
 * pivot, padding and anchor. Animated moves run AnimateReset, held in resetCoroutine and stopped
 * before any drag or new reset, and every move also writes targetPosition so smooth mode settles
 * on the same spot.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// UI推拽脚本 - 挂载在Panel物体上，支持玩家拖动并可重置位置
/// </summary>
public class ui推拽脚本 : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    [Header("拖拽设置")]
    [SerializeField] private bool enableDrag = true;                    // 是否启用拖拽
    /// <summary>
    /// When true, CanDrag accepts a press anywhere on the panel and dragHandle is not consulted.
    /// </summary>
    [SerializeField] private bool dragOnAnyArea = true;                // 是否在整个面板区域都可以拖拽
    [SerializeField] private RectTransform dragHandle;                 // 可选：指定拖拽手柄区域
    
    [Header("边界限制")]
    [SerializeField] private bool restrictWithinParent = true;         // 是否限制在父容器内
    [SerializeField] private bool restrictWithinCanvas = true;         // 是否限制在Canvas内
    /// <summary>
    /// Added to the lower bound and subtracted from the upper bound on each axis; edge snapping
    /// insets by it too.
    /// </summary>
    [SerializeField] private Vector2 padding = Vector2.zero;           // 边界内边距
    
    [Header("动画效果")]
    [SerializeField] private bool smoothDrag = false;                  // 是否平滑拖拽
    [SerializeField] private float smoothSpeed = 10f;                  // 平滑拖拽速度
    /// <summary>
    /// Anchored positions chosen by index in ResetToPresetPosition; each is clamped before use.
    /// </summary>
    [SerializeField] private Vector2[] presetPositions;                // 预设位置数组
    
    [Header("重置位置设置")]
    [SerializeField] private bool enableResetAnimation = true;        // 是否启用重置动画
    /// <summary>
    /// With zero or less the coroutine's loop never runs and the panel jumps to the target at once.
    /// </summary>
    [SerializeField] private float resetAnimationDuration = 0.3f;     // 重置动画持续时间
    [SerializeField] private AnimationCurve resetCurve = AnimationCurve.EaseInOut(0, 0, 1, 1); // 重置动画曲线
    /// <summary>
    /// Makes ResetPosition aim at the nearest parent edge instead of originalPosition.
    /// </summary>
    [SerializeField] private bool snapToNearestEdge = false;          // 是否吸附到最近的边缘
    
    private RectTransform rectTransform;
    private Canvas parentCanvas;
    private Vector2 originalPosition;
    /// <summary>
    /// Last pointer point in parent space, replaced on every OnDrag so each delta covers one event
    /// only.
    /// </summary>
    private Vector2 dragStartPosition;
    private bool isDragging = false;
    /// <summary>
    /// Update eases toward this in smooth mode, so every direct placement writes it as well or the
    /// panel would drift back.
    /// </summary>
    private Vector2 targetPosition;
    private Coroutine resetCoroutine;
    private int currentPresetIndex = -1;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        parentCanvas = GetComponentInParent<Canvas>();
        
        // 如果没有指定拖拽手柄，使用自身
        if (dragHandle == null && !dragOnAnyArea)
        {
            dragHandle = rectTransform;
        }
        
        // 记录初始位置
        originalPosition = rectTransform.anchoredPosition;
        // Starting equal to the current position keeps smooth mode from moving the panel on the
        // first frame.
        targetPosition = originalPosition;
    }

    void Update()
    {
        // 平滑移动到目标位置
        if (smoothDrag)
        {
            // Keeps easing after the drag ends, so the panel comes to rest at targetPosition. At
            // smoothSpeed 10 and 60 fps each frame covers about a sixth of the remaining gap.
            rectTransform.anchoredPosition = Vector2.Lerp(
                rectTransform.anchoredPosition, 
                targetPosition, 
                smoothSpeed * Time.deltaTime
            );
        }
    }

    // 开始拖拽
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!enableDrag) return;
        
        // 检查是否可以拖拽
        if (!CanDrag(eventData)) return;

        // 停止重置动画
        if (resetCoroutine != null)
        {
            // The animation writes the position every frame, so it must stop before the pointer
            // takes over.
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }

        // OnDrag acts only while this is set, so a refused begin (disabled, or press outside the
        // handle) blocks the whole gesture.
        isDragging = true;
        
        // 记录拖拽开始位置
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rectTransform.parent as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out dragStartPosition
        );
        
        OnDragStart();
    }

    // 拖拽中
    public void OnDrag(PointerEventData eventData)
    {
        if (!enableDrag || !isDragging) return;

        // 计算新位置
        Vector2 currentLocalPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rectTransform.parent as RectTransform,
            eventData.position,
            eventData.pressEventCamera,
            out currentLocalPoint
        );
        
        // Example: pointer moves from (100,50) to (110,45) in parent space, giving delta (10,-5)
        // added to the position.
        Vector2 delta = currentLocalPoint - dragStartPosition;
        // In smooth mode this adds to targetPosition, not to the lagging displayed position.
        Vector2 newPosition = (smoothDrag ? targetPosition : rectTransform.anchoredPosition) + delta;
        
        // 应用边界限制
        newPosition = ApplyConstraints(newPosition);
        
        // 更新位置
        if (smoothDrag)
        {
            targetPosition = newPosition;
        }
        else
        {
            rectTransform.anchoredPosition = newPosition;
        }
        
        // Because the start point follows the pointer even when the result was clamped, motion
        // pushed against an edge is dropped, and moving back inward moves the panel at once.
        dragStartPosition = currentLocalPoint;
        OnDragging();
    }

    // 结束拖拽
    public void OnEndDrag(PointerEventData eventData)
    {
        // Unlike OnDrag this does not check isDragging, so OnDragEnd also runs for a gesture
        // CanDrag refused.
        if (!enableDrag) return;
        
        isDragging = false;
        
        // 如果不是平滑拖拽，直接应用约束
        if (!smoothDrag)
        {
            // In smooth mode targetPosition was clamped in OnDrag and Update keeps easing to it.
            rectTransform.anchoredPosition = ApplyConstraints(rectTransform.anchoredPosition);
        }
        
        OnDragEnd();
    }

    // 检查是否可以拖拽
    private bool CanDrag(PointerEventData eventData)
    {
        if (dragOnAnyArea) return true;
        
        // With no handle and dragOnAnyArea off, nothing can start a drag.
        if (dragHandle == null) return false;
        
        // 检查是否点击在拖拽手柄区域内
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            dragHandle,
            eventData.position,
            eventData.pressEventCamera,
            out localPoint
        );
        
        // The press point is converted into the handle's own space and tested against its rect.
        return dragHandle.rect.Contains(localPoint);
    }

    // 应用边界约束
    private Vector2 ApplyConstraints(Vector2 position)
    {
        if (!restrictWithinParent && !restrictWithinCanvas) return position;
        
        Vector2 result = position;
        
        // 获取父容器的尺寸
        RectTransform parentRect = rectTransform.parent as RectTransform;
        // A panel whose parent has no RectTransform is never clamped.
        if (parentRect == null) return position;
        
        Vector2 panelSize = rectTransform.rect.size;
        Vector2 parentSize = parentRect.rect.size;
        Vector2 pivot = rectTransform.pivot;
        
        // 计算边界限制
        Vector2 minBounds, maxBounds;
        
        if (restrictWithinParent)
        {
            // 限制在父容器内
            minBounds = Vector2.Scale(panelSize, pivot) + padding;
            // Example: panel 200x100, pivot (0.5,0.5), parent 800x600, no padding gives min
            // (100,50) and max (700,550) from the parent's lower-left corner.
            maxBounds = parentSize - Vector2.Scale(panelSize, Vector2.one - pivot) - padding;
        }
        else if (restrictWithinCanvas && parentCanvas != null)
        {
            // 限制在Canvas内
            Rect canvasRect = parentCanvas.GetComponent<RectTransform>().rect;
            minBounds = Vector2.Scale(panelSize, pivot) + padding;
            // Uses the canvas size for the bounds, while the anchor offset below still comes from
            // the parent size.
            maxBounds = canvasRect.size - Vector2.Scale(panelSize, Vector2.one - pivot) - padding;
        }
        else
        {
            return position;
        }
        
        // The bounds above are measured from the parent's lower-left corner; anchoredPosition is
        // measured from the anchor, so they are shifted by the anchor's place in the parent.
        Vector2 anchorOffset = Vector2.Scale(parentSize, rectTransform.anchorMin);
        // Continuing the example with anchorMin (0.5,0.5): offset (400,300), so x is clamped to
        // [-300,300] and y to [-250,250].
        result.x = Mathf.Clamp(result.x, minBounds.x - anchorOffset.x, maxBounds.x - anchorOffset.x);
        result.y = Mathf.Clamp(result.y, minBounds.y - anchorOffset.y, maxBounds.y - anchorOffset.y);
        
        return result;
    }

    // ==================== 重置位置方法 ====================
    
    /// <summary>
    /// 重置到原始位置（客户端可调用）
    /// </summary>
    /// <param name="useAnimation">是否使用动画</param>
    public void ResetPosition(bool useAnimation = true)
    {
        // 检查对象是否激活
        if (!gameObject.activeInHierarchy)
        {
            // Coroutines can't be started on an inactive object, so the call does nothing at all.
            return;
        }

        // 停止当前的动画
        if (resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }

        // 停止拖拽状态
        isDragging = false;

        Vector2 resetPosition = originalPosition;
        
        // 如果需要吸附到最近边缘
        if (snapToNearestEdge)
        {
            // The nearest edge is found from the current position, not from originalPosition.
            resetPosition = GetNearestEdgePosition();
        }

        // 应用边界约束
        resetPosition = ApplyConstraints(resetPosition);

        // Animation runs only if both the inspector flag and the argument allow it.
        if (enableResetAnimation && useAnimation)
        {
            // 启动动画重置
            resetCoroutine = StartCoroutine(AnimateReset(resetPosition));
        }
        else
        {
            // 直接重置
            rectTransform.anchoredPosition = resetPosition;
            targetPosition = resetPosition;
            OnResetComplete();
        }
    }
    
    /// <summary>
    /// 重置到指定预设位置
    /// </summary>
    /// <param name="presetIndex">预设位置索引</param>
    /// <param name="useAnimation">是否使用动画</param>
    public void ResetToPresetPosition(int presetIndex, bool useAnimation = true)
    {
        // An invalid index logs a warning and leaves position and state untouched.
        if (presetPositions == null || presetIndex < 0 || presetIndex >= presetPositions.Length)
        {
            Debug.LogWarning($"预设位置索引 {presetIndex} 无效！");
            return;
        }

        // 停止当前的动画
        if (resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }

        isDragging = false;
        currentPresetIndex = presetIndex;

        Vector2 presetPosition = ApplyConstraints(presetPositions[presetIndex]);

        if (enableResetAnimation && useAnimation)
        {
            resetCoroutine = StartCoroutine(AnimateReset(presetPosition));
        }
        else
        {
            rectTransform.anchoredPosition = presetPosition;
            targetPosition = presetPosition;
            OnResetComplete();
        }
    }

    /// <summary>
    /// 重置到屏幕中心
    /// </summary>
    public void ResetToCenter()
    {
        RectTransform parentRect = rectTransform.parent as RectTransform;
        if (parentRect != null)
        {
            // The parent's centre, measured from the panel's anchor.
            Vector2 centerPosition = Vector2.Scale(parentRect.rect.size, Vector2.one * 0.5f - rectTransform.anchorMin);
            // Example: parent 800x600 with anchorMin (0,0) gives (400,300); with anchorMin
            // (0.5,0.5) it gives (0,0).
            centerPosition = ApplyConstraints(centerPosition);
            
            // Only the inspector flag decides animation here, and unlike ResetPosition the drag
            // flag and active state are not checked.
            if (enableResetAnimation)
            {
                if (resetCoroutine != null) StopCoroutine(resetCoroutine);
                resetCoroutine = StartCoroutine(AnimateReset(centerPosition));
            }
            else
            {
                rectTransform.anchoredPosition = centerPosition;
                this.targetPosition = centerPosition;
            }
        }
    }

    /// <summary>
    /// 吸附到最近的边缘
    /// </summary>
    public void SnapToNearestEdge()
    {
        Vector2 edgePosition = GetNearestEdgePosition();
        edgePosition = ApplyConstraints(edgePosition);
        
        if (enableResetAnimation)
        {
            if (resetCoroutine != null) StopCoroutine(resetCoroutine);
            resetCoroutine = StartCoroutine(AnimateReset(edgePosition));
        }
        else
        {
            // The non-animated path here skips OnResetComplete.
            rectTransform.anchoredPosition = edgePosition;
            targetPosition = edgePosition;
        }
    }

    /// <summary>
    /// 获取距离最近的边缘位置
    /// </summary>
    private Vector2 GetNearestEdgePosition()
    {
        RectTransform parentRect = rectTransform.parent as RectTransform;
        // Without a RectTransform parent the stored original position is used instead.
        if (parentRect == null) return originalPosition;
        
        // Measured from the parent's lower-left corner, as the edges below are.
        Vector2 anchorOffset = Vector2.Scale(parentRect.rect.size, rectTransform.anchorMin);
        // Shifted into the parent's lower-left frame so it can be compared with 0 and the parent
        // size.
        Vector2 currentPos = rectTransform.anchoredPosition + anchorOffset;
        Vector2 parentSize = parentRect.rect.size;
        Vector2 panelSize = rectTransform.rect.size;
        
        // 计算到各边的距离
        float distToLeft = Mathf.Abs(currentPos.x - panelSize.x * rectTransform.pivot.x);
        float distToRight = Mathf.Abs(parentSize.x - (currentPos.x + panelSize.x * (1 - rectTransform.pivot.x)));
        float distToBottom = Mathf.Abs(parentSize.y - (currentPos.y + panelSize.y * (1 - rectTransform.pivot.y)));
        float distToTop = Mathf.Abs(currentPos.y - panelSize.y * rectTransform.pivot.y);
        
        // 找到最近的边缘
        float minDist = Mathf.Min(distToLeft, distToRight, distToBottom, distToTop);
        
        Vector2 edgePosition = currentPos;
        
        // Each axis moves only if its gap equals the minimum. Example: parent 800x600, panel
        // 200x100, centred pivot, currentPos (150,300): gaps 50, 550, 250, 250, so only x becomes
        // 100 plus padding.x.
        if (Mathf.Approximately(minDist, distToLeft))
        {
            edgePosition.x = panelSize.x * rectTransform.pivot.x + padding.x;
        }
        else if (Mathf.Approximately(minDist, distToRight))
        {
            edgePosition.x = parentSize.x - panelSize.x * (1 - rectTransform.pivot.x) - padding.x;
        }
        
        // The y axis moves as well only when a vertical gap ties the overall minimum.
        if (Mathf.Approximately(minDist, distToTop))
        {
            edgePosition.y = panelSize.y * rectTransform.pivot.y + padding.y;
        }
        else if (Mathf.Approximately(minDist, distToBottom))
        {
            edgePosition.y = parentSize.y - panelSize.y * (1 - rectTransform.pivot.y) - padding.y;
        }
        
        // Converted back to anchored coordinates.
        return edgePosition - anchorOffset;
    }
    
    /// <summary>
    /// 重置动画协程
    /// </summary>
    private IEnumerator AnimateReset(Vector2 targetPos)
    {
        // Starting from the displayed position lets an interrupted move continue from wherever it
        // stopped.
        Vector2 startPos = rectTransform.anchoredPosition;
        float elapsedTime = 0f;
        
        while (elapsedTime < resetAnimationDuration)
        {
            elapsedTime += Time.deltaTime;
            // t may pass 1 on the last frame; at 0.3 seconds and 60 fps the loop runs about 18
            // frames.
            float t = elapsedTime / resetAnimationDuration;
            
            // 使用动画曲线控制插值
            float curveValue = resetCurve.Evaluate(t);
            rectTransform.anchoredPosition = Vector2.Lerp(startPos, targetPos, curveValue);
            
            // 同时更新平滑拖拽的目标位置
            this.targetPosition = rectTransform.anchoredPosition;
            
            yield return null;
        }
        
        // 确保到达目标位置
        rectTransform.anchoredPosition = targetPos;
        this.targetPosition = targetPos;
        resetCoroutine = null;
        
        OnResetComplete();
    }
    
    // 重置完成回调
    private void OnResetComplete()
    {
        Debug.Log($"UI面板已重置到位置：{rectTransform.anchoredPosition}");
    }

    // ==================== 客户端可调用的方法 ====================
    
    /// <summary>
    /// 设置当前位置为新的原始位置
    /// </summary>
    public void SetAsOriginalPosition()
    {
        // targetPosition is not changed, since the panel does not move.
        originalPosition = rectTransform.anchoredPosition;
        Debug.Log($"已设置新的初始位置：{originalPosition}");
    }

    /// <summary>
    /// 检查是否在原始位置
    /// </summary>
    public bool IsAtOriginalPosition()
    {
        // Positions within 0.1 units count as equal.
        return Vector2.Distance(rectTransform.anchoredPosition, originalPosition) < 0.1f;
    }

    /// <summary>
    /// 获取原始位置
    /// </summary>
    public Vector2 GetOriginalPosition()
    {
        return originalPosition;
    }
    
    /// <summary>
    /// 简单重置位置（供其他脚本调用）
    /// </summary>
    public void ResetPosition()
    {
        // A call with no arguments binds to this overload rather than to the one with an optional
        // parameter, and it always animates when the inspector allows.
        ResetPosition(true);
    }
    
    /// <summary>
    /// 直接设置位置
    /// </summary>
    /// <param name="newPosition">新的位置</param>
    public void SetPosition(Vector2 newPosition)
    {
        if (resetCoroutine != null)
        {
            StopCoroutine(resetCoroutine);
            resetCoroutine = null;
        }
        
        // Clamped like every other placement, and any running animation is stopped first so it
        // can't overwrite this.
        newPosition = ApplyConstraints(newPosition);
        rectTransform.anchoredPosition = newPosition;
        targetPosition = newPosition;
    }

    /// <summary>
    /// 设置是否启用拖拽
    /// </summary>
    public void SetDragEnabled(bool enabled)
    {
        // All three drag handlers return early while this is false.
        enableDrag = enabled;
    }

    // ==================== 可重写的事件方法 ====================
    
    // 拖拽开始事件
    protected virtual void OnDragStart()
    {
        // Overridable hook called after a drag begins; the base only logs.
        Debug.Log("开始拖拽");
    }

    // 拖拽中事件
    protected virtual void OnDragging()
    {
    }

    // 拖拽结束事件
    protected virtual void OnDragEnd()
    {
        // Overridable hook called after a drag ends; the base only logs.
        Debug.Log("结束拖拽");
    }
}
