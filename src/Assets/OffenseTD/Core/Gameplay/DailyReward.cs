/*
 * Claims a daily reward. It reads the currently available reward from DailyRewards.instance,
 * raises the daily reward notification, adds the amount to the PlayerData field chosen by the
 * reward's unit, then saves both PlayerData and PlayerPrefs.
 */
using LanleRex;
using UnityEngine;
using Assets.OffenseTD.Core.Managers;
using Assets.OffenseTD.Core.UI;

namespace Assets.OffenseTD.Core.Gameplay
{
    public class DailyReward : MonoBehaviour
    {
        public void OnClaimPrizeDailyRewards()
        {
            // Get the reward
            var reward = DailyRewards.instance.GetReward(DailyRewards.instance.availableReward);

            NotificationController.NotificationInstance.DailyRewardNotification();

            //The type of prize in SetData kvp
            print(reward.unit);

            //The amount of prize in SetData kvp
            print(reward.reward);

            // Abilities are indexed Heal 0, Focus 1, Fog 2 and Strike 3. An unrecognized unit
            // matches no case, so nothing is added, but the saves below still run.
            switch (reward.unit)
            {
                case "Credits":
                    PlayerData.Data.Credits += reward.reward;                    
                    break;
                case "Crystals":
                    PlayerData.Data.Crystals += reward.reward;                    
                    break;
                case "Heal":
                    PlayerData.Data.Abilities[0].Amount += reward.reward;                 
                    break;
                case "Fog":
                    PlayerData.Data.Abilities[2].Amount += reward.reward;                   
                    break;
                case "Focus":
                    PlayerData.Data.Abilities[1].Amount += reward.reward;                  
                    break;
                case "Strike":
                    PlayerData.Data.Abilities[3].Amount += reward.reward;
                    break;
            }

            // The running total in MY_REWARD_KEY is kept by IntegrationDailyRewards when the
            // claim is raised.
            PlayerData.Data.Save();            
            // Flushes PlayerPrefs to disk, in addition to PlayerData's own save.
            PlayerPrefs.Save();
        }

    }
}
