/*
 * Looks up built-in game objects by ID in the content database's private tables, read through
 * reflection since they are not public. A table is chosen by its field name, such as m_weapons,
 * and the lookup yields null when the table or the ID is absent.
 */
using System.Collections.Generic;
using System.Reflection;
using DM;
using Landfall.BuildingGame;
using Landfall.TABS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Font = UnityEngine.Font;
using Object = UnityEngine.Object;

namespace PropEditor.物品添加类
{
    // 游戏物品获取
    public static class 获取工具
    {
        // 访问Landfall容器数据库
        private static LandfallContentDatabase 内容数据库 => ContentDatabase.Instance().LandfallContentDatabase;

        // 访问不是容器提供的资源
        // m_nonStreamableAssets
        private static AssetLoader 资源加载器 => ContentDatabase.Instance().AssetLoader;

        // 不是容器提供的资源列表
        private static Dictionary<DatabaseID, Object> 非流式资源字典
        {
            get
            {
                var field = typeof(AssetLoader).GetField("m_nonStreamableAssets",
                    BindingFlags.NonPublic | BindingFlags.Instance);
                return (Dictionary<DatabaseID, Object>)field?.GetValue(资源加载器);
            }
        }

        // 获取字典
        private static Dictionary<DatabaseID, T> 获取字典<T>(string 字段名) where T : Object
        {
            // Only non-public instance fields of LandfallContentDatabase are searched, so a public
            // or static field name is not found and gives null.
            var field = typeof(LandfallContentDatabase).GetField(字段名,
                BindingFlags.NonPublic | BindingFlags.Instance);
            // The cast throws if the field holds a dictionary whose value type is not T.
            return (Dictionary<DatabaseID, T>)field?.GetValue(内容数据库);
        }

        // 获取原版内容
        public static GameObject 获取原版内容游戏物品(string 字典名, DatabaseID id)
        {
            var 字典 = 获取字典<GameObject>(字典名);
            // A missing table or ID gives null, as the TryGetValue lookups used elsewhere.
            return 字典 != null && 字典.TryGetValue(id, out GameObject 物品) ? 物品 : null;
        }
    }
}
