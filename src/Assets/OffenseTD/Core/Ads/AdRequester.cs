using UnityEngine;
using Assets.OffenseTD.Core.Managers;

namespace Assets.OffenseTD.Core.Ads
{
    /// <summary>
    /// Shows the interstitial at a level's end. Needs an AdsManager in the same scene.
    /// </summary>
    public class AdRequester : MonoBehaviour
    {
        public static AdRequester Requester;

        private void Awake()
        {
            Requester = this;
        }

        /// <summary>
        /// Shows the loaded interstitial, if it has loaded, then loads the next one, since a shown
        /// ad cannot be shown again. Nothing happens with ads removed.
        /// </summary>
        public void RequestVideo()
        {
            if (PlayerData.Data.AdsRemoved)
                return;

            AdsManager.Instance.ShowVideo();
            AdsManager.Instance.InitializeVideo();
        }
    }
}
