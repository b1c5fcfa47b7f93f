/*
 * Forwards UI calls to AdsManager.Instance for the cash and crystal rewarded videos. Each Init
 * method must run before its Show method, because AdsManager sets the ad object there.
 */
using UnityEngine;

namespace Assets.OffenseTD.Core.Ads
{
    public class RewardRequester : MonoBehaviour
    {
        public void InitCashReward()
        {
            AdsManager.Instance.InitializeCashVideo();
        }

        public void ShowCashReward()
        {
            AdsManager.Instance.ShowCashVideo();
        }

        public void InitCrystalReward()
        {
            AdsManager.Instance.InitializeCrystalVideo();
        }

        public void ShowCrystalReward()
        {
            AdsManager.Instance.ShowCrystalVideo();
        }
    }
}
