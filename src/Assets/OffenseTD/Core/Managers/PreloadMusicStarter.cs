/*
 * Passes BackgroundMusic to the shared AudioManager instance once, when this object starts.
 */
using UnityEngine;

namespace Assets.OffenseTD.Core.Managers
{
    public class PreloadMusicStarter : MonoBehaviour
    {
        public AudioClip BackgroundMusic;

        private void Start()
        {
            AudioManager.instance.Initialize(BackgroundMusic);
        }
    }
}
