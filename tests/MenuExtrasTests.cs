/*
 * Tests the menu extras: challenges, map raid rewards, the daily reward, ads and graphics
 * settings. Each test starts MainMenu, clicks controls by name and checks both the show text and
 * PlayerData or PlayerPrefs. Restarting a scene is used to prove that a value was saved and read
 * back, not just kept in memory. On and Off are the highlight colours that the graphics test
 * expects beside the chosen and unchosen buttons.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.OffenseTD.Core.Managers;
using GoogleMobileAds.Api;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Menu jobs M5-M9: challenges, map raid, daily reward, ads, graphics settings.
    public class MenuExtrasTests : Play
    {
        private const string On = "colour (0.19, 1, 1, 1)", Off = "colour (0, 0, 0, 1)";

        private static int Number(string show, string pattern)
        {
            // Group 1 is the first number the pattern captures, and int.Parse throws if the
            // pattern does not match.
            return int.Parse(Regex.Match(show, pattern).Groups[1].Value);
        }

        private static string LastSound()
        {
            // This takes the name from the last source in the returned array among those that have
            // played a one-shot sound.
            return UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(s => s.lastOneShot != null).Select(s => s.lastOneShot.name).Last();
        }

        [Fact]
        public void ChallengeIsPlayedWithItsOwnSquadAndRecordedBackInTheMenu()
        {
            Start("MainMenu");
            string menu = Do("show");
            // At first only Challenge1 is enabled, showing its score of 0, and no start button
            // exists until a challenge is chosen.
            Assert.Contains("Challenge1 \"0 / Lone Raider\" [on]", menu);
            Assert.Contains("Challenge2 \"1 - Locked\" [off]", menu);
            Assert.DoesNotContain("StartChallenge", menu);

            string selected = Do("click Challenge1", "show");
            // The first-time reward for the selected challenge is shown before play.
            Assert.Contains("CashRewardText: 300\n  CrystalRewardText: 10\n  TechRewardText: 50", selected);
            Assert.Contains("StartChallenge \"Start Challenge\" [on]", selected);

            // 500 of the 1000 credits go into play; one unit, one slot, the challenge's objective, no dialogue
            string level = Do("click StartChallenge", "frames 60", "show");
            Assert.Contains("scene: Level1", level);
            Assert.Contains("Cash: 500$", level);
            // Exactly one unit line in the show output means the challenge's single-unit squad was
            // used.
            Assert.Single(Regex.Matches(level, "\n  Unit "));
            Assert.Equal(1, GameManager.instance.UnitSlot);
            Assert.DoesNotContain("Speaker:", level);
            Assert.Equal(Objective.Destroy, GameManager.instance.LevelObjective);
            Assert.Equal("Destroy the marked towers", GameManager.instance.ObjectiveDescription);

            string end = Do("frames 1500", "show");
            Assert.Contains("mode: Win", end);
            int left = Number(end, @"Cash: (\d+)\$"), score = Number(end, @"Score: (\d+)");
            // The score tiers set the award: for example, a score of 250 is at least 200 but below
            // 400, so the award is 100.
            int award = score >= 400 ? 200 : score >= 200 ? 100 : 50;

            // back in the menu: the credits taken come back once (no save existed), the challenge reward is added, the score recorded
            string back = Do("click Menu", "frames 20", "show");
            // For example, 60 cash left and a score of 250 give 1000 - 500 + 60 + 100 + 300 = 960
            // credits.
            Assert.Equal(1000 - 500 + left + award + 300, PlayerData.Data.Credits);
            Assert.True(PlayerData.Data.Challenges[0].FinishedOnce);
            Assert.Equal(score, PlayerData.Data.Challenges[0].Score);
            Assert.Contains("Challenge1 \"" + score + " / Lone Raider\"", back);
            // Once the challenge has been finished, a lower reward is offered for replaying it.
            Assert.Contains("CashRewardText: 150\n  CrystalRewardText: 2\n  TechRewardText: 10", Do("click Challenge1", "show"));
        }

        [Fact]
        public void MapRaidShiftsTheRewardInStepsAndGrantsTheShownAmounts()
        {
            Start("MainMenu");
            // These are the raid's starting amounts, before any priority step.
            Assert.Contains("TechToGive: 50\n  CashToGive: 100\n  CrystalsToGive: 5", Do("show"));

            string step = Do("click MoreCash", "show");
            Assert.Contains("TechPriority: 4\n  CashPriority: 6\n  TechToGive: 40\n  CashToGive: 120", step);
            Assert.Equal("Step", LastSound());
            // recomputed from the target's base values: two steps back give 60 / 80
            Assert.Contains("TechPriority: 6\n  CashPriority: 4\n  TechToGive: 60\n  CashToGive: 80", Do("click MoreTech", "click MoreTech", "show"));

            // cash priority 0 is the bound: the step past it plays the error sound and changes nothing
            string bound = Do("click MoreTech", "click MoreTech", "click MoreTech", "click MoreTech", "show");
            Assert.Contains("TechPriority: 10\n  CashPriority: 0\n  TechToGive: 100\n  CashToGive: 0", bound);
            // The step past the bound leaves the show output exactly as it was.
            Assert.Equal(bound, Do("click MoreTech", "show"));
            Assert.Equal("Error", LastSound());

            // Five steps towards cash move the priority back to its starting split, and each step
            // plays the step sound.
            Do("click MoreCash", "click MoreCash", "click MoreCash", "click MoreCash", "click MoreCash");
            Assert.Equal("Step", LastSound());
            string raided = Do("click Raid", "show");
            // The raid adds the starting amounts to the balances: 1000 + 100 credits, 20 + 5
            // crystals and 40 + 50 tech.
            Assert.Contains("Credits: 1100\n  Crystals: 25\n  Tech: 90", raided);
            // Restarting the menu shows that the raid's credits were saved.
            Start("MainMenu");
            Assert.Equal(1100, PlayerData.Data.Credits);
        }

        [Fact]
        public void DailyRewardIsClaimedOnceADayByItsUnit()
        {
            Start("MainMenu");
            Assert.Contains("Claim \"Claim Reward\" [on]", Do("show"));
            string claimed = Do("click Claim", "frames 1", "show");
            Assert.DoesNotContain("Claim Reward", claimed);
            // The first claim adds 250 credits, and the same number is stored under the reward
            // key.
            Assert.Equal(1250, PlayerData.Data.Credits);
            Assert.Equal(250, PlayerPrefs.GetInt("MY_REWARD_KEY"));

            // saved, and not offered again the same day
            Start("MainMenu");
            Assert.Equal(1250, PlayerData.Data.Credits);
            // Restarting on the same day hides the claim button and keeps the 1250 credits.
            Assert.DoesNotContain("Claim Reward", Do("show"));

            // a later day (last claim yesterday) offers the next prize: 5 crystals
            PlayerPrefs.SetInt("DailyRewardsLastClaimDate", int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd")));
            PlayerPrefs.Save();
            Start("MainMenu");
            Do("click Claim", "frames 1");
            Assert.Equal(25, PlayerData.Data.Crystals);
            Assert.Equal(255, PlayerPrefs.GetInt("MY_REWARD_KEY"));

            // day 3 is an ability: one more Heal
            PlayerPrefs.SetInt("DailyRewardsLastClaimDate", int.Parse(DateTime.Now.AddDays(-1).ToString("yyyyMMdd")));
            PlayerPrefs.Save();
            Start("MainMenu");
            Do("click Claim", "frames 1");
            // Abilities[0] counts Heal, and the test expects it to reach 3.
            Assert.Equal(3, PlayerData.Data.Abilities[0].Amount);
        }

        [Fact]
        public void AdsShowBannersAndGrantRewardedVideosUnlessRemoved()
        {
            Start("MainMenu");
            Do("click Banner", "frames 1");
            // Single throws unless exactly one banner has been created.
            BannerView banner = AdConsole.Banners.Single();
            Assert.Equal("banner-gameplay", banner.AdUnitId);
            Assert.True(banner.IsVisible);
            Do("click Hide Banner", "frames 1");
            Assert.False(banner.IsVisible);
            Do("click Shop", "frames 50");
            // Opening the shop creates a second banner, which is taken from the end of the list.
            BannerView shop = AdConsole.Banners.Last();
            Assert.Equal("banner-shop", shop.AdUnitId);
            Assert.True(shop.IsVisible);
            Do("click ShopClose", "frames 50");
            Assert.False(shop.IsVisible);

            // Each watched cash video adds 100 credits to the 1000 start.
            Assert.Contains("Credits: 1100", Do("click LoadCashVideo", "click WatchCashVideo", "frames 1", "show"));
            // the next cash video is loaded by itself after one is watched
            Assert.Contains("Credits: 1200", Do("click WatchCashVideo", "frames 1", "show"));
            Assert.Contains("Crystals: 30", Do("click LoadCrystalVideo", "click WatchCrystalVideo", "frames 1", "show"));
            // Every watched video is recorded in order, and no interstitial appears in the list.
            Assert.Equal(new[] { "reward-credits", "reward-credits", "reward-crystals" }, AdConsole.Shown);
            // back from a level, a video still pays once
            Do("click Level1", "frames 30", "click Options", "frames 30", "click Menu", "frames 5");
            Assert.Contains("Credits: 1300", Do("click LoadCashVideo", "click WatchCashVideo", "frames 1", "show"));

            // ads removed (saved in the player data): no banner is made
            PlayerData.Data.AdsRemoved = true;
            // The flag is saved so it is read back when MainMenu is restarted below.
            PlayerData.Data.Save();
            Start("MainMenu");
            Do("click Banner", "click Shop", "frames 2");
            Assert.Empty(AdConsole.Banners);
            // nor an interstitial at a level's end
            Start("Level1");
            Assert.Contains("mode: Win", Do("frames 1500", "show"));
            // Winning Level1 with ads removed shows no interstitial.
            Assert.Empty(AdConsole.Shown);
        }

        [Fact]
        public void GraphicsSettingsApplyAndComeBackOnTheNextRun()
        {
            Start("MainMenu");
            // Choosing preset 1 applies it at once and stores it in the player data.
            Do("choose Quality 1", "frames 1");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            Assert.Equal(1, PlayerData.Data.QualityLevel);

            string custom = Do("click Half", "click AA 8x", "click Shadows On", "click Shadow High", "click 3 Lights", "click Grading On", "click Save Settings", "show");
            // Any custom choice moves the quality to level 4, and the dropdown shows 4.
            Assert.Equal(4, QualitySettings.GetQualityLevel());
            Assert.Contains("dropdown Quality: 4", custom);
            Assert.Equal(1, QualitySettings.masterTextureLimit);
            Assert.Equal(8, QualitySettings.antiAliasing);
            Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);
            Assert.Equal(ShadowResolution.High, QualitySettings.shadowResolution);
            Assert.Equal(3, QualitySettings.pixelLightCount);
            Assert.True(Example.Assets.Profile.colorGrading.enabled);

            // next run: the saved custom level and its choices are read back, applied and highlighted, the light count kept (1 to 3)
            Start("MainMenu");
            string again = Do("show");
            // The five values are compared as one object array, so a single assertion reports the
            // whole set.
            Assert.Equal(new object[] { 1, 8, ShadowQuality.HardOnly, ShadowResolution.High, 3 }, new object[] { QualitySettings.masterTextureLimit,
                QualitySettings.antiAliasing, QualitySettings.shadows, QualitySettings.shadowResolution, QualitySettings.pixelLightCount });
            // Each saved choice must be enabled and drawn in the highlight colour.
            foreach (string chosen in new[] { "Texture1 \"Half\"", "AA3 \"AA 8x\"", "Shadows1 \"Shadows On\"", "ShadowRes2 \"Shadow High\"", "Lights2 \"3 Lights\"", "Grading1 \"Grading On\"" })
                Assert.Contains(chosen + " [on] " + On, again);
            // The 2 Lights button is enabled but not highlighted, because 3 lights was chosen.
            Assert.Contains("Lights1 \"2 Lights\" [on] " + Off, again);
            Assert.Contains("dropdown Quality: 4", again);
            Assert.Equal(3, PlayerData.Data.LightCount);
            Do("click Save Settings");

            // and in a level (soft initialise): the custom level and colour grading
            Start("Level1");
            // The level applies the same custom level 4, the light count and colour grading.
            Assert.Equal(4, QualitySettings.GetQualityLevel());
            Assert.Equal(3, PlayerData.Data.LightCount);
            Assert.True(Example.Assets.Profile.colorGrading.enabled);

            // presets 2 and 3 stay in a level, with their shadows: hard to 30 units, all to 50
            foreach (int level in new[] { 2, 3 })
            {
                PlayerData.Data.QualityLevel = level;
                PlayerData.Data.Save();
                Start("Level1");
                // Saving a preset and restarting Level1 applies it, with hard shadows to 30 for
                // preset 2 and all shadows to 50 for preset 3.
                Assert.Equal(level, QualitySettings.GetQualityLevel());
                Assert.Equal(level == 2 ? ShadowQuality.HardOnly : ShadowQuality.All, QualitySettings.shadows);
                Assert.Equal(level == 2 ? 30f : 50f, QualitySettings.shadowDistance);
            }
        }
    }
}
