using LanleRex;
using UnityEngine;

public class IntegrationDailyRewards : MonoBehaviour
{
    private void OnEnable()
    {
        // Subscribe to event
        DailyRewards.instance.onClaimPrize += OnClaimPrizeDailyRewards;
    }

    private void OnDisable()
    {
        // Unsubscribe to event
        DailyRewards.instance.onClaimPrize -= OnClaimPrizeDailyRewards;
    }

    // This method will be called when a reward is given
    public void OnClaimPrizeDailyRewards(int day)
    {
        Reward reward = DailyRewards.instance.GetReward(day);

        // For example, if the reward.unit is string "Coins" then give coins to the player
        // This is an example for cash reward:
        print(reward.unit);
        print(reward.reward);
        // Prizes add up: the stored total is read, defaulting to 0 if never saved, then the prize
        // is added and written back.
        int cash = PlayerPrefs.GetInt("MY_REWARD_KEY",0);
        cash += reward.reward;
        PlayerPrefs.SetInt("MY_REWARD_KEY", cash);
        // Writes to disk now, so a claim survives an abrupt exit.
        PlayerPrefs.Save();
    }
}
