using UnityEngine;
using Assets.OffenseTD.Core.Managers;

namespace Assets.OffenseTD.Core.Levels
{
    /// <summary>
    /// A target on the hub's map, with the rewards a raid on it gives.
    /// </summary>
    public class LevelInfo : MonoBehaviour
    {
        public int TechToGive;
        public int CreditsToGive;
        public int CrystalsToGive;

        /// <summary>
        /// Grants the raid's cash and tech, as adjusted by PriorityManagement, and the target's
        /// crystals, then saves.
        /// </summary>
        public void DoMapRaid(int cash, int tech)
        {
            PlayerData.Data.Credits += cash;
            PlayerData.Data.Tech += tech;
            PlayerData.Data.Crystals += CrystalsToGive;
            PlayerData.Data.Save();
        }

        // CompletedLevels.ThreatLevels is cast from this one, so both keep the same members in the
        // same order.
        public enum ThreatLevels
        {
            None,
            Low,
            Medium,
            High,
            Extreme
        }
    }
}
