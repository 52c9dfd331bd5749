/*
 * Holds the last copied scale, position and rotation components as raw strings, all starting
 * empty, for 复制粘贴系统 to write and read.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PropEditor.服饰编辑器配置文件1
{
    
    public class 粘贴板系统 : MonoBehaviour
    {
        public string 缩放x = "";
        public string 缩放y = "";
        public string 缩放z = "";
        public string 位置x = "";
        public string 位置y = "";
        public string 位置z = "";
        public string 旋转x = "";
        public string 旋转y = "";
        public string 旋转z = "";
    }
}
