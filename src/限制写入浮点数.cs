/*
 * Normalises a TMP input field when editing ends. Text is parsed with a comma or dot as decimal
 * mark, clamped to the configured range and written back with a fixed number of decimals. Text
 * that can't be parsed becomes 0.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

public class 限制写入浮点数 : MonoBehaviour
{
    // 引用TMP输入框
    public TMP_InputField inputField;

    [Header("限制设置")]
    public int maxDecimalPlaces = 2; // 最大小数位数（默认2，小于0时不限制）
    public float minValue = -9999f; // 最小取值
    public float maxValue = 9999f;  // 最大取值

    private void Start()
    {
        // 自动获取本地挂载的输入框（若手动关联则无需自动获取）
        if (inputField == null)
        {
            inputField = GetComponent<TMP_InputField>();
        }

        // 绑定编辑结束事件：结束输入时强制校验
        inputField.onEndEdit.AddListener(OnEndEdit);
    }

    // 输入结束后的处理逻辑
    private void OnEndEdit(string inputText)
    {
        // 1. 尝试将输入框文字转为浮点数（兼容逗号/点作为小数点）
        if (!TryParseFloat(inputText, out float parsedValue))
        {
            // 非数字输入：恢复为0
            inputField.text = "0";
            Debug.LogWarning("输入无效，已重置为0");
            return;
        }

        // 2. 限制数值范围
        parsedValue = Mathf.Clamp(parsedValue, minValue, maxValue);

        // 3. 格式化为指定小数位数
        string formattedValue = parsedValue.ToString(CultureInfo.InvariantCulture);
        if (maxDecimalPlaces >= 0)
        {
            // With the defaults, "3,5" becomes "3.50" and "12000" is clamped to "9999.00"; a
            // negative maxDecimalPlaces keeps the plain invariant form.
            formattedValue = parsedValue.ToString($"F{maxDecimalPlaces}", CultureInfo.InvariantCulture);
        }

        // 4. 重新赋值回输入框  
        if (inputField.text != formattedValue)
            inputField.SetTextWithoutNotify(formattedValue);
    }

    // 兼容逗号/点的小数点，转换为浮点数
    private bool TryParseFloat(string s, out float result)
    {
        // 1. 替换逗号为点（兼容不同地区小数点习惯）
        string normalizedStr = s.Replace(',', '.');

        // 2. 使用InvariantCulture格式解析（避免地区差异导致解析失败）
        return float.TryParse(normalizedStr, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
    }

    // 辅助方法：获取输入框最终的浮点数值（外部可调用）

    public float GetFloatValue()
    {
        // Uses the same parse and clamp but no rounding, and returns 0 for text that can't be
        // parsed. A comma is always read as a decimal mark, so "1,000" reads as 1, not 1000.
        if (TryParseFloat(inputField.text, out float value))
        {
            return Mathf.Clamp(value, minValue, maxValue);
        }
        return 0f;
    }
}
