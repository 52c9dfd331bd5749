/*
 * Moves a target Transform to the body-part marker chosen in a TMP dropdown. Start snaps it to the
 * marker of the first option, and each later selection eases it there over several frames. Only
 * one movement coroutine runs at a time.
 */
using System.Collections;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class 菜单切换更改位置 : MonoBehaviour
{
    // 位置更改协程变量
    [SerializeField] private float 移动速度 = 5f; // 可调整的移动速度
    private Coroutine 正在协程 = null; // 协程引用
    public Transform 位置更改目标;
    public TMP_Dropdown myDropdown;
    //目标位置
    public Transform 头部;
    public Transform 躯干;
    public Transform 臀部;
    public Transform 大臂;
    public Transform 小臂;
    public Transform 大腿;
    public Transform 小腿;
    private void Start()
    {

        // 1. 自动关联Dropdown（如果未在Inspector中手动设置）
        if (myDropdown == null)
        {
            myDropdown = GetComponent<TMP_Dropdown>();
        }

        // 2. 绑定Dropdown的值改变事件（用于响应选项变化）
        myDropdown.onValueChanged.AddListener(OnDropdownValueChanged);

        // Uses the text of option 0, not the dropdown's current value, and is skipped when the
        // list is empty or the text matches no marker.
        if (位置更改目标 != null && myDropdown.options.Count > 0)
        {
            // 获取初始选项的文本
            string initialText = myDropdown.options[0].text;
            // 获取对应位置
            Transform initialPosition = 根据文本获取位置(initialText);
            if (initialPosition != null)
            {
                位置更改目标.position = initialPosition.position;

            }

        }
    }
    private void OnDropdownValueChanged(int selectedIndex)
    {
        // 获取用户选择的选项文本
        string selectedText = myDropdown.options[selectedIndex].text;
        // 根据文本获取目标位置
        Transform targetPosition = 根据文本获取位置(selectedText);

        if (targetPosition != null && 位置更改目标 != null)
        {
            // 如果已有正在执行的协程，先停止它
            if (正在协程 != null)
            {
                // Stopping the running move first means a new choice restarts from wherever the
                // target currently is, since the start point is read when the coroutine begins.
                StopCoroutine(正在协程);
                正在协程 = null;
            }

            // 启动新协程：平滑移动到目标位置
            正在协程 = StartCoroutine(平滑移动到位置(targetPosition));

        }
    }

    // 根据文本匹配对应的Transform组件
    private Transform 根据文本获取位置(string text)
    {
        // Matches on the exact option text, case included; unmatched text logs a warning and
        // returns null, so callers leave the target where it is.
        switch (text)
        {
            case "Neck":
                return 头部;
            case "Body":
                return 躯干;
            case "Hips":
                return 臀部;
            case "Arm":
                return 大臂;
            case "Forearm":
                return 小臂;
            case "Thigh":
                return 大腿;
            case "Leg":
                return 小腿;
            default:
                // 未匹配到文本时不修改位置
                Debug.LogWarning($"未找到对应的部位: {text}");
                return null;
        }
    }

    /// 平滑移动到目标物体位置
    private IEnumerator 平滑移动到位置(Transform 目标位置)
    {
        // 防护：目标为空时直接退出
        if (位置更改目标 == null || 目标位置 == null)
        {
            正在协程 = null;
            yield break;
        }

        // Both ends are sampled once, so a marker that moves during the transition is not
        // followed.
        Vector3 起始位置 = 位置更改目标.position;
        Vector3 终点位置 = 目标位置.position;
        float 移动进度 = 0f;

        // 核心移动循环（基于进度插值）
        while (移动进度 < 1f)
        {
            // 累加进度（按速度+时间）
            移动进度 += Time.deltaTime * 移动速度;
            // At the default speed of 5, progress reaches 1 once deltaTime sums to 0.2, so a move
            // takes about 0.2 seconds.
            移动进度 = Mathf.Min(移动进度, 1f); // 防止超过1

            // 执行移动（带缓入缓出效果）
            float 平滑进度 = Mathf.SmoothStep(0f, 1f, 移动进度);
            // SmoothStep eases in and out: progress 0.5 stays 0.5, while 0.25 becomes about 0.16.
            位置更改目标.position = Vector3.Lerp(起始位置, 终点位置, 平滑进度);

            yield return null; // 等待下一帧
        }

        // 收尾：确保位置100%精准
        位置更改目标.position = 终点位置;
        正在协程 = null; // 标记协程结束
    }


}
