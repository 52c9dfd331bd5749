// Stand-in for the game's unit blueprints, factions and voice bundles.
using Landfall.TABS.Workshop;
using UnityEngine;

namespace Landfall.TABS
{
    public class VoiceBundle : ScriptableObject { }

    public class UnitBlueprint : ScriptableObject
    {
        public DatabaseEntity Entity = new DatabaseEntity(WorkshopContentType.Unit);
        public int cost;
        public string vocalRef, deathRef, footRef;
        public float voicePitch = 1f;
        public VoiceBundle voiceBundle;
        public UnitBlueprint[] Riders;
        [SerializeField] bool m_hasCustomRider;
        [SerializeField] DatabaseID m_customRider;

        public string Name => Entity.Name;
        public UnitBlueprint[] UnitRiders => Riders;
        public int GetUnitCost(bool includeRiders) => cost;
        public void SetCustomRider(DatabaseID riderID) { m_hasCustomRider = true; m_customRider = riderID; }
        public void SetNoCustomRider() { m_hasCustomRider = false; m_customRider = default; }
    }

    public class Faction : ScriptableObject
    {
        public DatabaseEntity Entity;
        public UnitBlueprint[] Units;
        public int index;
        public void Init() => Entity = new DatabaseEntity(WorkshopContentType.Faction);
    }
}
