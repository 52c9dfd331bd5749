/*
 * Copies nine transform input fields (scale, position and rotation, each with x, y and z) as text
 * into a shared 粘贴板系统 holder, and writes them back on paste. Pasting then fires each field's
 * onEndEdit with its new text, so listeners that react when typing ends run as if the values had
 * been typed. 复制当前物体 clones this whole GameObject under the same parent, placed directly after the
 * original.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PropEditor.服饰编辑器配置文件1
{
    public class 复制粘贴系统 : MonoBehaviour
    {
        public TMP_InputField 缩放数据x;
        public TMP_InputField 缩放数据y;
        public TMP_InputField 缩放数据z;
        public TMP_InputField 位置数据x;
        public TMP_InputField 位置数据y;
        public TMP_InputField 位置数据z;
        public TMP_InputField 旋转数据x;
        public TMP_InputField 旋转数据y;
        public TMP_InputField 旋转数据z;
        /// <summary>
        /// Shared holder; instances that reference the same one can copy from one row and paste
        /// into another.
        /// </summary>
        public 粘贴板系统 粘贴板;

        public void 复制到粘贴板()
        {
            粘贴板.缩放x = 缩放数据x.text;
            粘贴板.缩放y = 缩放数据y.text;
            粘贴板.缩放z = 缩放数据z.text;
            粘贴板.位置x = 位置数据x.text;
            粘贴板.位置y = 位置数据y.text;
            粘贴板.位置z = 位置数据z.text;
            粘贴板.旋转x = 旋转数据x.text;
            粘贴板.旋转y = 旋转数据y.text;
            粘贴板.旋转z = 旋转数据z.text;
        }

        public void 粘贴数据()
        {
            缩放数据x.text = 粘贴板.缩放x;
            缩放数据y.text = 粘贴板.缩放y;
            缩放数据z.text = 粘贴板.缩放z;
            位置数据x.text = 粘贴板.位置x;
            位置数据y.text = 粘贴板.位置y;
            位置数据z.text = 粘贴板.位置z;
            旋转数据x.text = 粘贴板.旋转x;
            旋转数据y.text = 粘贴板.旋转y;
            旋转数据z.text = 粘贴板.旋转z;

            // All nine texts are set before any event fires, so each listener already sees every
            // field updated.
            缩放数据x.onEndEdit.Invoke(缩放数据x.text);
            缩放数据y.onEndEdit.Invoke(缩放数据y.text);
            缩放数据z.onEndEdit.Invoke(缩放数据z.text);
            位置数据x.onEndEdit.Invoke(位置数据x.text);
            位置数据y.onEndEdit.Invoke(位置数据y.text);
            位置数据z.onEndEdit.Invoke(位置数据z.text);
            旋转数据x.onEndEdit.Invoke(旋转数据x.text);
            旋转数据y.onEndEdit.Invoke(旋转数据y.text);
            旋转数据z.onEndEdit.Invoke(旋转数据z.text);
        }

        public void 复制当前物体()
        {
            GameObject 副本 = Instantiate(gameObject);
            // Passing false keeps the clone's local values rather than its world position, which
            // suits a UI element.
            副本.transform.SetParent(transform.parent, false);
            int 原始索引 = transform.GetSiblingIndex();
            副本.transform.SetSiblingIndex(原始索引 + 1);
            副本.SetActive(gameObject.activeSelf);
            副本.name = gameObject.name + "_副本";

            if (transform.parent != null)
            {
                // Rebuilds the parent's layout immediately so the clone is positioned now rather
                // than on a later layout pass.
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent as RectTransform);
            }
        }
    }
}
