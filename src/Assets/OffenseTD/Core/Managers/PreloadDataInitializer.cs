/*
 * Seeds the Credits, Tech and Crystals PlayerPrefs keys from GameSettings only when absent, then
 * saves or loads the shared PlayerData according to the Save flag.
 */
using UnityEngine;

namespace Assets.OffenseTD.Core.Managers
{
    public class PreloadDataInitializer : MonoBehaviour
    {
        public GameSettings Settings;
        public bool Save;

        private void Start()
        {
            if (!PlayerPrefs.HasKey("Credits"))
            {
                PlayerPrefs.SetInt("Credits", Settings.DefaultCredits);
            }
            if (!PlayerPrefs.HasKey("Tech"))
            {
                PlayerPrefs.SetInt("Tech", Settings.DefaultTech);
            }
            if (!PlayerPrefs.HasKey("Crystals"))
            {
                PlayerPrefs.SetInt("Crystals", Settings.DefaultCrystals);
            }

            // Relies on PlayerData.Awake having set Data; with Save checked, the file is
            // overwritten with current values instead of being read.
            if (Save)
            {
                PlayerData.Data.Save();
            }
            else
            {
                PlayerData.Data.Load();
            }
        }
    }
}
