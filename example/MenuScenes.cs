/*
 * Builds both menu scenes in code. Preload fills a new PlayerData with starting currencies,
 * abilities, challenge records, blueprints, level records and graphics values, adds run cash and
 * audio, then gives the preload components the next scene name and delete flag from Session. Menu
 * adds a tagged camera, audio, a canvas and a UIManager, then builds each panel and wires its
 * buttons to component methods named by strings, so those strings must match the target methods'
 * names. Both builders read Assets, and Preload also reads Session.Next and Session.DeleteData, so
 * Session.Boot sets all of these before it starts Preload.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.OffenseTD.Core.Ads;
using Assets.OffenseTD.Core.Gameplay;
using Assets.OffenseTD.Core.Levels;
using Assets.OffenseTD.Core.Managers;
using Assets.OffenseTD.Core.UI;
using LanleRex;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;
using static Example.Kit;

namespace Example
{
    // The menu scenes: Preload, and MainMenu / Hub (one builder under two names).
    public static class MenuScenes
    {
        // Preload: the player's data and run cash (kept across scenes), music, first-run currencies, then the next scene.
        public static void Preload()
        {
            // The default credit, tech and crystal amounts come from this settings object, which
            // is also handed to the initializer below.
            GameSettings settings = Assets.Settings;
            var data = Go("PlayerData", null).AddComponent<PlayerData>();
            data.Credits = settings.DefaultCredits;
            data.Tech = settings.DefaultTech;
            data.Crystals = settings.DefaultCrystals;
            data.CommandLevel = 3;
            // Four ability records, each starting with Amount 2. Their order is Heal, Focus, Fog,
            // Strike.
            data.Abilities = new[] { "Heal", "Focus", "Fog", "Strike" }.Select(n => new StoredAbilities { Name = n, Amount = 2 }).ToArray();
            // The Index values 0 and 1 are the same values Menu gives each ChallengeInfo as
            // DataIndex.
            data.Challenges = new[] { new Challenges { Name = "Challenge 1", Index = 0 }, new Challenges { Name = "Challenge 2", Index = 1 } };
            // One BlueprintManager per distinct non-empty BlueprintName, and its acquired flag is
            // taken from the first unit with that name. Units named A, A, B give two entries, A
            // with the first A's flag and B. Units with a null or empty name add nothing.
            data.Blueprints = settings.Units.Where(u => !string.IsNullOrEmpty(u.BlueprintName)).Select(u => u.BlueprintName).Distinct()
                .Select(n => new BlueprintManager(n, settings.Units.First(u => u.BlueprintName == n).BlueprintAcquired)).ToList();
            // One not-completed record per level name, and Index is its position in
            // settings.Levels. The third level gets Index 2.
            data.VisitedLevels = settings.Levels.Select((n, i) => new CompletedLevels(n, false) { Index = i }).ToList();
            // These starting graphics values line up with the button arguments in Menu's graphics
            // panel: TextureLimit 0 is the argument of "Full" and AaLevel 2 is the argument of "AA
            // 2x".
            data.QualityLevel = 3;
            data.TextureLimit = 0;
            data.AaLevel = 2;
            data.Shadows = ShadowQuality.HardOnly;
            data.ShadowRes = ShadowResolution.Medium;
            data.LightCount = 2;
            data.Repair = true;
            Go("PlayerCash", null, typeof(PlayerCash));
            // Menu calls Audio too, so each scene builds its own AudioManager object.
            Audio();
            var start = Go("Preload", null);
            start.AddComponent<PreloadDataInitializer>().Settings = settings;
            var change = start.AddComponent<PreloadLevelChange>();
            // Session.Boot sets Next from the first program argument without a "--" prefix, or
            // "MainMenu" when there is none.
            change.LevelName = Session.Next;
            change.DeleteData = Session.DeleteData;
        }

        /// <summary>
        /// Points the AudioManager at the mixer and its five groups from Assets, and has a
        /// PreloadMusicStarter start the menu music.
        /// </summary>
        private static void Audio()
        {
            var go = Go("AudioManager", null);
            var audio = go.AddComponent<AudioManager>();
            audio.AudioMix = Assets.Mixer;
            audio.MixGroupMusic = Assets.MusicGroup; audio.MixGroupSFX = Assets.SfxGroup; audio.MixGroup2D = Assets.UiGroup;
            audio.MixGroupExplosive = Assets.BoomGroup; audio.MixGroundAmbient = Assets.AmbientGroup;
            go.AddComponent<PreloadMusicStarter>().BackgroundMusic = Assets.MenuMusic;
        }

        // MainMenu and Hub: shop, store front, missions, challenges, map raid, daily reward, ads and graphics settings.
        public static void Menu()
        {
            // MainMenu and Hub both register this method, so the two scenes come out identical.
            GameSettings settings = Assets.Settings;
            // The "MainCamera" tag lets Camera.main find this camera, and Session.Show reads
            // Camera.main to print the camera position.
            var cam = Go("Main Camera", null, new Vector3(0f, 2f, 0f), typeof(Camera));
            cam.tag = "MainCamera";
            Audio();
            var canvas = Canvas("Canvas");
            var ui = Go("UIManager", null);
            var manager = ui.AddComponent<UIManager>();
            ui.AddComponent<GameSettingsMenu>().gameSettings = settings;
            // This LevelSelectUI holds the three currency texts and is handed to the raid's
            // PriorityManagement below.
            var counters = ui.AddComponent<LevelSelectUI>();
            counters.Credits = Text("Credits", canvas);
            counters.Crystals = Text("Crystals", canvas);
            counters.Tech = Text("Tech", canvas);
            manager.MainCamera = cam.GetComponent<Camera>();
            manager.OverlayCanvas = canvas.GetComponent<Canvas>();
            manager.GUIClickSFX = Assets.Click;
            // Blur goes to the UIManager as its background group, and the shop's open and close
            // buttons pass it along with the shop panel.
            var blur = Ui("Blur", canvas, typeof(CanvasGroup), typeof(Image));
            manager.BackgroundBlurR = blur.GetComponent<CanvasGroup>();
            var menu = Ui("Menu", canvas);
            manager.LevelR = menu;

            // Ads (rewarded videos on buttons; the shop banner with the shop)
            var ads = Go("AdsManager", null).AddComponent<AdsManager>();
            ads.GameplayBannerId = "banner-gameplay";
            ads.ShopBannerId = "banner-shop";
            ads.VideoId = "interstitial";
            // The two reward ids are reused in the SetReward calls below, so each reward entry is
            // keyed by the same string the manager holds.
            ads.CashRewardId = "reward-credits";
            ads.CrystalRewardId = "reward-crystals";
            // A cash video is set to reward 100 Credits and a crystal video 10 Crystals.
            GoogleMobileAds.Api.AdConsole.SetReward(ads.CashRewardId, "Credits", 100);
            GoogleMobileAds.Api.AdConsole.SetReward(ads.CrystalRewardId, "Crystals", 10);
            // The four video buttons call methods on RewardRequester, while the two banner buttons
            // target the AdsManager directly.
            var requester = Ui("Ads", menu).AddComponent<RewardRequester>();
            Button("LoadCashVideo", requester.gameObject, "Load Cash Video", requester, "InitCashReward");
            Button("WatchCashVideo", requester.gameObject, "Watch Cash Video", requester, "ShowCashReward");
            Button("LoadCrystalVideo", requester.gameObject, "Load Crystal Video", requester, "InitCrystalReward");
            Button("WatchCrystalVideo", requester.gameObject, "Watch Crystal Video", requester, "ShowCrystalReward");
            Button("Banner", requester.gameObject, "Banner", ads, "ShowBanner");
            Button("HideBanner", requester.gameObject, "Hide Banner", ads, "GpHide");

            // Missions
            foreach (string level in settings.Levels) Button(level, menu, "Play " + level, manager, "MethodOne", level);

            // Shop: one item per unit, its details, the action button
            var shopR = Off(Ui("ShopR", canvas));
            manager.ShopR = shopR;
            var shop = shopR.AddComponent<StandardUI>();
            // Only one ShopItem is built, and it becomes the shop's SecondaryObject. Clicking it
            // sends ViewUnit through its UIShopClickEvent.
            var item = Button("ShopItem", Ui("ShopItems", shopR));
            var itemUI = item.gameObject.AddComponent<StandardUI>();
            itemUI.PrimaryImage = item.GetComponent<Image>();
            var view = item.gameObject.AddComponent<UIShopClickEvent>();
            view.shopEvent = UIShopEvent.ViewUnit;
            Listen(item.onClick, view, "OnClick");
            shop.SecondaryObject = item.gameObject;
            var action = Button("ShopAction", shopR, "");
            // The action button's label is read from its first child, and StandardUI holds it as
            // PrimaryText.
            action.gameObject.AddComponent<StandardUI>().PrimaryText = action.transform.GetChild(0).GetComponent<Text>();
            // This UIShopClickEvent keeps its default shopEvent, unlike the item's, which is set
            // to ViewUnit.
            Listen(action.onClick, action.gameObject.AddComponent<UIShopClickEvent>(), "OnClick");
            shop.AltButtons = new[] { action };
            var detailR = Ui("ShopDetailR", shopR);
            // The detail panel is 400 by 300 units.
            detailR.GetComponent<RectTransform>().sizeDelta = new Vector2(400f, 300f);
            manager.ShopDetailR = detailR;
            var detail = detailR.AddComponent<StandardUI>();
            detail.PrimaryObject = Ui("Details", detailR);
            detail.PrimaryText = Text("ShopCredits", detailR);
            detail.SecondaryText = Text("PriceLabel", detail.PrimaryObject);
            var techCost = Ui("TechCost", detail.PrimaryObject);
            // AltText holds eight texts in a fixed order: the six under Details at indexes 0 to 5,
            // then TechPrice at 6 and ShopTech at 7.
            detail.AltText = new[] { "UnitName", "Category", "Price", "LevelPrice", "Role", "Description" }.Select(n => Text(n, detail.PrimaryObject))
                .Concat(new[] { Text("TechPrice", techCost), Text("ShopTech", detailR) }).ToArray();
            // Six sliders with a 0 to 1000 range, in base and upgraded pairs for HP, Power and
            // Range.
            detail.AltSlider = new[] { "HP", "HPUpgraded", "Power", "PowerUpgraded", "Range", "RangeUpgraded" }.Select(n => Slider(n, detail.PrimaryObject, 0f, 1000f)).ToArray();
            // Opening the shop also shows the shop banner, and the close button below hides it, so
            // the banner follows the panel.
            var shopOpen = Click("Shop", menu, "Shop", UIEvent.Shop, new[] { shopR, blur }, new[] { menu });
            Listen(shopOpen.GetComponent<Button>().onClick, ads, "ShowShopBanner");
            var shopClose = Click("ShopClose", shopR, "Close", UIEvent.Shop, new[] { shopR, blur }, new[] { menu });
            Listen(shopClose.GetComponent<Button>().onClick, ads, "ShopHide");

            // Store front: the stored ability counts
            var shopC = Off(Ui("ShopC", canvas));
            manager.ShopC = shopC;
            // Four ability count texts on the store front, in the order Heal, Fog, Focus, Strike.
            shopC.AddComponent<StandardUI>().AltText = new[] { "HealCount", "FogCount", "FocusCount", "StrikeCount" }.Select(n => Text(n, shopC)).ToArray();
            Click("Store", menu, "Store", UIEvent.PreShopSelect, new[] { shopC }, new[] { menu });
            Click("StoreClose", shopC, "Back", UIEvent.PreShopSelect, new[] { shopC }, new[] { menu });

            // Challenges: two entries (the second unlocked by the first level), a shared start button
            var list = Ui("Challenges", menu);
            var challenges = list.AddComponent<ChallengeManager>();
            var starter = Button("StartChallenge", list, "Start Challenge");
            // The three reward panels, the start button and the mission texts are shared by both
            // challenge entries.
            GameObject cash = Ui("CashReward", list), crystal = Ui("CrystalReward", list), tech = Ui("TechReward", list);
            Text(cash.name + "Text", cash); Text(crystal.name + "Text", crystal); Text(tech.name + "Text", tech);
            Text missionTitle = Text("MissionTitle", list), missionText = Text("MissionDescription", list);
            // Builds two entries, i = 0 and i = 1. Name, type, description and objective are
            // picked by i.
            for (int i = 0; i < 2; i++)
            {
                var b = Button("Challenge" + (i + 1), list);
                var c = b.gameObject.AddComponent<ChallengeInfo>();
                Listen(b.onClick, c, "BecomeSelected");
                c.ChallengeManager = challenges;
                c.Challenges = list;
                c.CashObj = cash; c.CrystalObj = crystal; c.TechObj = tech;
                c.ScoreInfo = Ui("ScoreInfo", b.gameObject);
                c.Score = Text("Score" + (i + 1), c.ScoreInfo);
                c.Title = Ui("Title", b.gameObject);
                Text("Title" + (i + 1), c.Title);
                c.Lock = Image("Lock", b.gameObject).gameObject;
                // DataIndex matches the Index of the challenge record Preload created.
                c.DataIndex = i;
                c.ChallengeNumber = i;
                c.Level = "Level1";
                c.ChallegeStarter = starter;
                c.MissionTitle = missionTitle;
                c.MissionDescription = missionText;
                c.Name = i == 0 ? "Lone Raider" : "Shield Wall";
                c.ChallengeType = i == 0 ? "Destroy with one unit" : "Reach the landing zone";
                c.Description = i == 0 ? "Destroy the marked towers." : "Travel to the landing zone.";
                // Rewards scale with i + 1. The first entry gives 300 cash, 10 crystals and 50
                // tech, the second 600, 20 and 100.
                c.CashReward = 300 * (i + 1); c.CrystalReward = 10 * (i + 1); c.TechReward = 50 * (i + 1);
                c.Command = i + 1;
                // The first challenge starts with the first unit in settings and the second with
                // the first two, each at full HP and sellable. With fewer units in settings, Take
                // yields fewer.
                c.Units = settings.Units.Take(i + 1).Select(u => new UnitSetup { StartingUnit = u, StartingHP = u.TotalHP, IsSellable = true }).ToArray();
                c.ObjectiveNumber = i == 0 ? 2 : 0;
                c.Objective = i == 0 ? "Destroy the marked towers" : "Reach the landing zone";
            }

            // Map raid: shift the reward between tech and cash, then raid the selected target
            var raid = Ui("Raid", menu);
            // The raid target offers 100 tech, 200 credits and 5 crystals before priority shifts.
            var target = Go("RaidTarget", raid).AddComponent<LevelInfo>();
            target.TechToGive = 100; target.CreditsToGive = 200; target.CrystalsToGive = 5;
            var priority = raid.AddComponent<PriorityManagement>();
            priority.TargetDetails = raid.AddComponent<TargetDetails>();
            // TargetDetails is added to the raid object and points at the target above.
            priority.TargetDetails.SelectedInfo = target;
            priority.LevelSelectUI = counters;
            priority.TechPriority = Text("TechPriority", raid);
            priority.CashPriority = Text("CashPriority", raid);
            priority.TechToGive = Text("TechToGive", raid);
            priority.CashToGive = Text("CashToGive", raid);
            priority.CrystalsToGive = Text("CrystalsToGive", raid);
            priority.CrystalCost = Text("CrystalCost", raid);
            priority.Energy = Image("Energy", raid);
            priority.EnergyS = Sprite();
            priority.Crystal = Sprite();
            priority.ErrorSound = Clip("Error");
            priority.NormalSound = Clip("Step");
            // Priority gets 0 from "More Cash" and 1 from "More Tech".
            Button("MoreCash", raid, "More Cash", priority, "Priority", 0);
            Button("MoreTech", raid, "More Tech", priority, "Priority", 1);
            Button("StartRaid", raid, "Raid", priority, "MapRaid");

            // Daily reward: a notice with the claim button while a prize is available
            var daily = Ui("DailyRewards", menu);
            var rewards = daily.AddComponent<DailyRewards>();
            // Six rewards, two currencies and one of each ability, each with a sprite from R.
            rewards.rewards = new List<Reward> { R("Credits", 250), R("Crystals", 5), R("Heal", 1), R("Focus", 1), R("Fog", 1), R("Strike", 1) };
            var claim = daily.AddComponent<DailyReward>();
            daily.AddComponent<IntegrationDailyRewards>();
            var notice = Ui("DailyNotice", daily);
            daily.AddComponent<NotificationController>().DailyRewardNotice = notice;
            // The claim button runs OnClaimPrizeDailyRewards and then ClaimPrize, because the
            // listener below is added after the button's own target.
            var claimButton = Button("Claim", notice, "Claim Reward", claim, "OnClaimPrizeDailyRewards");
            Listen(claimButton.onClick, rewards, "ClaimPrize");

            // Graphics settings: preset dropdown and per-setting button groups
            var gfx = Ui("Graphics", menu);
            var quality = gfx.AddComponent<QualityController>();
            quality.Initialize = true;
            quality.Main = Assets.Profile;
            quality.QualityList = Dropdown("Quality", gfx, quality, "ChangeQualitySettings");
            var warning = Ui("Warning", gfx, typeof(CanvasGroup), typeof(Text));
            quality.WarningMessage = warning.GetComponent<CanvasGroup>();
            // An alpha of 0 hides the warning at the start.
            quality.WarningMessage.alpha = 0f;
            // Each label's button passes the argument at the same index: Quarter sends 2, Half
            // sends 1 and Full sends 0.
            quality.TextureQuality = Group(gfx, quality, "ChangeTextureLevel", "Texture", new object[] { 2, 1, 0 }, "Quarter", "Half", "Full");
            quality.AntiAliasing = Group(gfx, quality, "ChangeAALevel", "AA", new object[] { 0, 2, 4, 8 }, "AA Off", "AA 2x", "AA 4x", "AA 8x");
            quality.Shadows = Group(gfx, quality, "ChangeShadowLevel", "Shadows", new object[] { 0, 1 }, "Shadows Off", "Shadows On");
            quality.ShadowQuality = Group(gfx, quality, "ChangeShadowResolution", "ShadowRes", new object[] { 0, 1, 2 }, "Shadow Low", "Shadow Medium", "Shadow High");
            quality.LightQuality = Group(gfx, quality, "ChangeLightCount", "Lights", new object[] { 1, 2, 3 }, "1 Light", "2 Lights", "3 Lights");
            quality.ColorGrading = Group(gfx, quality, "ChangeColorGrading", "Grading", new object[] { false, true }, "Grading Off", "Grading On");
            Button("SaveSettings", gfx, "Save Settings", quality, "SaveSettings");
        }

        /// <summary>
        /// Pairs each label with args at the same index and names the buttons name plus index, so
        /// the AA group becomes AA0 to AA3. args needs at least as many entries as labels, or
        /// args[i] throws.
        /// </summary>
        private static Button[] Group(GameObject parent, Object target, string method, string name, object[] args, params string[] labels)
        {
            return labels.Select((l, i) => Button(name + i, parent, l, target, method, args[i])).ToArray();
        }

        /// <summary>
        /// Builds a Reward for the daily list with a sprite from Sprite().
        /// </summary>
        private static Reward R(string unit, int amount)
        {
            return new Reward { unit = unit, reward = amount, sprite = Sprite() };
        }
    }
}
