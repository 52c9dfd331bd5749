/*
 * Adds content to the game's content database by writing into its private fields through
 * reflection. Each registration puts an object into one typed dictionary of
 * LandfallContentDatabase, found by field name, and into AssetLoader's non-streamable asset
 * dictionary, then writes the dictionary back. 复制单位 clones a unit blueprint under a new ID and can
 * append it to a faction. 创建派系 builds a faction and also adds its ID to the sorted default hotbar
 * list. Existing IDs are not overwritten: a duplicate is skipped and the object is still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// <summary>
    /// 游戏内游戏物品工具类
    /// </summary>
    public static class 游戏内容工具
    {
        // 访问Landfall容器数据库
        private static LandfallContentDatabase 内容数据库 => ContentDatabase.Instance().LandfallContentDatabase;
        // 访问不是容器提供的资源
        private static AssetLoader 资源加载器 => ContentDatabase.Instance().AssetLoader;
        // 不是容器提供的资源列表
        private static Dictionary<DatabaseID, Object> 非流式资源字典
        {
            // The loader and database are fetched from ContentDatabase.Instance() on every access.
            get
            {
                var field = typeof(AssetLoader).GetField("m_nonStreamableAssets",
                    BindingFlags.NonPublic | BindingFlags.Instance);
                // GetValue returns the loader's own dictionary object, so additions made through
                // it change the loader's data directly.
                return (Dictionary<DatabaseID, Object>)field?.GetValue(资源加载器);
            }
        }

        // 注册参数:需要注册的游戏对象
        // m_unitBases
        public static GameObject 注册单位Base(GameObject 单位基础) =>
            注册游戏对象到数据库(单位基础,
                单位基础.GetComponent<Unit>().Entity.GUID,
                "m_unitBases",
                db => db.GetComponent<Unit>().Entity.GUID);
        // m_weapons
        public static GameObject 注册武器(GameObject 武器对象) => 注册游戏对象到数据库(武器对象,
            武器对象.GetComponent<WeaponItem>().Entity.GUID,
            "m_weapons",
            obj => obj.GetComponent<WeaponItem>().Entity.GUID);
        // m_combatMoves
        public static GameObject 注册能力(GameObject 能力对象) => 注册游戏对象到数据库(能力对象,
            能力对象.GetComponent<Landfall.TABS.UnitEditor.SpecialAbility>().Entity.GUID,
            "m_combatMoves",
            obj => obj.GetComponent<Landfall.TABS.UnitEditor.SpecialAbility>().Entity.GUID);
        // m_projectiles
        public static GameObject 注册投射物(GameObject 投射物对象) => 注册游戏对象到数据库(投射物对象,
            投射物对象.GetComponent<ProjectileEntity>().Entity.GUID,
            "m_projectiles",
            obj => obj.GetComponent<ProjectileEntity>().Entity.GUID);
        // m_characterProps
        public static GameObject 注册道具(GameObject 道具对象) => 注册游戏对象到数据库(道具对象,
            道具对象.GetComponent<PropItem>().Entity.GUID,
            "m_characterProps",
            obj => obj.GetComponent<PropItem>().Entity.GUID);

        private static GameObject 注册游戏对象到数据库(GameObject 游戏对象, DatabaseID 对象ID,
            string 数据库字段名, Func<GameObject, DatabaseID> 获取ID函数)
        {
            // The dictionary is picked by the private field name passed by the public wrappers,
            // such as "m_weapons".
            var 字典 = 获取字典<GameObject>(数据库字段名);
            //安全添加检查
            if (!字典.ContainsKey(对象ID))
            {
                // The object is added to both dictionaries under the same ID. If the ID is already
                // present, nothing is added and the given object is still returned.
                字典.Add(对象ID, 游戏对象);
                非流式资源字典.Add(对象ID, 游戏对象);
                // This writes back the same dictionary instance that was read.
                设置字典值(数据库字段名, 字典);
            }
            return 游戏对象;
        }

        // 通过对象ID从数据库中删除对象
        public static void 从数据库中删除对象(DatabaseID 对象ID, string 数据库字段名)
        {
            var 字典 = 获取字典<GameObject>(数据库字段名);
            // Remove returns false for an unknown ID. Then nothing else is touched and a warning
            // is logged.
            if (字典.Remove(对象ID))
            {
                非流式资源字典.Remove(对象ID);
                设置字典值(数据库字段名, 字典);
                Debug.Log($"成功删除ID为 {对象ID} 的对象");
            }
            else
            {
                Debug.LogWarning($"未找到ID为 {对象ID} 的对象");
            }
        }

        // 获取字典
        private static Dictionary<DatabaseID, T> 获取字典<T>(string 字段名) where T : Object
        {
            var field = typeof(LandfallContentDatabase).GetField(字段名,
                BindingFlags.NonPublic | BindingFlags.Instance);
            
            // The cast requires the field's declared type to be exactly Dictionary<DatabaseID, T>
            // for the T requested.
            return (Dictionary<DatabaseID, T>)field?.GetValue(内容数据库);
        }

        // 获取原版内容
        public static UnitBlueprint 获取原版单位蓝图(DatabaseID id)
        {
            var 字典 = 获取字典<UnitBlueprint>("m_unitBlueprints");
            // Returns null when the ID is not in the blueprint dictionary.
            return 字典.TryGetValue(id, out var blueprint) ? blueprint : null;
        }        
        public static Faction 获取原版派系(DatabaseID id)
        {
            var 字典 = 获取字典<Faction>("m_factions");
            return 字典.TryGetValue(id, out var faction) ? faction : null;
        }

        // 复制单位
        public static UnitBlueprint 复制单位(
            string 名称, UnitBlueprint 源单位蓝图 = null,
            Faction 所属派系 = null,
            Sprite 图标 = null, DatabaseID? 自定义ID = null)
        {
            if (源单位蓝图 == null)
            {
                // Without a source, a fixed built-in blueprint ID is used as the template. If that
                // is not present either, the method returns null.
                源单位蓝图 = 获取原版单位蓝图(new DatabaseID(-1, 1166250463));
            }
            if (源单位蓝图 == null)
            {
                Debug.LogError("无法获取源单位蓝图");
                return null;
            }

            // 新蓝图
            Debug.LogWarning("开始创建蓝图");
            // Instantiate creates a new blueprint object from the source. The ID, names and icon
            // below are then set on that new object.
            UnitBlueprint 新蓝图 = UnityEngine.Object.Instantiate(源单位蓝图);
            // 自定义ID或者新ID
            新蓝图.Entity.GUID = 自定义ID ?? DatabaseID.NewID();
            // 约定名称
            新蓝图.Entity.Name = 名称;
            // The Unity object name is set to the same text as the entity name.
            新蓝图.name = 名称;
            // 内部图标
            if (图标 != null)
            {
                // Without an icon, the copy keeps the icon that came with the source.
                新蓝图.Entity.SpriteIcon = 图标;
            }

            Debug.LogWarning("完成蓝图创建并指定ID");

            // 添加到数据库(源数据库字段`m_unitBlueprints`)
            var 字典 = 获取字典<UnitBlueprint>("m_unitBlueprints");
            // If the ID is already registered, for example a reused custom ID, the blueprint is
            // not added, but it is still returned and still added to the faction.
            if (!字典.ContainsKey(新蓝图.Entity.GUID))
            {
                非流式资源字典.Add(新蓝图.Entity.GUID, 新蓝图);
                字典.Add(新蓝图.Entity.GUID, 新蓝图);
                设置字典值("m_unitBlueprints", 字典);
                Debug.LogWarning("成功添加到数据库");
            }

            // 如果指定派系,添加到派系的单位列表
            if (所属派系 != null && 新蓝图 != null)
            {
                // A null Units array counts as empty. The list is extended and assigned back as a
                // new array.
                var 派系单位 = 所属派系.Units?.ToList() ?? new List<UnitBlueprint>();
                if (!派系单位.Contains(新蓝图))
                {
                    派系单位.Add(新蓝图);
                    所属派系.Units = 派系单位.ToArray();
                }
            }

            return 新蓝图;
        }

        // 创建派系
        public static Faction 创建派系(
            string 名称,
            UnitBlueprint[] 单位列表 = null,
            Sprite 图标 = null,
            int 模组ID = 0, int 派系ID = 0)
        {
            Faction 新派系 = ScriptableObject.CreateInstance<Faction>();
            // Init runs before the ID and names are set.
            新派系.Init();

            // Both values must be non-zero: (5, 0) falls back to DatabaseID.NewID().
            新派系.Entity.GUID = (模组ID != 0 && 派系ID != 0)
                ? new DatabaseID(模组ID, 派系ID)
                : DatabaseID.NewID();

            新派系.Entity.Name = 名称;
            新派系.name = 名称;
            // A null unit list becomes an empty array.
            新派系.Units = 单位列表 ?? System.Array.Empty<UnitBlueprint>();
            新派系.Entity.SpriteIcon = 图标;

            var 派系字典 = 获取字典<Faction>("m_factions");
            if (!派系字典.ContainsKey(新派系.Entity.GUID))
            {
                非流式资源字典.Add(新派系.Entity.GUID, 新派系);
                派系字典.Add(新派系.Entity.GUID, 新派系);

                // The hotbar list is only changed when the faction itself was newly registered.
                var 默认快捷栏派系ID列表 = 获取默认快捷栏派系ID列表();
                if (!默认快捷栏派系ID列表.Contains(新派系.Entity.GUID))
                {
                    默认快捷栏派系ID列表.Add(新派系.Entity.GUID);
                    // The faction is already in 派系字典 at this point, so its own index takes part in
                    // the sort.
                    排序并设置默认快捷栏列表(默认快捷栏派系ID列表, 派系字典);
                }

                设置字典值("m_factions", 派系字典);
            }

            return 新派系;
        }
        
        // 获取指定名称的字段值
        private static List<DatabaseID> 获取默认快捷栏派系ID列表() =>
            (List<DatabaseID>)typeof(LandfallContentDatabase)
                .GetField("m_defaultHotbarFactionIds",
                    BindingFlags.NonPublic | BindingFlags.Instance)
                ?.GetValue(内容数据库);

        // 设置指定名称的字段值
        private static void 设置字典值<T>(string 字段名, Dictionary<DatabaseID, T> 字典)
            where T : Object
        {
            typeof(LandfallContentDatabase).GetField(字段名,
                    BindingFlags.NonPublic | BindingFlags.Instance)?
                .SetValue(内容数据库, 字典);
        }

        // 排序默认快捷栏派系ID列表并设置
        private static void 排序并设置默认快捷栏列表(List<DatabaseID> 列表, Dictionary<DatabaseID, Faction> 派系字典)
        {
            // Sorts by faction.index. IDs with no faction in the dictionary get int.MaxValue and
            // go last, and OrderBy keeps the insertion order among equal keys.
            var 排序后列表 = 列表.OrderBy(id => 派系字典.TryGetValue(id, out var faction) ? faction.index : int.MaxValue)
                .ToList();
            // A new sorted list instance replaces the field's previous list.
            typeof(LandfallContentDatabase).GetField("m_defaultHotbarFactionIds",
                    BindingFlags.NonPublic | BindingFlags.Instance)?
                .SetValue(内容数据库, 排序后列表);
        }
    }
}
