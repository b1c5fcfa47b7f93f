/*
 * Shows the player's credits, crystals and tech from PlayerData as text, set at Start and again on
 * each SetResourceValues call.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.OffenseTD.Core.Managers;

namespace Assets.OffenseTD.Core.UI
{
    /// <summary>
    /// The menu's resource counters.
    /// </summary>
    public class LevelSelectUI : MonoBehaviour
    {
        public Text Credits;
        public Text Crystals;
        public Text Tech;

        private void Start()
        {
            SetResourceValues();
        }

        /// <summary>
        /// Call this after a purchase or reward, because the texts do not follow PlayerData by
        /// themselves.
        /// </summary>
        public void SetResourceValues()
        {
            Credits.text = PlayerData.Data.Credits.ToString();
            Crystals.text = PlayerData.Data.Crystals.ToString();
            Tech.text = PlayerData.Data.Tech.ToString();
        }
    }
}
