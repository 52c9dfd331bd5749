// Stand-in for the game's content database, IDs and content types, written from what the mod calls.
using System;
using System.Collections.Generic;
using System.Threading;
using Landfall.TABS;
using Landfall.TABS.UnitEditor;
using Landfall.TABS.UnitRig;
using Landfall.TABS.Workshop;
using UnityEngine;

namespace Landfall.TABS
{
    [Serializable]
    public struct DatabaseID : IEquatable<DatabaseID>
    {
        static int lastNewID;
        public int modID, id;
        public DatabaseID(int modID, int id) { this.modID = modID; this.id = id; }
        public static DatabaseID NewID() => new DatabaseID(0, Interlocked.Increment(ref lastNewID));
        public bool Equals(DatabaseID other) => modID == other.modID && id == other.id;
        public override bool Equals(object obj) => obj is DatabaseID other && Equals(other);
        public override int GetHashCode() => modID * 397 ^ id;
        public static bool operator ==(DatabaseID a, DatabaseID b) => a.Equals(b);
        public static bool operator !=(DatabaseID a, DatabaseID b) => !a.Equals(b);
        public override string ToString() => $"({modID}, {id})";
    }

    [Serializable]
    public class DatabaseEntity
    {
        public WorkshopContentType ContentType;
        public DatabaseID GUID;
        public string Name = "";
        public Sprite SpriteIcon;
        public DatabaseEntity(WorkshopContentType contentType) { ContentType = contentType; }
    }

    public interface IDatabaseEntity
    {
        DatabaseEntity Entity { get; }
    }

    // The game's tables, keyed by ID; the mod writes into them by reflection.
    public class LandfallContentDatabase
    {
        Dictionary<DatabaseID, GameObject> m_unitBases = new Dictionary<DatabaseID, GameObject>();
        Dictionary<DatabaseID, GameObject> m_weapons = new Dictionary<DatabaseID, GameObject>();
        Dictionary<DatabaseID, GameObject> m_combatMoves = new Dictionary<DatabaseID, GameObject>();
        Dictionary<DatabaseID, GameObject> m_projectiles = new Dictionary<DatabaseID, GameObject>();
        Dictionary<DatabaseID, GameObject> m_characterProps = new Dictionary<DatabaseID, GameObject>();
        Dictionary<DatabaseID, UnitBlueprint> m_unitBlueprints = new Dictionary<DatabaseID, UnitBlueprint>();
        Dictionary<DatabaseID, Faction> m_factions = new Dictionary<DatabaseID, Faction>();
        List<DatabaseID> m_defaultHotbarFactionIds = new List<DatabaseID>();
    }

    public class CharacterItem : MonoBehaviour, IDatabaseEntity
    {
        public enum TagType { CharacterProp, Weapon }

        [Serializable]
        public class Tag
        {
            public TagType tagType;
            public string value;
            public Tag(TagType tagType, string value) { this.tagType = tagType; this.value = value; }
        }

        public List<Tag> tags = new List<Tag>();
        [SerializeField] DatabaseEntity m_entity = new DatabaseEntity(WorkshopContentType.CharacterProp);
        [SerializeField] GearType m_gearType;
        public DatabaseEntity Entity => m_entity;
    }

    public class PropItem : CharacterItem { }
    public class WeaponItem : CharacterItem { }

    public class Unit : MonoBehaviour, IDatabaseEntity
    {
        [SerializeField] DatabaseEntity m_entity = new DatabaseEntity(WorkshopContentType.Unit);
        public DatabaseEntity Entity => m_entity;
    }
}

namespace Landfall.BuildingGame
{
    public class ProjectileEntity : MonoBehaviour, IDatabaseEntity
    {
        [SerializeField] DatabaseEntity m_entity = new DatabaseEntity(WorkshopContentType.Projectile);
        public DatabaseEntity Entity => m_entity;
    }
}

namespace Landfall.TABS.UnitEditor
{
    public class SpecialAbility : MonoBehaviour, IDatabaseEntity
    {
        [SerializeField] DatabaseEntity m_entity = new DatabaseEntity(WorkshopContentType.Ability);
        public DatabaseEntity Entity => m_entity;
    }
}

namespace Landfall.TABS.Workshop
{
    public enum WorkshopContentType { Unit, Faction, CharacterProp, Weapon, Ability, Projectile }
}

namespace Landfall.TABS.UnitRig
{
    public enum GearType { NECK, TORSO, HIPS, ARM, FOREARM, THIGH, LEG }
}

namespace DM
{
    public class AssetLoader
    {
        Dictionary<DatabaseID, UnityEngine.Object> m_nonStreamableAssets = new Dictionary<DatabaseID, UnityEngine.Object>();
    }

    public class ContentDatabase
    {
        static ContentDatabase instance;
        public static ContentDatabase Instance() => instance ?? (instance = new ContentDatabase());
        public LandfallContentDatabase LandfallContentDatabase { get; } = new LandfallContentDatabase();
        public AssetLoader AssetLoader { get; } = new AssetLoader();
    }
}
