/*
 * Tests that the mod's content helpers register objects in the game's private content tables, copy
 * units and factions, and remove entries again. It also tests the faction and blueprint helpers
 * that edit unit lists, sounds and riders. The tables are read through ModTest's reflection
 * helpers by their private field names, so each assertion sees the live dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using Landfall.BuildingGame;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using PropEditor.物品添加类;
using UnityEngine;
using Xunit;

namespace PropEditor.Tests
{
    public class ContentTests : ModTest
    {
        /// <summary>
        /// T must match the value type of the named field's dictionary, because Field casts the
        /// value without conversion.
        /// </summary>
        static Dictionary<DatabaseID, T> Table<T>(string name) =>
            Field<Dictionary<DatabaseID, T>>(DM.ContentDatabase.Instance().LandfallContentDatabase, name);

        /// <summary>
        /// The GUID is (-9, id), so blueprints made with the same id share a GUID; the
        /// deduplication checks below rely on that.
        /// </summary>
        static UnitBlueprint Unit(string name, int id, int cost = 0)
        {
            var unit = ScriptableObject.CreateInstance<UnitBlueprint>();
            (unit.Entity.GUID, unit.Entity.Name, unit.name, unit.cost) = (new DatabaseID(-9, id), name, name, cost);
            return unit;
        }

        [Fact]
        public void Content_is_registered_copied_and_removed_in_the_game_tables()
        {
            var kinds = new (便携添加工具.对象类, System.Type, string)[]
            {
                (便携添加工具.对象类.技能, typeof(SpecialAbility), "m_combatMoves"), (便携添加工具.对象类.服饰, typeof(PropItem), "m_characterProps"),
                (便携添加工具.对象类.抛射物, typeof(ProjectileEntity), "m_projectiles"), (便携添加工具.对象类.单位模型, typeof(Landfall.TABS.Unit), "m_unitBases"),
                (便携添加工具.对象类.武器, typeof(WeaponItem), "m_weapons"),
            };
            // Each automatic registration uses the current MYmodid and then advances it by one, so
            // the five kinds take 228472303 to 228472307 and leave 228472308.
            Assert.Equal(228472303, 便携添加工具.MYmodid);
            foreach (var (kind, type, table) in kinds)
            {
                var prefab = new GameObject("原件");
                var source = (IDatabaseEntity)prefab.AddComponent(type);
                var id = new DatabaseID(-3, 便携添加工具.MYmodid);
                GameObject added = 便携添加工具.注册创建游戏对象自动id分配(prefab, kind);
                Assert.Same(added, Table<GameObject>(table)[id]);
                Assert.Same(added, 获取工具.获取原版内容游戏物品(table, id));
                // The registered object is a separate copy: it keeps the source's entity name, its
                // GameObject name gains the suffix PropEditor, and the source's own GUID stays
                // default.
                Assert.Equal(("原件", "原件PropEditor"), (added.GetComponent<IDatabaseEntity>().Entity.Name, added.name));
                Assert.Equal(default, source.Entity.GUID);
            }
            Assert.Equal(228472308, 便携添加工具.MYmodid);
            Assert.Null(获取工具.获取原版内容游戏物品("m_characterProps", new DatabaseID(-3, 1)));
            Assert.Null(获取工具.获取原版内容游戏物品("m_none", new DatabaseID(-3, 228472303)));

            // 228472304 went to the prop kind in the loop, so this registers a second prop under a
            // taken id, and the table then holds an object other than this one.
            var twin = new GameObject("同号").AddComponent<PropItem>();
            twin.Entity.GUID = new DatabaseID(-3, 228472304);
            游戏内容工具.注册道具(twin.gameObject);
            Assert.NotSame(twin.gameObject, Props[twin.Entity.GUID]);
            游戏内容工具.从数据库中删除对象(twin.Entity.GUID, "m_characterProps");
            Assert.False(Props.ContainsKey(twin.Entity.GUID) || Assets.ContainsKey(twin.Entity.GUID));

            UnitBlueprint knight = Unit("骑士", 1);
            Faction first = 游戏内容工具.创建派系("甲派", null, null, 7, 8);
            first.index = 5;
            Faction second = 游戏内容工具.创建派系("乙派");
            Assert.Same(first, 游戏内容工具.获取原版派系(new DatabaseID(7, 8)));
            var hotbar = Field<List<DatabaseID>>(DM.ContentDatabase.Instance().LandfallContentDatabase, "m_defaultHotbarFactionIds");
            // Once the first faction has index 5, the faction created after it comes earlier in
            // the default hotbar ids.
            Assert.True(hotbar.IndexOf(second.Entity.GUID) < hotbar.IndexOf(first.Entity.GUID));

            // The source blueprint keeps its GUID, while the copy gets the new name as both entity
            // and object name, is registered, and becomes the faction's only unit.
            UnitBlueprint copy = 游戏内容工具.复制单位("新骑士", knight, first);
            Assert.Equal(new DatabaseID(-9, 1), knight.Entity.GUID);
            Assert.Equal(("新骑士", "新骑士"), (copy.Entity.Name, copy.name));
            Assert.Same(copy, 游戏内容工具.获取原版单位蓝图(copy.Entity.GUID));
            Assert.Equal(new[] { copy }, first.Units);
            Assert.Null(游戏内容工具.复制单位("无源"));
        }

        [Fact]
        public void Faction_units_are_deduplicated_by_guid_and_sorted_by_cost()
        {
            var faction = ScriptableObject.CreateInstance<Faction>();
            UnitBlueprint dear = Unit("贵", 1, 30), cheap = Unit("廉", 2, 10), sameAsDear = Unit("同号", 1, 5);
            faction.Units = new[] { dear };
            // Null entries are skipped, sameAsDear is dropped because GUID (-9, 1) is already
            // present, and the rest is sorted by cost: cheap (10) before dear (30).
            便携添加工具.添加单位到指定派系(new[] { cheap, sameAsDear, null }, faction, true, true);
            Assert.Equal(new[] { cheap, dear }, faction.Units);
            // With the flags left at their defaults, the unit is appended even though its GUID is
            // already in the list, and no sorting happens.
            便携添加工具.添加单位到指定派系(sameAsDear, faction);
            Assert.Equal(new[] { cheap, dear, sameAsDear }, faction.Units);
            便携添加工具.添加单位到指定派系((UnitBlueprint)null, faction, true, true);
            便携添加工具.添加单位到指定派系(new UnitBlueprint[0], faction, true, true);
            Assert.Equal(3, faction.Units.Length);
        }

        [Fact]
        public void Unit_sounds_and_riders()
        {
            UnitBlueprint horse = Unit("马", 1), a = Unit("甲", 2), b = Unit("乙", 3);
            horse.voiceBundle = ScriptableObject.CreateInstance<VoiceBundle>();
            // The arguments map as vocal, death, pitch, foot, and the voice bundle is cleared to
            // null.
            便携添加工具.设置单位蓝图声音(horse, "Neigh", "Fall", 1.5f, "Hooves");
            Assert.Equal(("Neigh", "Fall", "Hooves", 1.5f), (horse.vocalRef, horse.deathRef, horse.footRef, horse.voicePitch));
            Assert.Null(horse.voiceBundle);
            Assert.False(horse.SetField("noSuchField", 1));
            Assert.True(horse.SetField("voicePitch", 2));
            Assert.Equal(2f, horse.GetField<float>("voicePitch"));

            Assert.True(horse.SetRider(a));
            Assert.Equal(a.Entity.GUID, horse.GetField<DatabaseID>("m_customRider"));
            Assert.True(horse.AddRider(a));
            // Riders are compared by GUID: a new blueprint with id 2 is refused because a already
            // holds that GUID.
            Assert.False(horse.AddRider(Unit("甲二", 2)));
            Assert.True(horse.AddRider(b));
            Assert.Equal(new[] { a, b }, horse.GetRiders());
            Assert.False(horse.RemoveRider(Unit("丙", 4)));
            Assert.True(horse.RemoveRider(a));
            Assert.True(horse.RemoveRider(b));
            Assert.Empty(horse.GetRiders());
            Assert.False(horse.GetField<bool>("m_hasCustomRider"));

            便携添加工具.设置单位蓝图骑手(horse, new[] { b });
            Assert.Equal(new[] { b }, horse.GetRiders());
            Assert.True(horse.ClearRiders());
            Assert.Empty(horse.GetRiders());
            Assert.False(horse.SetRider(null));
        }
    }
}
