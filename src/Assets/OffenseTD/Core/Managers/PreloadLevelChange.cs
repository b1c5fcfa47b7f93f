/*
 * Optionally wipes every PlayerPrefs key on Start, then loads the scene named by LevelName through
 * LoadingScreenManager.
 */
using UnityEngine;

namespace Assets.OffenseTD.Core.Managers
{
    public class PreloadLevelChange : MonoBehaviour
    {
        public bool DeleteData;
        public string LevelName;

        private void Start()
        {
            if (DeleteData)
                PlayerPrefs.DeleteAll();
            LoadingScreenManager.LoadScene(LevelName);
        }
    }
}
