/*
 * Checks how a level ends: a win credits rank-scaled rewards to PlayerData, saves them and shows
 * them on the result screen, and a loss leaves the save untouched. Rank comes from Cut, which
 * compares score with the target score; the expected credits, crystals, tech, stored rank and
 * labels are all derived from it. Each test starts a scene, steers or waits, and polls
 * Global.currentMode through Until before reading labels or player data. TakeLeftBranch is used to
 * force a loss, because that route runs through the defence grid. Other tests cover Level2's
 * moving landing zone, a loss while the unit panel is fading, the result buttons, and a challenge
 * started from the hub.
 */
using System;
using System.IO;
using System.Linq;
using Assets.OffenseTD.Core.Managers;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Jobs L15-L18: winning, losing, the result screen and its buttons.
    public class LevelEndTests : Play
    {
        /// <summary>
        /// GameObject.Find returns null for a missing or inactive object, so this throws if the
        /// named label is not on screen yet; callers first wait for the result screen to appear.
        /// </summary>
        static string Label(string name) => GameObject.Find(name).GetComponent<Text>().text;

        /// <summary>
        /// Only units that are active and enabled count, so a squad that has been wiped out gives
        /// an empty array rather than listing fallen units.
        /// </summary>
        static Unit[] Squad() => UnityEngine.Object.FindObjectsOfType<Unit>().Where(u => u.isActiveAndEnabled).ToArray();

        // Runs frames until cond holds (at most max frames).
        void Until(Func<bool> cond, int max = 3000)
        {
            // Checks the condition every 5 frames, so with max 3000 it polls at most 600 times,
            // and the condition may have held up to 4 frames before it is seen. The final assert
            // is what fails the test on a timeout.
            for (int n = 0; n < max && !cond(); n += 5) Do("frames 5");
            Assert.True(cond());
        }

        // In tactical view, the junction tap sends the squad down the left branch, through the defence grid.
        void TakeLeftBranch() => Do("click Tactic", "frames 30", "tap 0 16", "frames 5", "click Tactic", "frames 5");

        // The reward divisor by score against the target: 1 (gold), 2 (silver), 4 (bronze).
        static int Cut(GameManager gm)
        {
            // The float cast avoids integer division: Score 300 against TargetScore 400 gives
            // 0.75, which is at least 0.5 but below 1, so Cut returns 2 (silver).
            float ratio = (float)gm.Score / gm.TargetScore;
            return ratio >= 1 ? 1 : ratio >= 0.5f ? 2 : 4;
        }

        /// <summary>
        /// No input is given, so the squad takes its default route, and the wait is bounded by
        /// Until's 3000 frames.
        /// </summary>
        void WinLevel1() { Start("Level1"); Until(() => Global.currentMode == GameMode.Win); }

        [Fact]
        public void DestroyingTheMarkedTowersWinsWithRewardsSavedAndRanked()
        {
            // Console output is captured so the leaderboard message can be checked, and the
            // finally block restores it so a failed wait does not leave Console redirected for
            // later tests.
            var log = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(log);
            try { WinLevel1(); Do("frames 300"); }
            finally { Console.SetOut(console); }

            GameManager gm = GameManager.instance;
            int cut = Cut(gm);
            // The start of 1000 credits, plus the run's cash, plus the credit reward divided by
            // the rank cut, plus 80% of EndSell truncated by the int cast. For example, with cut 2
            // a CreditReward of 300 adds 150.
            Assert.Equal(1000 + gm.GetCash() + gm.CreditReward / cut + (int)(gm.EndSell * 0.8f), PlayerData.Data.Credits);
            Assert.Equal(20 + gm.GetCrystal() / cut, PlayerData.Data.Crystals);
            Assert.Equal(40 + gm.GetTech() / cut, PlayerData.Data.Tech);
            // Completing level index 0 unlocks index 1.
            Assert.Equal(1, PlayerData.Data.CurrentUnlockedLevel);
            Assert.True(PlayerData.Data.VisitedLevels[0].Completed);
            Assert.Equal(gm.Score, PlayerData.Data.VisitedLevels[0].ScoreAchieved);
            // The stored status is the reverse of the cut: gold 2, silver 1, bronze 0.
            Assert.Equal(cut == 1 ? 2 : cut == 2 ? 1 : 0, PlayerData.Data.VisitedLevels[0].ScoreStatus);
            Assert.Equal(gm.Score, PlayerData.Data.OverallScore);
            Assert.Contains("Reported score to leaderboard False", log.ToString());
            Assert.Contains("interstitial-level-end", AdConsole.Shown);

            // Saved: the file gives the same data back.
            int credits = PlayerData.Data.Credits;
            // Zeroing the in-memory value before Load proves that the credits come back from the
            // saved file.
            PlayerData.Data.Credits = 0;
            PlayerData.Data.Load();
            Assert.Equal(credits, PlayerData.Data.Credits);

            Assert.Equal("Level Completed", Label("ResultTitle"));
            Assert.Equal(gm.Score.ToString(), Label("ResultScore"));
            // The rank label follows the same cut as the rewards.
            Assert.Equal(cut == 1 ? "GOLD" : cut == 2 ? "SILVER" : "BRONZE", Label("ResultRank"));
            // The counts end at what was paid.
            Assert.Equal(gm.GetCrystal() / cut, int.Parse(Label("ResultCrystals")));
            Assert.Equal(gm.GetTech() / cut, int.Parse(Label("ResultTech")));
            // ResultCredits is the net gain above the starting 1000, so it also includes the cash
            // and the EndSell share.
            Assert.Equal(PlayerData.Data.Credits - 1000, int.Parse(Label("ResultCredits")));
        }

        [Fact]
        public void ReachingTheLandingZoneAfterItMovesOnceWinsLevel2()
        {
            Start("Level2");
            Transform zone = GameObject.Find("LandingZone").transform;
            // This waits for the zone to leave z 27. The same position is checked again after the
            // win, which shows that the zone moved only once.
            Until(() => zone.position.z != 27f);
            // This snapshot is taken right after the move, when the music, the speaker and the
            // objective text should all have switched.
            string seen = Do("show");
            Assert.Equal(new Vector3(8f, 0f, 32f), zone.position);
            Assert.Contains("mode: Play", seen);
            Assert.Contains("music: FinalMusic", seen);
            Assert.Contains("Speaker: Pilot", seen);
            Assert.Equal("The landing zone has moved: reach the end of the road.", GameManager.instance.ObjectiveDescription);

            // A 500-frame cap on reaching the moved zone.
            Until(() => Global.currentMode == GameMode.Win, 500);
            Assert.Equal(new Vector3(8f, 0f, 32f), zone.position);
            Assert.Equal("Level Completed", Label("ResultTitle"));
            Assert.Equal(2, PlayerData.Data.CurrentUnlockedLevel);
        }

        [Fact]
        public void LosingEveryUnitOrTheGuardianFailsTheLevelWithNothingSaved()
        {
            Start("Level1");
            // The save file's bytes are snapshotted, or null if there is no file, so the
            // comparison after the loss also catches a file being created.
            string file = Path.Combine(DataPath, "OffenseTD.dat");
            byte[] before = File.Exists(file) ? File.ReadAllBytes(file) : null;
            TakeLeftBranch();
            Until(() => Global.currentMode == GameMode.Lose);
            // The loss comes from an empty squad, not from a timeout.
            Assert.Empty(Squad());
            Do("frames 300");
            Assert.Equal("Level Failed", Label("ResultTitle"));
            Assert.Equal(before, File.Exists(file) ? File.ReadAllBytes(file) : null);
            Assert.Equal(0, PlayerData.Data.CurrentUnlockedLevel);
            // Credits stay at the starting 1000 because nothing was paid.
            Assert.Equal(1000, PlayerData.Data.Credits);

            // Level2: the Guardian that must be kept alive falls at the grid while the others live.
            Start("Level2");
            TakeLeftBranch();
            Until(() => Global.currentMode == GameMode.Lose);
            // The names are ordered so the comparison does not depend on search order, and the two
            // survivors show the loss came from the Guardian alone.
            Assert.Equal(new[] { "Gunner(Clone)", "Rocketeer(Clone)" }, Squad().Select(u => u.name).OrderBy(n => n));
            Assert.Equal("Level Failed", Label("ResultTitle"));
        }

        [Fact]
        public void LossRightAfterClosingTheUnitPanelStillEndsTheLevel()
        {
            // The panel's blur fade is still running when the last unit falls.
            Start("Level1");
            TakeLeftBranch();
            // This waits for the last unit to pass z 26.7 inside the grid. The panel is then
            // opened and closed 12 frames apart, so its blur fade is still running when the unit
            // falls, and the mode must still reach Lose.
            Until(() => Squad().Length == 1 && Squad()[0].transform.position.z > 26.7f);
            Do("click Units", "frames 12", "click Units", "frames 10");
            Assert.Equal(GameMode.Lose, Global.currentMode);
            // Retry must restore Play mode and the full three-unit squad.
            Do("frames 200", "click Retry", "frames 5");
            Assert.Equal(GameMode.Play, Global.currentMode);
            Assert.Equal(3, Squad().Length);
        }

        [Fact]
        public void ResultButtonsGoToTheNextLevelRetryOrTheMenu()
        {
            WinLevel1();
            // After the win's 300 frames the result screen is up, and Continue loads Level2 in
            // Play mode.
            Do("frames 300", "click Continue", "frames 5");
            Assert.Equal("Level2", SceneManager.GetActiveScene().name);
            Assert.Equal(GameMode.Play, Global.currentMode);

            TakeLeftBranch();
            Until(() => Global.currentMode == GameMode.Lose);
            // 200 frames after the loss, the result screen lists Retry as enabled.
            Assert.Contains("ResultChoice \"Retry\" [on]", Do("frames 200", "show"));
            Do("click Retry", "frames 5");
            Assert.Equal("Level2", SceneManager.GetActiveScene().name);
            // Retry reloads the same scene with a full squad.
            Assert.Equal(3, Squad().Length);

            TakeLeftBranch();
            Until(() => Global.currentMode == GameMode.Lose);
            Do("frames 200", "click Menu", "frames 5");
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            // Going to the menu from the result screen must leave Time.timeScale at 1.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TravelChallengeIsWonAtTheLandingZoneAndLevelSelectClearsTheCashTaken()
        {
            WinLevel1();
            Do("frames 300", "click Level Select", "frames 5");
            Assert.Equal("Hub", SceneManager.GetActiveScene().name);
            // The credits are recorded after the win so that the challenge's cost and reward can
            // be measured from them.
            int credits = PlayerData.Data.Credits;

            Do("click Challenge2", "frames 2", "click Start Challenge", "frames 5");
            // Starting the challenge takes 500 credits into play.
            Assert.Equal(500, PlayerCash.GameCash.CashTaken);
            Assert.Equal(Objective.Elimination, GameManager.instance.LevelObjective);
            Until(() => Global.currentMode == GameMode.Win);
            // The 500 credits taken are subtracted, then the cash left, the rank-cut credit reward
            // and a fixed 600 are added.
            Assert.Equal(credits - 500 + GameManager.instance.GetCash() + GameManager.instance.CreditReward / Cut(GameManager.instance) + 600, PlayerData.Data.Credits);
            // After a challenge the Continue button is listed as disabled.
            Assert.Contains("Continue \"Continue\" [off]", Do("frames 300", "show"));

            Do("click Level Select", "frames 5");
            Assert.Equal("Hub", SceneManager.GetActiveScene().name);
            // Going back to the hub clears the cash taken into play.
            Assert.Equal(0, PlayerCash.GameCash.CashTaken);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
