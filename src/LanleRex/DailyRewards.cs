using System;
using System.Collections.Generic;
using UnityEngine;

// DailyRewards is the main class of the daily-rewards package that the project vendors only in
// part (this namespace); the package's class is not in the project, so this one holds just the
// members the game calls.
namespace LanleRex
{
    /// <summary>
    /// One prize a calendar day, in the order of the list, back to the first after the last. The
    /// last claim (its date and its day) is kept in PlayerPrefs.
    /// </summary>
    public class DailyRewards : MonoBehaviour
    {
        public static DailyRewards instance;

        public List<Reward> rewards = new List<Reward>();
        /// <summary>
        /// Day (1-based) whose prize can be claimed now, 0 when none.
        /// </summary>
        public int availableReward;

        public delegate void OnClaimPrize(int day);
        public OnClaimPrize onClaimPrize;

        private const string LastClaimDateKey = "DailyRewardsLastClaimDate";
        private const string LastClaimDayKey = "DailyRewardsLastClaimDay";

        private void Awake()
        {
            instance = this;
            // Nothing more today once a prize was claimed on this date; otherwise the day after
            // the last one claimed.
            if (rewards.Count == 0 || PlayerPrefs.GetInt(LastClaimDateKey, 0) == Today())
            {
                availableReward = 0;
            }
            else
            {
                availableReward = PlayerPrefs.GetInt(LastClaimDayKey, 0) % rewards.Count + 1;
            }
        }

        private static int Today()
        {
            DateTime now = DateTime.Now;
            return now.Year * 10000 + now.Month * 100 + now.Day;
        }

        public Reward GetReward(int day)
        {
            return rewards[day - 1];
        }

        /// <summary>
        /// Claims the available prize: listeners get its day, the claim is stored and nothing more
        /// is available until the next calendar day.
        /// </summary>
        public void ClaimPrize()
        {
            if (availableReward == 0)
            {
                return;
            }
            int day = availableReward;
            if (onClaimPrize != null)
            {
                onClaimPrize(day);
            }
            PlayerPrefs.SetInt(LastClaimDateKey, Today());
            PlayerPrefs.SetInt(LastClaimDayKey, day);
            PlayerPrefs.Save();
            availableReward = 0;
        }
    }
}
