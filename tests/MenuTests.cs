using System.IO;
using System.Linq;
using Assets.OffenseTD.Core.Managers;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Menus: preload, the shop, the store front, the player data file, starting a mission.
    public class MenuTests : Play
    {
        private string DataFile { get { return Path.Combine(DataPath, "OffenseTD.dat"); } }

        // Shop items follow the settings' units: 1 Gunner, 2 Rocketeer, 5 Titan, 6 Reaper, 7 Warden.
        private string View(int k)
        {
            return Do("click ShopItem(Clone)#" + k, "frames 60", "show");
        }

        // M1: a first run seeds the missing currencies (keeping a stored one), loads the data, starts the menu music and moves on.
        [Fact]
        public void PreloadSeedsCurrenciesStartsMusicAndMovesOn()
        {
            PlayerPrefs.SetInt("Credits", 5);
            Start("MainMenu");
            string show = Do("show");
            Assert.Equal(new[] { 5, 40, 20 }, new[] { "Credits", "Tech", "Crystals" }.Select(k => PlayerPrefs.GetInt(k, -1)));
            Assert.Contains("scene: MainMenu", show);
            Assert.Contains("music: MenuMusic", show);
            Assert.Same(PlayerData.Data, Object.FindObjectOfType<PlayerData>());

            PlayerPrefs.SetInt("AssaultSelected", 1);
            Session.Boot("Hub", true);
            Assert.Contains("scene: Hub", Do("frames 5", "show"));
            Assert.False(PlayerPrefs.HasKey("Credits") || PlayerPrefs.HasKey("AssaultSelected"));
        }

        // M2: one item per unit; viewing one spins its preview, fills the details, types the description, sets the button.
        [Fact]
        public void ShopViewsAUnit()
        {
            Start("MainMenu");
            string show = Do("click Shop", "frames 20", "show");
            Assert.Equal(Example.Assets.Settings.Units.Length, show.Split('\n').Count(l => l.Contains("ShopItem(Clone) [on]")));

            Do("click ShopItem(Clone)#5", "frames 2");
            string typed = Object.FindObjectsOfType<UnityEngine.UI.Text>().First(t => t.name == "Description").text;
            Assert.True(typed.Length > 0 && typed.Length < "Titan: Bullet weapon.".Length, typed);
            show = Do("frames 60", "show");
            foreach (string line in new[] { "UnitName: Titan", "Category: Assault", "PriceLabel: Requires", "Price: Blueprint", "LevelPrice: 250$",
                "Role: Attack", "Description: Titan: Bullet weapon.", "TechPrice: 30", "slider HP: 400", "slider HPUpgraded: 650",
                "slider PowerUpgraded: 90", "slider RangeUpgraded: 21", "ShopAction \"Unlock\" [on]", "Unit Titan(Clone) at (0, 0, 12)" })
                Assert.Contains(line, show);
            GameObject preview = GameObject.Find("Titan(Clone)");
            Quaternion turn = preview.transform.rotation;
            Assert.Equal(show, Do("click ShopItem(Clone)#5", "frames 1", "show"));
            Do("frames 10");
            Assert.NotEqual(turn, preview.transform.rotation);

            show = View(7);
            Assert.Contains("Price: Titan", show);
            Assert.Contains("ShopAction \"Locked\" [off]", show);
            Assert.Single(Object.FindObjectsOfType<Unit>());
            Assert.Contains("ShopAction \"Selected\" [off]", View(1));
            Assert.Contains("Price: 25 Crystals", View(6));

            Do("click Close", "frames 30");
            Assert.Empty(Object.FindObjectsOfType<Unit>());
        }

        // M3: unlock with tech, buy with crystals (selects it), select another; the level's unit panel offers the selection.
        [Fact]
        public void ShopUnlocksBuysAndSelectsForTheLevel()
        {
            Start("MainMenu");
            Do("click LoadCrystalVideo", "frames 5", "click WatchCrystalVideo", "frames 5", "click Shop", "frames 20");
            View(5);
            Do("click Unlock", "frames 5");
            Assert.Equal(10, PlayerData.Data.Tech);
            Assert.True(PlayerData.Data.Blueprints.Single(b => b.BlueprintName == "Titan").Acquired);
            Assert.Contains("ShopAction \"Buy\" [off]", Do("show"));
            Assert.Equal("no button to press: Buy", Do("click Buy"));

            Assert.Contains("ShopAction \"Buy\" [on]", View(6));
            Do("click Buy", "frames 5");
            Assert.Equal(5, PlayerData.Data.Crystals);
            Assert.Equal(1, PlayerPrefs.GetInt("Artillery1Purchased"));
            Assert.Equal(1, PlayerPrefs.GetInt("ArtillerySelected"));
            Assert.Contains("ShopAction \"Selected\" [off]", Do("show"));

            Assert.Contains("ShopAction \"Select\" [on]", View(2));
            Do("click Select");
            Assert.Equal(0, PlayerPrefs.GetInt("ArtillerySelected"));
            Assert.Contains("ShopAction \"Select\" [on]", View(6));
            Do("click Select");
            Assert.Equal(1, PlayerPrefs.GetInt("ArtillerySelected"));

            string panel = Do("click Close", "frames 30", "click Level1", "frames 30", "click Units", "frames 30", "click Buy4", "frames 30", "show");
            Assert.Contains("\"Reaper / 300$", panel);
            Assert.DoesNotContain("\"Rocketeer /", panel);
        }

        // M4: the store front shows the four stored ability counts, each under its own name.
        [Fact]
        public void StoreFrontShowsStoredAbilityCounts()
        {
            Start("MainMenu");
            for (int i = 0; i < 4; i++) PlayerData.Data.Abilities[i].Amount = i + 1;
            string show = Do("click Store", "frames 20", "show");
            foreach (string line in new[] { "HealCount: 1", "FocusCount: 2", "FogCount: 3", "StrikeCount: 4" })
                Assert.Contains(line, show);
        }

        // M10: Save writes the file, Load reads every field back, the next run starts from it.
        [Fact]
        public void PlayerDataSavedIsWhereTheNextRunStarts()
        {
            Start("MainMenu");
            PlayerData d = PlayerData.Data;
            d.OverallScore = 77; d.CurrentUnlockedLevel = 1; d.Credits = 1234; d.Tech = 56; d.Crystals = 9; d.CommandLevel = 4;
            d.Abilities[3].Amount = 7; d.Challenges[1].SetValues(300, true); d.Blueprints[4].Acquired = false; d.VisitedLevels[0].Completed = true;
            d.AdsRemoved = true; d.Repair = false; d.LightCount = 3; d.Shadows = ShadowQuality.All; d.ColorGrading = true; d.FirstSpecial = true;
            d.Save();
            Assert.True(File.Exists(DataFile));
            d = new GameObject("Copy").AddComponent<PlayerData>();
            d.Load();
            Assert.Equal(new[] { 77, 1, 1234, 56, 9, 4, 7, 300, 3 },
                new[] { d.OverallScore, d.CurrentUnlockedLevel, d.Credits, d.Tech, d.Crystals, d.CommandLevel, d.Abilities[3].Amount, d.Challenges[1].Score, d.LightCount });
            Assert.True(d.Challenges[1].FinishedOnce && !d.Blueprints[4].Acquired && d.VisitedLevels[0].Completed && d.AdsRemoved && !d.Repair);
            Assert.True(d.Shadows == ShadowQuality.All && d.ColorGrading && d.FirstSpecial);

            Start("MainMenu");
            Assert.Equal(7, PlayerData.Data.Abilities[3].Amount);
            Assert.Contains("Credits: 1234", Do("show"));
        }

        // M10: a file holding another type is refused and loading fails with that error; the data keeps its start values, and the next save replaces the file.
        [Fact]
        public void APlayerDataFileOfAnotherTypeIsRefused()
        {
            Directory.CreateDirectory(DataPath);
            using (FileStream file = File.Create(DataFile))
#pragma warning disable SYSLIB0011
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(file, new System.Collections.Generic.List<string> { "x" });
#pragma warning restore SYSLIB0011
            Session.Boot("MainMenu");
            Session.Execute("frames 5");
            Assert.Contains(EngineHost.Errors, e => e.Contains("Unexpected type in save data"));
            Assert.Equal(1000, PlayerData.Data.Credits);

            // The refused file is closed again: the video's credits are saved over it and the next start loads them.
            foreach (string line in new[] { "click LoadCashVideo", "click WatchCashVideo", "frames 1" }) Session.Execute(line);
            Assert.All(EngineHost.Errors, e => Assert.Contains("Unexpected type in save data", e));
            Start("MainMenu");
            Assert.Equal(1100, PlayerData.Data.Credits);
        }

        // M11: a level button of the menu loads the level as a mission (objective dialogue, menu music replaced).
        [Fact]
        public void ALevelButtonStartsAMission()
        {
            Start("MainMenu");
            string show = Do("click Level1", "frames 60", "show");
            Assert.Contains("scene: Level1  mode: Play", show);
            Assert.Contains("Speaker: Commander", show);
            Assert.Contains("music: Level1Music", show);
            Assert.True(PlayerCash.GameCash.Mission);
        }
    }
}
