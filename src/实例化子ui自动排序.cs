/*
 * Adds copies of a prefab under a container and removes them again, keeping one chosen child (the
 * plus button) as the container's last sibling. Each add or clear moves that child back to the
 * end, so new copies always sit before it.
 */
using UnityEngine;

/// <summary>
/// 实例化子ui自动排序
/// 用于自动在父级下排列子物体，确保新实例化的物体排在加号按钮之前，加号按钮始终在最后
/// </summary>
public class 实例化子ui自动排序 : MonoBehaviour
{
    [Header("UI引用")]
    public GameObject 实例化ui;  // 预制体引用
    public Transform 自动排列到最后;  // 加号按钮Transform
    public Transform 父级;  // 父级容器
    
    void Start()
    {
        // 初始化时确保加号按钮在最后
        if (自动排列到最后 != null && 父级 != null)
        {
            自动排列到最后.SetAsLastSibling();
        }
    }
    
    // 实例化数据UI（客户端可调用）
    public void 实例化数据UI()
    {
        if (实例化ui == null)
        {
            Debug.LogError("实例化ui预制体未赋值！");
            return;
        }
        
        if (父级 == null)
        {
            Debug.LogError("父级容器未赋值！");
            return;
        }
        
        if (自动排列到最后 == null)
        {
            Debug.LogError("自动排列到最后（加号按钮）未赋值！");
            return;
        }
        
        // 实例化预制体
        GameObject 新实例 = Instantiate(实例化ui, 父级);
        // The copy is activated, so the prefab may be stored inactive.
        新实例.SetActive(true);
        
        // 设置实例的父级
        新实例.transform.SetParent(父级, false);
        
        // 关键：重新排列子物体，确保加号按钮始终在最后
        自动排列到最后.SetAsLastSibling();
      
        Debug.Log("已实例化数据UI，当前子物体数量：" + 父级.childCount + "，加号已在最后");
    }
    
    // 清空所有数据UI（客户端可调用）
    public void 清空所有数据UI()
    {
        if (父级 == null) return;
        
        // 从后向前遍历删除，避免索引问题
        for (int i = 父级.childCount - 1; i >= 0; i--)
        {
            Transform child = 父级.GetChild(i);
            
            // 跳过加号按钮
            if (child == 自动排列到最后)
                continue;
            
            // Destroy takes effect at frame end, so childCount still counts these children during
            // this frame.
            Destroy(child.gameObject);
        }
        
        // 确保加号按钮仍在最后
        if (自动排列到最后 != null)
        {
            自动排列到最后.SetAsLastSibling();
        }
        
        Debug.Log("已清空所有数据UI");
    }
}
