/*
 * Copies game objects into a hidden, inactive holder object, stamps each copy with a database ID
 * taken from a running counter, and passes it to the matching registration call in 游戏内容工具. It also
 * merges unit blueprints into a faction's unit list, with optional de-duplication and sorting by
 * cost. It edits blueprint sound and rider settings through reflection-based member access.
 * 注册创建游戏对象自动id分配 depends on 懒得发字典添加物品类.Instance, which creates the holder on first use. Most sound
 * and rider writes go through SetField, so failures are logged and reported as false instead of
 * thrown.
 */
using System.Reflection;
using Landfall.TABS;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PropEditor.物品添加类
{
    /// <summary>
    /// Static helpers that share the MYmodid counter; each successful branch of the registration
    /// method uses up one value from it.
    /// </summary>
    public static class 便携添加工具
    {
        // 类型枚举
        public enum 对象类
        {
            单位模型,
            武器,
            技能,
            服饰,
            抛射物
        }

        /// <summary>
        /// Next ID number used by 注册创建游戏对象自动id分配; it is incremented after each registration, so two
        /// objects registered in a row get consecutive numbers, e.g. 228472303 then 228472304.
        /// </summary>
        public static int MYmodid = 228472303;
        public static int MYmodunitid = 62847203;

        /// <summary>
        /// Each branch builds the copy with a DatabaseID whose second part is the current MYmodid,
        /// passes it to the registration call for that category, then advances the counter. A 类型
        /// that matches no branch returns null and leaves the counter unchanged. The default
        /// category is 技能.
        /// </summary>
        public static GameObject 注册创建游戏对象自动id分配(GameObject 对象, 对象类 类型 = 对象类.技能)
        {
            if (类型 == 对象类.技能)
            {
                GameObject 添加后的对象 = 游戏内容工具.注册能力(懒得发字典添加物品类.Instance.创建物品(对象.name, 对象, new DatabaseID(-3, MYmodid)));

                // Advancing after the copy is created means the next call gets a fresh number
                // instead of reusing this one.
                MYmodid++;
                return 添加后的对象;
            }
            else if (类型 == 对象类.服饰)
            {
                GameObject 添加后的对象 =游戏内容工具.注册道具(懒得发字典添加物品类.Instance.创建物品(对象.name, 对象, new DatabaseID(-3, MYmodid)));

                MYmodid++;

                return 添加后的对象;

            }
            else if (类型 == 对象类.抛射物)
            {
                GameObject 添加后的对象 = 游戏内容工具.注册投射物(懒得发字典添加物品类.Instance.创建物品(对象.name, 对象, new DatabaseID(-3, MYmodid)));

                MYmodid++;

                return 添加后的对象;
            }
            else if (类型 == 对象类.单位模型)
            {
                GameObject 添加后的对象 = 游戏内容工具.注册单位Base(懒得发字典添加物品类.Instance.创建物品(对象.name, 对象, new DatabaseID(-3, MYmodid)));

                MYmodid++;

                return 添加后的对象;
            }
            else if (类型 == 对象类.武器)
            {
                GameObject 添加后的对象 = 游戏内容工具.注册武器(懒得发字典添加物品类.Instance.创建物品(对象.name, 对象, new DatabaseID(-3, MYmodid)));

                MYmodid++;

                return 添加后的对象;
            }

            else return null;
        }

        /// <summary>
        /// 将指定数组中的所有单位添加到指定派系
        /// </summary>
        /// <param name="指定的所有单位">要添加的单位数组</param>
        /// <param name="指定派系">目标派系</param>
        /// <param name="自动排序">是否按花费自动排序</param>
        /// <param name="去重">是否去除重复单位（基于唯一ID）</param>
        public static void 添加单位到指定派系(UnitBlueprint[] 指定的所有单位,
                                       Faction 指定派系,
                                       bool 自动排序 = false,
                                       bool 去重 = false)
        {
            // A null or empty array returns before the faction is touched, so its Units array is
            // left as it was.
            if (指定的所有单位 == null || 指定的所有单位.Length == 0)
                return;

            List<UnitBlueprint> finalList = new List<UnitBlueprint>();

            // 1. 保留原有单位（如果存在）
            if (指定派系.Units != null)
            {
                // Existing units go in first, so when de-duplicating, an existing unit wins over a
                // new one with the same GUID.
                finalList.AddRange(指定派系.Units);
            }

            // 2. 加入新单位
            finalList.AddRange(指定的所有单位);

            // 3. 去重（基于唯一ID）
            if (去重)
            {
                // Null blueprints and blueprints without an Entity are dropped only on this path;
                // without 去重 they pass through to the faction. Example: existing [A], new [B, A]
                // gives [A, B].
                finalList = finalList
                    .Where(unit => unit?.Entity != null)  // 防止空引用
                    .GroupBy(unit => unit.Entity.GUID)    // 按唯一ID分组
                    .Select(group => group.First())        // 每组取第一个
                    .ToList();
            }

            // 4. 排序（按花费从小到大）
            if (自动排序)
            {
                // Sorts ascending by GetUnitCost(true). List.Sort is not stable, so units of equal
                // cost may come out in any relative order. Example: costs [300, 100, 200] become
                // [100, 200, 300].
                finalList.Sort((unit1, unit2) =>
                {
                    // 获取两个单位的花费
                    int cost1 = unit1.GetUnitCost(true);
                    int cost2 = unit2.GetUnitCost(true);

                    // 比较花费
                    return cost1.CompareTo(cost2);
                });
            }

            // 将排序后的结果赋值给派系
            指定派系.Units = finalList.ToArray();
        }

        /// <summary>
        /// 添加单个单位（重载版本）
        /// </summary>
        /// <param name="指定单位">要添加的单位</param>
        /// <param name="指定派系">目标派系</param>
        /// <param name="自动排序">是否自动排序</param>
        /// <param name="去重">是否去重</param>
        public static void 添加单位到指定派系(UnitBlueprint 指定单位,
                                       Faction 指定派系,
                                       bool 自动排序 = false,
                                       bool 去重 = false)
        {
            // A null unit is ignored instead of being wrapped into a one-element array.
            if (指定单位 == null)
                return;

            // 转换为数组并调用主方法
            添加单位到指定派系(new UnitBlueprint[] { 指定单位 }, 指定派系, 自动排序, 去重);
        }

        /// <summary>
        /// Thin wrapper; the bool from SetUnitSounds is discarded, so a failed write shows up only
        /// in the log.
        /// </summary>
        public static void 设置单位蓝图声音(UnitBlueprint 此单位, 
            string 单位声音, 
            string 单位阵亡声音, 
            float 音调, 
            string 单位脚步声音)
        {
            此单位.SetUnitSounds(单位声音, 单位阵亡声音, 音调, 单位脚步声音);
        }

        /// <summary>
        /// Passing null or an empty array here turns off the custom rider and clears Riders, as
        /// SetRiders does.
        /// </summary>
        public static void 设置单位蓝图骑手(UnitBlueprint 此单位, UnitBlueprint[] 骑手组)
        {
            此单位.SetRiders(骑手组);
        }
    }
    /// <summary>
    /// Extension methods that read and write UnitBlueprint members by name through reflection,
    /// covering both public and non-public instance members.
    /// </summary>
    public static class UnitBlueprintExtensions
    {
        
        /// <summary>
        /// Looks for an instance field first and falls back to a writable property of the same
        /// name. A value whose type is not assignable is run through Convert.ChangeType, e.g. int 2
        /// becomes 2f for a float member; null is passed on unchanged. Returns false and logs for a
        /// null blueprint, a missing member, or any exception from conversion or assignment.
        /// </summary>
        public static bool SetField(this UnitBlueprint blueprint, string fieldName, object value)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[SetField] 兵种蓝图为空");
                return false;
            }

            var field = typeof(UnitBlueprint).GetField(
                fieldName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (field == null)
            {
                var property = typeof(UnitBlueprint).GetProperty(
                    fieldName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                // A read-only property falls through to the "does not exist" error below.
                if (property != null && property.CanWrite)
                {
                    try
                    {
                        if (value != null && !property.PropertyType.IsAssignableFrom(value.GetType()))
                        {
                            value = Convert.ChangeType(value, property.PropertyType);
                        }
                        property.SetValue(blueprint, value);
                        return true;
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogError($"[SetField] 设置属性 '{fieldName}' 失败: {ex.Message}");
                        return false;
                    }
                }

                UnityEngine.Debug.LogError($"[SetField] 字段/属性 '{fieldName}' 不存在");
                return false;
            }

            try
            {
                if (value != null && !field.FieldType.IsAssignableFrom(value.GetType()))
                {
                    value = Convert.ChangeType(value, field.FieldType);
                }
                field.SetValue(blueprint, value);
                return true;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError($"[SetField] 设置字段 '{fieldName}' 失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// Uses the same lookup order as SetField: field, then readable property. A null stored
        /// value, a missing member or an exception all return default(T). The cast is direct with
        /// no conversion, so a boxed value type must be read back as its own type.
        /// </summary>
        public static T GetField<T>(this UnitBlueprint blueprint, string fieldName)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[GetField] 兵种蓝图为空");
                return default;
            }

            var field = typeof(UnitBlueprint).GetField(
                fieldName,
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

            if (field == null)
            {
                var property = typeof(UnitBlueprint).GetProperty(
                    fieldName,
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                if (property != null && property.CanRead)
                {
                    try
                    {
                        object value = property.GetValue(blueprint);
                        return value == null ? default : (T)value;
                    }
                    catch (Exception ex)
                    {
                        UnityEngine.Debug.LogError($"[GetField] 获取属性 '{fieldName}' 失败: {ex.Message}");
                        return default;
                    }
                }

                // Unlike SetField, this path logs nothing, so a misspelled name quietly reads as
                // default.
                return default;
            }

            try
            {
                object value = field.GetValue(blueprint);
                return value == null ? default : (T)value;
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogError($"[GetField] 获取字段 '{fieldName}' 失败: {ex.Message}");
                return default;
            }
        }

        /// <summary>
        /// Writes the four sound members by name, then clears voiceBundle and calls Validate if the
        /// type has one. Every write is attempted even after an earlier one fails, and the result
        /// is true only if all four succeed. The voiceBundle clear and the Validate call do not
        /// affect the return value.
        /// </summary>
        public static bool SetUnitSounds(this UnitBlueprint blueprint,
                                          string vocalSound,
                                          string deathSound,
                                          float pitch = 1f,
                                          string footstepSound = "Footsteps/Minotaur")
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[SetUnitSounds] 兵种蓝图为空");
                return false;
            }

            bool allSuccess = true;

            if (!blueprint.SetField("vocalRef", vocalSound)) allSuccess = false;
            if (!blueprint.SetField("deathRef", deathSound)) allSuccess = false;
            if (!blueprint.SetField("footRef", footstepSound)) allSuccess = false;
            if (!blueprint.SetField("voicePitch", pitch)) allSuccess = false;

            // The bundle is cleared only when one is set, and this happens before Validate runs.
            var voiceBundle = blueprint.GetField<VoiceBundle>("voiceBundle");
            if (voiceBundle != null)
            {
                blueprint.SetField("voiceBundle", null);
            }

            // Validate is found by name; if no such method exists, the invoke is skipped.
            var validateMethod = typeof(UnitBlueprint).GetMethod(
                "Validate",
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            validateMethod?.Invoke(blueprint, null);

            return allSuccess;
        }

        /// <summary>
        /// Sets a single rider by GUID through the blueprint's own SetCustomRider, not through the
        /// Riders member.
        /// </summary>
        public static bool SetRider(this UnitBlueprint blueprint, UnitBlueprint riderBlueprint)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[SetRider] 兵种蓝图为空");
                return false;
            }

            if (riderBlueprint == null)
            {
                UnityEngine.Debug.LogError("[SetRider] 骑手蓝图为空");
                return false;
            }

            blueprint.SetCustomRider(riderBlueprint.Entity.GUID);
            return true;
        }

        /// <summary>
        /// A null or empty array turns off the custom rider and nulls Riders; otherwise the array
        /// reference is stored as given, with no de-duplication.
        /// </summary>
        public static bool SetRiders(this UnitBlueprint blueprint, UnitBlueprint[] riderBlueprints)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[SetRiders] 兵种蓝图为空");
                return false;
            }

            if (riderBlueprints == null || riderBlueprints.Length == 0)
            {
                blueprint.SetNoCustomRider();
                return blueprint.SetField("Riders", null);
            }

            return blueprint.SetField("Riders", riderBlueprints);
        }

        /// <summary>
        /// Appends by building a new array, so the previous Riders array object is not modified. A
        /// rider whose GUID is already present is rejected with a warning and false.
        /// </summary>
        public static bool AddRider(this UnitBlueprint blueprint, UnitBlueprint riderBlueprint)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[AddRider] 兵种蓝图为空");
                return false;
            }

            if (riderBlueprint == null)
            {
                UnityEngine.Debug.LogError("[AddRider] 骑手蓝图为空");
                return false;
            }

            var currentRiders = blueprint.GetField<UnitBlueprint[]>("Riders");
            UnitBlueprint[] newRiders;

            if (currentRiders == null || currentRiders.Length == 0)
            {
                newRiders = new UnitBlueprint[] { riderBlueprint };
            }
            else
            {
                if (currentRiders.Any(r => r.Entity.GUID == riderBlueprint.Entity.GUID))
                {
                    UnityEngine.Debug.LogWarning($"[AddRider] 骑手 '{riderBlueprint.Name}' 已存在");
                    return false;
                }
                newRiders = currentRiders.Concat(new UnitBlueprint[] { riderBlueprint }).ToArray();
            }

            return blueprint.SetField("Riders", newRiders);
        }

        /// <summary>
        /// Removes every rider whose GUID matches. Having no riders at all counts as success, while
        /// riders present but no match returns false. Removing the last rider also turns off the
        /// custom rider, the same as SetRiders with an empty array.
        /// </summary>
        public static bool RemoveRider(this UnitBlueprint blueprint, UnitBlueprint riderBlueprint)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[RemoveRider] 兵种蓝图为空");
                return false;
            }

            if (riderBlueprint == null)
            {
                UnityEngine.Debug.LogError("[RemoveRider] 骑手蓝图为空");
                return false;
            }

            var currentRiders = blueprint.GetField<UnitBlueprint[]>("Riders");
            if (currentRiders == null || currentRiders.Length == 0)
                return true;

            var newRiders = currentRiders
                .Where(r => r.Entity.GUID != riderBlueprint.Entity.GUID)
                .ToArray();

            if (newRiders.Length == currentRiders.Length)
            {
                UnityEngine.Debug.LogWarning($"[RemoveRider] 未找到骑手 '{riderBlueprint.Name}'");
                return false;
            }

            if (newRiders.Length == 0)
            {
                blueprint.SetNoCustomRider();
                return blueprint.SetField("Riders", null);
            }

            return blueprint.SetField("Riders", newRiders);
        }

        /// <summary>
        /// Same clearing steps as SetRiders with a null array.
        /// </summary>
        public static bool ClearRiders(this UnitBlueprint blueprint)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[ClearRiders] 兵种蓝图为空");
                return false;
            }

            blueprint.SetNoCustomRider();
            return blueprint.SetField("Riders", null);
        }

        /// <summary>
        /// Never returns null: a null blueprint and a null UnitRiders both give an empty array.
        /// </summary>
        public static UnitBlueprint[] GetRiders(this UnitBlueprint blueprint)
        {
            if (blueprint == null)
            {
                UnityEngine.Debug.LogError("[GetRiders] 兵种蓝图为空");
                return Array.Empty<UnitBlueprint>();
            }

            return blueprint.UnitRiders ?? Array.Empty<UnitBlueprint>();
        }
    }
    /// <summary>
    /// Lazily created singleton that owns the hidden holder object every copy is parented under.
    /// </summary>
    public class 懒得发字典添加物品类
    {
        private static 懒得发字典添加物品类 _instance;
        /// <summary>
        /// Created on first access, so the constructor's holder creation and logging happen only
        /// then.
        /// </summary>
        public static 懒得发字典添加物品类 Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new 懒得发字典添加物品类();
                }

                return _instance;
            }
        }

        private GameObject 物品对象池;
        private 懒得发字典添加物品类()
        {
            UnityEngine.Debug.Log("开始创建对象池");
            // HideAndDontSave keeps the holder out of the hierarchy view and out of saved scenes.
            this.物品对象池 = new GameObject
            {
                hideFlags = HideFlags.HideAndDontSave
            };
            this.物品对象池.name = UManager.mod名字;
            // An inactive parent keeps every copy inactive in the hierarchy for as long as it
            // stays parented here.
            this.物品对象池.SetActive(false);
            UnityEngine.Debug.Log("对象池创建完毕");
        }

        /// <summary>
        /// Instantiates a copy under the holder, marks it and all its children DontSave, and
        /// appends the calling assembly's name to its object name. The first IDatabaseEntity found
        /// on it or its children gets the given ID and the plain name; the icon is replaced only
        /// when one is passed. If there is no such component, the copy is still returned, just
        /// without an ID.
        /// </summary>
        public GameObject 创建物品(string 名字, GameObject 要复制的物体, DatabaseID 物体标识, Sprite icon = null)
        {
            UnityEngine.Debug.Log("开始创建物品");
            GameObject newObj = UnityEngine.Object.Instantiate<GameObject>(要复制的物体, this.物品对象池.transform);
            newObj.hideFlags = HideFlags.DontSave;

            // 递归设置所有子对象
            SetHideFlagsRecursive(newObj, HideFlags.DontSave);
            // Example: 名字 "Hat" called from an assembly named X gives the object name "HatX",
            // while the entity name set below stays "Hat".
            newObj.name = 名字 + System.Reflection.Assembly.GetCallingAssembly().GetName().Name;
            IDatabaseEntity componentInChildren = newObj.GetComponentInChildren<IDatabaseEntity>();
            if (componentInChildren != null)
            {
                componentInChildren.Entity.GUID = 物体标识;
                componentInChildren.Entity.Name = 名字;
                if (icon != null)
                {
                    componentInChildren.Entity.SpriteIcon = icon;
                }
            }

            UnityEngine.Debug.Log("物品创建完毕" + newObj.name);
            return newObj;
        }

        // 递归设置隐藏标志
        private void SetHideFlagsRecursive(GameObject obj, HideFlags flags)
        {
            // Walks the whole subtree depth-first; this check guards the first call as well as
            // each child.
            if (obj == null) return;

            // 设置当前对象
            obj.hideFlags = flags;

            // 递归设置所有子对象
            foreach (Transform child in obj.transform)
            {
                if (child != null)
                {
                    SetHideFlagsRecursive(child.gameObject, flags);
                }
            }
        }
    }
}
