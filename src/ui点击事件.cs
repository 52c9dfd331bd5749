/*
 * Turns pointer down, up and click events on a UI element into single-click, double-click or
 * long-press events, according to the selected mode. Down and up events drive the long-press state
 * (isPointerDown, pressTimer, longPressTriggered), which Update advances each frame, while
 * OnPointerClick routes to the single-click or double-click handler. A recognised gesture plays
 * its optional sound, may tint a cached Image or SpriteRenderer, and invokes the matching
 * UnityEvent. ResetState clears the shared timers, flags and repeat coroutine, and SetClickMode
 * runs it on every mode change.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;


/// <summary>
/// 通用UI点击事件 - 支持单击、双击、长按三种模式
/// </summary>
public class ui点击事件 :
    MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [Header("点击事件设置")]
    [SerializeField] private ClickMode clickMode = ClickMode.SingleClick; // 点击模式 - 单击、双击、长按
    
    [Header("双击设置")]
    [SerializeField] private float doubleClickTime = 0.3f;  // 双击判定时间
    
    [Header("长按设置")]
    [SerializeField] private float longPressTime = 0.8f;    // 长按判定时间
    [SerializeField] private bool triggerLongPressOnUp = false; // 是否在松开时触发长按
    [SerializeField] private bool continuousLongPress = false;  // 是否持续触发长按
    /// <summary>
    /// The first OnLongPress comes from TriggerLongPress itself; this interval is the wait before
    /// each repeat. With 0.1, extra calls come about 0.1 and 0.2 seconds after the trigger while
    /// the pointer stays down.
    /// </summary>
    [SerializeField] private float continuousInterval = 0.1f;   // 持续触发间隔
    
    [Header("视觉反馈")]
    [SerializeField] private bool provideVisualFeedback = true; // 是否提供视觉反馈
    [SerializeField] private Color normalColor = Color.white;
    [SerializeField] private Color pressColor = new Color(0.8f, 0.8f, 0.8f, 1f);
    [SerializeField] private Color longPressColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    
    [Header("音效反馈（可选）")]
    [SerializeField] private AudioClip clickSound;          // 单击音效
    [SerializeField] private AudioClip doubleClickSound;    // 双击音效
    [SerializeField] private AudioClip longPressSound;      // 长按音效
    [SerializeField] private AudioSource audioSource;       // 音频源

    [Header("事件响应")]
    public UnityEvent OnSingleClick;               // 单击事件
    public UnityEvent OnDoubleClick;               // 双击事件
    public UnityEvent OnLongPress;                 // 长按事件
    public UnityEvent OnLongPressStart;            // 长按开始事件
    public UnityEvent OnLongPressEnd;              // 长按结束事件
    
    // 内部变量
    private float clickTimer = 0f;           // 点击计时器
    private float pressTimer = 0f;           // 按下计时器
    private bool isPointerDown = false;      // 是否按下
    private bool longPressTriggered = false; // 长按是否已触发
    private int clickCount = 0;              // 点击次数
    
    // 组件引用
    private Image cachedImage;
    private SpriteRenderer cachedSprite;
    /// <summary>
    /// Kept so that a new long press or ResetState can stop the repeat loop before another one
    /// starts.
    /// </summary>
    private Coroutine continuousLongPressCoroutine;
    
    private void Start()
    {
        // 缓存组件以提高性能
        if (provideVisualFeedback)
        {
            cachedImage = GetComponent<Image>();
            if (cachedImage == null)
            {
                // The SpriteRenderer fallback is looked up only when there is no Image; SetColor
                // does nothing if neither exists.
                cachedSprite = GetComponent<SpriteRenderer>();
            }
        }
        
        // 如果需要音频但没有音频源，自动添加一个
        if (audioSource == null && (clickSound != null || doubleClickSound != null || longPressSound != null))
        {
            // An AudioSource already on the object is reused before a new one is added.
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }
        }
        
        // With provideVisualFeedback off nothing was cached, so this call changes no colour.
        ResetColor();
    }
    
    private void Update()
    {
        // 更新点击计时器
        if (clickTimer > 0)
        {
            // Once clickTimer runs out, a lone first click of a double-click is forgotten.
            clickTimer -= Time.deltaTime;
            if (clickTimer <= 0)
            {
                // 计时器结束，重置点击计数
                clickCount = 0;
            }
        }
        
        // 更新长按计时
        if (isPointerDown && !longPressTriggered && clickMode == ClickMode.LongPress)
        {
            // pressTimer stops growing once the long press has fired, because the guard above
            // checks longPressTriggered.
            pressTimer += Time.deltaTime;
            
            // With triggerLongPressOnUp the long press fires on release instead.
            if (pressTimer >= longPressTime && !triggerLongPressOnUp)
            {
                TriggerLongPress();
            }
        }
    }
    
    #region 事件处理
    
    public void OnPointerDown(PointerEventData eventData)
    {
        // Down and up do nothing in the other modes, so those modes show no press colour.
        if (clickMode == ClickMode.LongPress)
        {
            // Every press starts the long-press state afresh. The values are left alone on release
            // because Unity raises OnPointerClick after OnPointerUp, and the click branch still
            // reads them.
            isPointerDown = true;
            pressTimer = 0f;
            longPressTriggered = false;
            
            if (provideVisualFeedback)
            {
                SetColor(pressColor);
            }
        }
    }
    
    public void OnPointerUp(PointerEventData eventData)
    {
        if (clickMode == ClickMode.LongPress)
        {
            isPointerDown = false;
            
            // 如果配置为松开时触发，且已达到长按时间
            if (triggerLongPressOnUp && pressTimer >= longPressTime && !longPressTriggered)
            {
                TriggerLongPress();
            }
            
            // 如果长按已触发，调用长按结束事件
            if (longPressTriggered)
            {
                // Fires only when a long press went off during this press, whether from Update or
                // from the release check just above.
                OnLongPressEnd?.Invoke();
            }
            
            // 长按状态保留到下次按下时重置，供随后的点击判定使用
            
            if (provideVisualFeedback)
            {
                ResetColor();
            }
        }
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        switch (clickMode)
        {
            case ClickMode.SingleClick:
                HandleSingleClick();
                break;
                
            case ClickMode.DoubleClick:
                HandleDoubleClick();
                break;
                
            case ClickMode.LongPress:
                // 长按模式下，如果没有触发长按，则视为单击
                if (!longPressTriggered && pressTimer < longPressTime)
                {
                    HandleSingleClick();
                }
                break;
        }
    }
    
    #endregion
    
    #region 点击处理

    private void HandleSingleClick()
    {
        PlaySound(clickSound);
        StartCoroutine(ClickFeedback());
        OnSingleClick?.Invoke();
        
        // 输出日志
        Debug.Log($"[ui点击事件] {gameObject.name} 被单击");
    }
    
    private void HandleDoubleClick()
    {
        // Example with doubleClickTime 0.3: a click at 0 s sets the count to 1 and the timer to
        // 0.3. A click at 0.2 s makes the count 2 and fires. A click at 0.4 s instead lands after
        // Update has zeroed the count, so it opens a new window.
        clickCount++;
        
        // The first click only arms the timer; a second click within doubleClickTime fires. Clicks
        // after the timer ends restart the count at one.
        if (clickCount == 1)
        {
            // 第一次点击，启动计时器
            clickTimer = doubleClickTime;
        }
        else if (clickCount >= 2)
        {
            PlaySound(doubleClickSound);
            StartCoroutine(DoubleClickFeedback());
            OnDoubleClick?.Invoke();
            
            // 输出日志
            Debug.Log($"[ui点击事件] {gameObject.name} 被双击");
            
            // 重置计数和计时器
            clickCount = 0;
            clickTimer = 0;
        }
    }
    
    private void TriggerLongPress()
    {
        // Keeps a single press from firing twice when both Update and OnPointerUp could reach this
        // call.
        if (longPressTriggered) return;
        
        longPressTriggered = true;
        PlaySound(longPressSound);
        
        if (provideVisualFeedback)
        {
            SetColor(longPressColor);
        }
        
        // OnLongPress and OnLongPressStart fire together here; in continuous mode only OnLongPress
        // repeats.
        OnLongPress?.Invoke();
        OnLongPressStart?.Invoke();
        
        // 输出日志
        Debug.Log($"[ui点击事件] {gameObject.name} 被长按");
        
        // 如果是持续触发模式
        if (continuousLongPress)
        {
            if (continuousLongPressCoroutine != null)
            {
                StopCoroutine(continuousLongPressCoroutine);
            }
            continuousLongPressCoroutine = StartCoroutine(ContinuousLongPress());
        }
    }
    
    #endregion
    
    #region 协程
    
    private System.Collections.IEnumerator ContinuousLongPress()
    {
        // The loop ends after the next wait once the pointer is released; ResetState also stops
        // it.
        yield return new WaitForSeconds(continuousInterval);
        // Release clears isPointerDown and ResetState clears longPressTriggered. Either one ends
        // the loop after the current wait.
        while (isPointerDown && longPressTriggered)
        {
            OnLongPress?.Invoke();
            yield return new WaitForSeconds(continuousInterval);
        }
        continuousLongPressCoroutine = null;
    }
    
    private System.Collections.IEnumerator ClickFeedback()
    {
        if (!provideVisualFeedback) yield break;
        
        SetColor(new Color(0.7f, 0.7f, 0.7f, 1f));
        yield return new WaitForSeconds(0.1f);
        // normalColor, not the current colour: a second click during the flash would keep the grey.
        ResetColor();
    }
    
    private System.Collections.IEnumerator DoubleClickFeedback()
    {
        if (!provideVisualFeedback) yield break;
        
        // Restores the colour read before the flash, so the long-press or press tint shown at that
        // moment comes back. ClickFeedback returns to normalColor instead.
        Color originalColor = GetCurrentColor();
        SetColor(new Color(0.5f, 0.8f, 0.5f, 1f));
        yield return new WaitForSeconds(0.15f);
        SetColor(originalColor);
    }
    
    #endregion
    
    #region 视觉反馈
    
    private void PlaySound(AudioClip clip)
    {
        if (clip != null && audioSource != null)
        {
            audioSource.PlayOneShot(clip);
        }
    }
    
    private void SetColor(Color color)
    {
        // Prefers the Image over the SpriteRenderer, matching the lookup order in Start. Only one
        // of them is ever cached.
        if (cachedImage != null)
        {
            cachedImage.color = color;
        }
        else if (cachedSprite != null)
        {
            cachedSprite.color = color;
        }
    }
    
    private void ResetColor()
    {
        SetColor(normalColor);
    }
    
    private Color GetCurrentColor()
    {
        if (cachedImage != null)
        {
            return cachedImage.color;
        }
        else if (cachedSprite != null)
        {
            return cachedSprite.color;
        }
        // When neither renderer is cached, DoubleClickFeedback reads normalColor and restores it,
        // which has no visible effect.
        return normalColor;
    }
    
    #endregion

    #region 公共方法
    
    /// <summary>
    /// 设置点击模式
    /// </summary>
    public void SetClickMode(ClickMode mode)
    {
        clickMode = mode;
        // Clearing state here stops a press, a pending double-click window or a repeat loop from
        // the old mode from carrying into the new one.
        ResetState();
    }
    
    /// <summary>
    /// 重置状态
    /// </summary>
    private void ResetState()
    {
        isPointerDown = false;
        longPressTriggered = false;
        pressTimer = 0f;
        clickCount = 0;
        clickTimer = 0f;
        
        if (continuousLongPressCoroutine != null)
        {
            StopCoroutine(continuousLongPressCoroutine);
            continuousLongPressCoroutine = null;
        }
        
        // Also restores normalColor, so a press or long-press tint does not stay after a mode
        // change.
        ResetColor();
    }
    
    /// <summary>
    /// 设置长按时间
    /// </summary>
    public void SetLongPressTime(float time)
    {
        // Both setters floor the time at 0.1 seconds, so a zero or negative input cannot make
        // every press count at once.
        longPressTime = Mathf.Max(0.1f, time);
    }
    
    /// <summary>
    /// 设置双击时间
    /// </summary>
    public void SetDoubleClickTime(float time)
    {
        doubleClickTime = Mathf.Max(0.1f, time);
    }
    #endregion
}
