using UnityEngine;
using LanleRex;

namespace Assets.OffenseTD.Core.UI
{
    /// <summary>
    /// The menu's notices. The daily-reward notice shows only while a prize can be claimed.
    /// </summary>
    public class NotificationController : MonoBehaviour
    {
        public static NotificationController NotificationInstance;

        public GameObject DailyRewardNotice;

        private void Awake()
        {
            NotificationInstance = this;
        }

        private void Start()
        {
            DailyRewardNotice.SetActive(DailyRewards.instance.availableReward > 0);
        }

        public void DailyRewardNotification()
        {
            DailyRewardNotice.SetActive(false);
        }
    }
}
