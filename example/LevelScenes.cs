/*
 * Registers two scenes, Level1 and Level2, that the same Build method assembles. The escort flag
 * chooses the objective, the squad, the music, the score targets and which towers count as
 * targets. Build creates the camera and environment, then the managers, then wires the
 * GameManager, the path graph, the towers, the triggers and the decor, and finally hands its
 * objects to Hud for the interface. Later steps use values returned by earlier ones. The generator
 * feeds the optional objective and the defence grid, and the tower flags decide which target
 * markers exist.
 */
using System.Linq;
using Assets.OffenseTD.Core.Ads;
using Assets.OffenseTD.Core.Gameplay;
using Assets.OffenseTD.Core.Managers;
using MirzaBeig.ParticleSystems;
using UmbraEvolution;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Kit;

namespace Example
{
    // Level1 (destroy the marked towers) and Level2 (escort the Guardian to a landing zone that moves once) share one map; taps:
    // junction (0 16; right branch to (8 34), left through the defence grid to (-8 34)), crate (-4 2), towers (6 6) (16 30) (-6 10) (-26 30).
    public static class LevelScenes
    {
        /// <summary>
        /// The junction position is reused for the junction node, and the crate position for the
        /// collectable crate.
        /// </summary>
        public static readonly Vector3 Junction = new Vector3(0f, 0f, 16f), Crate = new Vector3(-4f, 0f, 2f);

        public static void Register()
        {
            // Each scene name maps to Build with its own escort flag.
            EngineHost.RegisterScene("Level1", () => Build(false));
            EngineHost.RegisterScene("Level2", () => Build(true));
        }

        static void Build(bool escort)
        {
            // Camera, light, culling, low-end assistant, storm
            var cam = Go("Main Camera", null, new Vector3(0f, 15f, -5f), typeof(Camera), typeof(CameraFollow), typeof(PerLayerCulling));
            cam.tag = "MainCamera";
            // Tilted 70 degrees down from (0, 15, -5), looking toward positive z where the map
            // lies.
            cam.transform.rotation = Quaternion.Euler(70f, 0f, 0f);
            var camera = cam.GetComponent<Camera>();
            var follow = cam.GetComponent<CameraFollow>();
            follow.MinXLimit = -30f; follow.MaxXLimit = 30f; follow.MinZLimit = -20f; follow.MaxZLimit = 50f;
            var culling = cam.GetComponent<PerLayerCulling>();
            // These names must match the layer names set in Assets.Build. Each layer gets a
            // 40-unit cull distance.
            culling.layerCullInfos = new[] { "Crystals", "Rocks", "Trees", "Ground", "Objects" }.Select(n => new PerLayerCulling.LayerCullInfo { layerName = n, cullDistance = 40f }).ToArray();
            Go("EventSystem", null, typeof(EventSystem));
            var sun = Go("Sun", null, typeof(Light)).GetComponent<Light>();
            var lights = Go("Lights", null);
            Go("Lamp", lights, new Vector3(4f, 3f, 12f), typeof(Light));
            var flicker = Go("FlickerLamp", lights, new Vector3(-4f, 3f, 20f), typeof(Light), typeof(LightFlicker)).GetComponent<LightFlicker>();
            flicker.MinSpeed = 0.1f; flicker.MaxSpeed = 0.5f;
            var storm = Go("Storm", null, typeof(ParticleSystems));
            Go("Rain", storm, typeof(ParticleSystem));
            var low = Go("LowDeviceAssistant", null, typeof(LowDeviceAssistant), typeof(FPSCounter));
            var assistant = low.GetComponent<LowDeviceAssistant>();
            assistant.LightSource = sun; assistant.LightHolder = lights.transform; assistant.LayerCulling = culling; assistant.Cam = camera;
            assistant.Fps = low.GetComponent<FPSCounter>(); assistant.Storms = new[] { storm };
            // The ground collider is 120 by 1 by 120, centred at y -0.5, so its top is at y 0 and
            // it spans z -45 to 75, covering every position used here. It sits on GroundLayer, the
            // layer gm.GroundLayer masks.
            Layer(Go("Ground", null, new Vector3(0f, -0.5f, 15f), typeof(BoxCollider)), Assets.GroundLayer).GetComponent<BoxCollider>().size = new Vector3(120f, 1f, 120f);

            // Managers
            var gm = Add<GameManager>("GameManager", null);
            var ui = Add<UIManager>("UIManager", null);
            var grid = Add<Grid>("Grid", null);
            grid.GridSize = 2f;
            var paths = Add<PathManager>("PathManager", null);
            var nav = Add<PathNavigation>("PathNavigation", null);
            nav.MovementSpeed = 5f;
            var pool = Add<PoolManager>("PoolManager", null);
            pool.PreSpawnAmount = 2;
            pool.PrespawnObject = new[] { Assets.Bullet, Assets.Muzzle, Assets.Impact };
            var audio = Add<AudioManager>("AudioManager", null);
            audio.AudioMix = Assets.Mixer; audio.MixGroupMusic = Assets.MusicGroup; audio.MixGroupSFX = Assets.SfxGroup;
            audio.MixGroup2D = Assets.UiGroup; audio.MixGroupExplosive = Assets.BoomGroup; audio.MixGroundAmbient = Assets.AmbientGroup;
            var ads = Go("Ads", null, typeof(AdsManager), typeof(AdRequester)).GetComponent<AdsManager>();
            ads.GameplayBannerId = "banner-gameplay"; ads.ShopBannerId = "banner-shop"; ads.VideoId = "interstitial-level-end";
            ads.CashRewardId = "rewarded-cash"; ads.CrystalRewardId = "rewarded-crystals";
            var quality = Add<QualityController>("QualityController", null);
            quality.SoftInitialize = true; quality.Main = Assets.Profile;
            var targets = Add<TargetIndicator>("TargetIndicator", null);

            // Objective and squad
            gm.GameSettings = Assets.Settings;
            // Masks from layer numbers: 1 << 8 = 256 for ground, and 1 << 10 = 1024 for the
            // tappable layer that nodes, the crate and pickups sit on.
            gm.GroundLayer = 1 << Assets.GroundLayer; gm.InteractableElements = 1 << Assets.TouchLayer;
            gm.UnitSlot = 4; gm.UnitSpacing = 3f; gm.FastFowardSpeed = 2f; gm.StartingScore = 0; gm.StartingCash = 300;
            // One zero count per ability. Four matches the four abilities in Settings and the four
            // ability buttons in Hud.
            gm.StartingAbilityAmount = new int[4];
            gm.TacticalEnterSFX = Assets.TacticIn; gm.TacticalExitSFX = Assets.TacticOut; gm.MainMenuScene = "MainMenu";
            gm.LevelObjective = escort ? Objective.Escort : Objective.Destroy;
            gm.ObjectiveDescription = escort ? "Escort the Guardian to the landing zone." : "Destroy the gun tower and the missile tower.";
            gm.TargetScore = escort ? 300 : 400; gm.CreditReward = escort ? 300 : 200;
            gm.NextLevelScene = escort ? "Hub" : "Level2";
            gm.BackgroundMusic = escort ? Assets.Level2Music : Assets.Level1Music;
            // Only the escort level gets the ActiveRange prefab.
            gm.ActiveRange = escort ? Assets.ActiveRange : null; gm.ActiveRangeDistance = 20f;
            // In the escort the Guardian comes first and is marked MustBeKeptAlive. In Level1 the
            // Rocketeer starts at upgrade level 2.
            gm.StartingUnits = escort
                ? new[] { new UnitSetup(0) { StartingUnit = Assets.Guardian, MustBeKeptAlive = true }, new UnitSetup(0) { StartingUnit = Assets.Gunner }, new UnitSetup(0) { StartingUnit = Assets.Rocketeer } }
                : new[] { new UnitSetup(0) { StartingUnit = Assets.Gunner }, new UnitSetup(0) { StartingUnit = Assets.Guardian }, new UnitSetup(0) { StartingUnit = Assets.Rocketeer, StartingUpgradeLevel = 2 } };

            // Path: nodes under the grid, a junction with two branches
            var nodes = Go("Nodes", grid.gameObject);
            Node start = NewNode("Start", nodes, 0f, 0f, NodeType.StartNode), a = NewNode("Node A", nodes, 0f, 8f, NodeType.LinkNode);
            Node j = NewNode("Junction", nodes, Junction.x, Junction.z, NodeType.IntersectionNode);
            Node b1 = NewNode("Node B1", nodes, 8f, 24f, NodeType.LinkNode), b2 = NewNode("End B", nodes, 8f, 34f, NodeType.EndNode);
            Node c1 = NewNode("Node C1", nodes, -8f, 24f, NodeType.LinkNode), c2 = NewNode("End C", nodes, -8f, 34f, NodeType.EndNode);
            // Links are listed in both directions, and each end links back only to its branch
            // node. The chain runs Start, A, Junction, then B1 and End B on the right, and C1 and
            // End C on the left.
            start.LinkNodes = new[] { a }; a.LinkNodes = new[] { start, j }; j.LinkNodes = new[] { a, b1, c1 };
            b1.LinkNodes = new[] { j, b2 }; c1.LinkNodes = new[] { j, c2 }; b2.LinkNodes = new[] { b1 }; c2.LinkNodes = new[] { c1 };
            paths.StartNode = start; paths.NodeParent = nodes; paths.CurveAmount = 1f; paths.PathElevation = 0.01f;
            paths.Path = Go("Path", null, typeof(MeshFilter), typeof(MeshRenderer));
            paths.PathMaterial = Assets.PathMaterial; paths.PathClick = Assets.PathClick;
            paths.meshBuilder = new MeshBuilder { CurveStep = 5, Width = 1f };

            // Towers (two must be destroyed in Level1; the laser tower drops a Heal pickup), the generator and the damage control
            var holder = Go("Towers", null);
            // !escort makes the gun and missile towers mandatory only in Level1. In Level2 no
            // tower must be destroyed.
            var gun = Place(Assets.GunTower, holder, 6f, 6f, !escort);
            var missile = Place(Assets.MissileTower, holder, 16f, 30f, !escort);
            var laser = Place(Assets.LaserTower, holder, -6f, 10f, false);
            // Fields[0] is the Heal field, built first in Assets.Build.
            laser.dropAbility = new[] { Assets.Fields[0] };
            var generator = Place(Assets.Generator, holder, -26f, 30f, false);
            var control = Add<DamageControll>("DamageControl", null);
            control.TowerHolder = holder.transform; control.Increase = false; control.Amount = 4f;
            // ObstacleLayer is the layer Armed puts into every unit's and tower's ObstacleMask.
            Layer(Go("Boulder", null, new Vector3(20f, 0f, 2f), typeof(BoxCollider)), Assets.ObstacleLayer);

            // Triggers: music changer, optional objective (destroy the generator), defence grid, destination (ends a travel or escort objective)
            var changer = Trigger("MusicChanger", 0f, 12f, new Vector3(6f, 4f, 1f)).AddComponent<MusicChanger>();
            changer.BgMusic = Assets.ChangerMusic; changer.Collider = changer.GetComponent<BoxCollider>();
            // If these numbers are zero-based indices into DialogueScenario in Hud, MessageNumber
            // 3, Dialogue 2 and DialogueNumber 1 pick the commander's warning, the engineer and
            // the pilot, so reordering that array changes them.
            changer.ReadNewMessage = true; changer.MessageNumber = 3;
            // The barrier stands at z 14, just before the junction, and is handed to the changer
            // to switch off.
            changer.ToDisable = new[] { Go("Barrier", null, new Vector3(0f, 0f, 14f)) };
            var beacon = Decor("Beacon", -24f, 26f, "Objects");
            beacon.AddComponent<MaterialSwap>().tacticalMaterial = Assets.TacticalMaterial;
            // The beacon's swap component starts disabled, unlike the swaps on the rocks and
            // crystals.
            beacon.GetComponent<MaterialSwap>().enabled = false;
            // This trigger sits at (-4, 20), on the left just past the junction. It names the
            // generator as the thing to destroy and the beacon at (-24, 26), near the generator,
            // as its location.
            var optional = Trigger("OptionalObjective", -4f, 20f, new Vector3(3f, 4f, 3f)).AddComponent<MultipleObjective>();
            optional.ByDestruction = true; optional.Destroyable = generator.transform; optional.Location = beacon.transform; optional.Dialogue = 2;
            // The defence grid straddles the left branch at z 29, between C1 (z 24) and End C (z
            // 34), and is tied to the generator and to the optional objective.
            var defence = Trigger("DefenceGrid", -8f, 29f, new Vector3(6f, 4f, 2f)).AddComponent<DefenseGrid>();
            var field = Go("GridField", defence.gameObject, typeof(ParticleSystems));
            Go("Sparks", field, typeof(ParticleSystem));
            defence.Generator = generator.transform; defence.Ps = new[] { field.GetComponent<ParticleSystems>() }; defence.OtherObjective = optional;
            defence.Sound = Go("GridHum", defence.gameObject, typeof(AudioSource));
            // Only mandatory towers get markers. Level1 ends with three (gun, missile, landing
            // zone) and Level2 with just the landing zone. MustBeDestroyed was set by Place above.
            var marks = new[] { gun, missile }.Where(t => t.MustBeDestroyed).Select(t => Marker(t.gameObject)).ToList();
            var zone = Go("LandingZone", null, new Vector3(8f, 0f, 27f));
            var point = Trigger("Destination", 8f, 27f, new Vector3(6f, 4f, 2f)).AddComponent<DestinationPoint>();
            // SetParent keeps the world position, so the trigger stays at (8, 27) under the zone.
            point.transform.SetParent(zone.transform);
            // On the right branch the first stop is at z 27, between B1 and End B. The next
            // position is at z 32, near End B.
            point.Multistage = true; point.NextPosition = Go("LandingZone2", null, new Vector3(8f, 0f, 32f)).transform;
            point.DialogueNumber = 1; point.NewMessage = "The landing zone has moved: reach the end of the road."; point.NewBgMusic = Assets.FinalMusic;
            marks.Add(Marker(zone));
            targets.Targets = marks.ToArray();

            // Collectable crate and moving decor
            var crate = Layer(Go("Crate", null, Crate, typeof(SphereCollider)), Assets.TouchLayer);
            // The crate's sphere is raised by 0.5, so it sits on the ground.
            crate.GetComponent<SphereCollider>().center = new Vector3(0f, 0.5f, 0f);
            var loot = crate.AddComponent<Collectable>();
            loot.Name = "Supply Crate"; loot.PlayerCollected = true; loot.ScoreReward = 50; loot.CashReward = 150; loot.CrystalReward = 5;
            Decor("Windmill", 14f, 2f, "Objects").AddComponent<Spin>().Speed = 45f;
            Decor("Radar", -14f, 2f, "Objects").AddComponent<ComponentRotator>().RotationSpeed = 90f;
            Decor("Rocks", 10f, 14f, "Rocks").AddComponent<MaterialSwap>().tacticalMaterial = Assets.TacticalMaterial;
            Decor("Crystals", -12f, 16f, "Crystals").AddComponent<MaterialSwap>().tacticalMaterial = Assets.TacticalMaterial;
            Decor("Trees", 12f, 40f, "Trees");

            Hud(ui, gm, camera, quality);
        }

        static Node NewNode(string name, GameObject parent, float x, float z, NodeType type)
        {
            // The node and its Direction and PathIndicator children all sit at (x, 0, z). Layer
            // then puts the whole node on TouchLayer.
            var go = Go(name, parent, new Vector3(x, 0f, z));
            var node = go.AddComponent<Node>();
            node.NodeType = type;
            node.directionIndicator = Go("Direction", go, new Vector3(x, 0f, z), typeof(MeshRenderer));
            node.pathIndicator = Go("PathIndicator", go, new Vector3(x, 0f, z), typeof(MeshFilter), typeof(MeshRenderer));
            Layer(go, Assets.TouchLayer);
            return node;
        }

        static Tower Place(Tower prefab, GameObject holder, float x, float z, bool must)
        {
            // Instantiate appends "(Clone)" to the name, so the prefab name is restored.
            var t = Object.Instantiate(prefab, new Vector3(x, 0f, z), Quaternion.identity);
            t.name = prefab.name;
            t.transform.SetParent(holder.transform);
            t.MustBeDestroyed = must;
            return t;
        }

        static GameObject Marker(GameObject target)
        {
            // Made a child of the target, 4 units above it, and inactive until something turns it
            // on.
            var mark = Go("TargetMarker", target, target.transform.position + new Vector3(0f, 4f, 0f), typeof(MeshRenderer));
            mark.SetActive(false);
            return mark;
        }

        static GameObject Trigger(string name, float x, float z, Vector3 size)
        {
            var go = Go(name, null, new Vector3(x, 0f, z), typeof(BoxCollider));
            var box = go.GetComponent<BoxCollider>();
            // The centre is raised by half the height, so the box rests on the ground: a height of
            // 4 gives centre 2 and spans 0 to 4.
            box.isTrigger = true; box.size = size; box.center = new Vector3(0f, size.y / 2f, 0f);
            return go;
        }

        static GameObject Decor(string name, float x, float z, string layer)
        {
            var go = Go(name, null, new Vector3(x, 0f, z));
            Go(name + "Mesh", go, new Vector3(x, 0f, z), typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Material(name);
            // NameToLayer relies on the names Assets.Build sets: Objects gives 18, Rocks 16,
            // Crystals 15 and Trees 17. An unknown name would give -1.
            return Layer(go, LayerMask.NameToLayer(layer));
        }

        // HUD: score and cash, tactic, unit, fast-forward and option buttons, abilities, unit slots and panel,
        // option screen with the volume slider, message, dialogue, blur and result screen; overlay with the unit bar.
        static void Hud(UIManager ui, GameManager gm, Camera camera, QualityController quality)
        {
            var overlay = Canvas("Overlay");
            var hud = Canvas("HUD");
            ui.MainCamera = camera; ui.OverlayCanvas = overlay.GetComponent<Canvas>(); ui.HUDCanvas = hud.GetComponent<Canvas>();
            ui.GUIClickSFX = Assets.Click; ui.CameraTacticHeight = 10f; ui.CameraTacticSpeed = 50f; ui.CameraTacticBGColor = Color.black;
            ui.PositiveStatColor = Color.green; ui.RegularStatColor = Color.white; ui.NegativeStatColor = Color.red;
            ui.StarAchieved = Assets.Stars; ui.Indicator = Assets.Indicator;

            // Std gives each block a StandardUI, whose Primary, Secondary and Alt slots are filled
            // per block.
            var stat = Std(Ui("UnitStat", overlay));
            stat.PrimarySlider = Slider("HealthBar", stat.gameObject); stat.PrimaryImage = Image("HealthFill", stat.PrimarySlider.gameObject);
            stat.SecondarySlider = Slider("ShieldBar", stat.gameObject); stat.SecondaryImage = Image("ShieldFill", stat.SecondarySlider.gameObject);
            // Three level images, as many as each unit's upgrade tiers.
            stat.AltImages = Enumerable.Range(1, 3).Select(i => Image("Level" + i, stat.gameObject)).ToArray();
            ui.UnitStat = stat.transform;

            var points = Ui("Points", hud);
            ui.GamePointsR = points;
            ui.ScoreTextValue = Text("Score", points, "0");
            ui.CashTextValue = Text("Cash", points, "0$");

            var blur = Ui("Blur", hud, typeof(CanvasGroup), typeof(Image));
            ui.BackgroundBlurR = blur.GetComponent<CanvasGroup>();

            // Abilities
            var abilities = Std(Ui("Abilities", hud));
            ui.AbilitySetR = abilities.gameObject;
            // Four ability buttons, each with its own AbilityClickEvent whose OnClick is hooked to
            // that button.
            abilities.AltButtons = Enumerable.Range(1, 4).Select(i =>
            {
                var b = Button("Ability" + i, abilities.gameObject);
                var click = b.gameObject.AddComponent<AbilityClickEvent>();
                click.ClickEvent = UIEvent.Ability;
                click.AbilityLabel = Text("Ability" + i + "Label", b.gameObject);
                click.AmountLabel = Text("Ability" + i + "Amount", b.gameObject);
                click.AbilityIcon = Image("Ability" + i + "Icon", b.gameObject);
                click.AbilityCharge = Image("Ability" + i + "Charge", b.gameObject);
                click.AbilityButton = b;
                Listen(b.onClick, click, "OnClick");
                return b;
            }).ToArray();

            // Unit slots and the unit panel (upgrade / sell, or buy)
            var selection = Off(Ui("UnitSelection", hud));
            ui.UnitSelectionR = selection;
            ui.UnitUISlot = Enumerable.Range(1, 4).Select(i =>
            {
                var slot = Std(Ui("Slot" + i, selection));
                slot.PrimaryImage = Image("Icon" + i, slot.gameObject);
                slot.AltImages = new[] { Image("Health" + i, slot.gameObject), Image("Shield" + i, slot.gameObject) };
                var pips = Std(Ui("Pips" + i, slot.gameObject));
                pips.AltImages = Enumerable.Range(1, 3).Select(k => Image("Pip" + i + "." + k, pips.gameObject)).ToArray();
                slot.PrimaryObject = pips.gameObject;
                // Each slot has an unlabelled Unit button and a "+" Buy button, each with its own
                // UISlotClickEvent.
                slot.AltButtons = new[] { SlotButton("Unit" + i, slot.gameObject, null), SlotButton("Buy" + i, slot.gameObject, "+") };
                return slot;
            }).ToArray();
            // The option panel holds the upgrade/sell panel as its Primary object and the buy
            // panel as its Secondary, both off at start.
            var option = Std(Off(Ui("UnitOption", selection)));
            option.GetComponent<RectTransform>().sizeDelta = new Vector2(320f, 220f);
            ui.UnitOptionR = option.gameObject;
            var upgrade = Std(Off(Ui("UpgradePanel", option.gameObject)));
            var sell = Event("Sell", upgrade.gameObject, null, UIEvent.SellUnit);
            var up = Event("Upgrade", upgrade.gameObject, null, UIEvent.UpgradeUnit);
            upgrade.AltButtons = new[] { sell, up };
            upgrade.AltText = new[] { Text("SellValue", sell.gameObject), Text("UpgradePrice", up.gameObject) };
            var sellInfo = Std(Ui("SellInfo", upgrade.gameObject));
            sellInfo.AltText = new[] { Text("SellLabel", sellInfo.gameObject) };
            var stats = Std(Ui("Stats", upgrade.gameObject));
            stats.AltText = new[] { "HP", "Damage", "Range", "Shield" }.Select(n => Text(n + "Stat", stats.gameObject)).ToArray();
            upgrade.PrimaryObject = sellInfo.gameObject; upgrade.SecondaryObject = stats.gameObject;
            var shop = Std(Off(Ui("BuyPanel", option.gameObject)));
            var item = Event("Item", shop.gameObject, null, UIEvent.BuyUnit);
            var itemUi = Std(item.gameObject);
            itemUi.PrimaryText = Text("ItemName", item.gameObject); itemUi.SecondaryText = Text("ItemPrice", item.gameObject);
            itemUi.PrimaryImage = Image("ItemIcon", item.gameObject);
            itemUi.AltText = new[] { "HP", "Damage", "Range", "Shield" }.Select(n => Text("Item" + n, item.gameObject)).ToArray();
            shop.PrimaryObject = item.gameObject;
            option.PrimaryObject = upgrade.gameObject; option.SecondaryObject = shop.gameObject;

            // Option screen: volume, resume and menu; the graphics switches the soft initialise touches stay on the HUD
            var options = Std(Off(Ui("OptionScreen", hud)));
            ui.OptionScreenR = options.gameObject;
            // The range -80 to 0 follows the mixer's decibel attenuation scale. It starts at 0,
            // the top of that range.
            var volume = Slider("Volume", options.gameObject, -80f, 0f, 0f);
            var slide = volume.gameObject.AddComponent<UIClickEvent>();
            slide.ClickEvent = UIEvent.Volume;
            Listen(volume.onValueChanged, slide, "OnSlide");
            options.PrimarySlider = volume;
            // Because the graphics controls sit on the HUD, the completed event lists them among
            // the controls it hides.
            var graphics = Ui("Graphics", hud);
            quality.QualityList = Dropdown("Quality", graphics);
            // Listen passes 0 or 1 as the argument to ChangeShadowLevel.
            quality.Shadows = new[] { Button("ShadowsOff", graphics, "Shadows Off", quality, "ChangeShadowLevel", 0), Button("ShadowsOn", graphics, "Shadows On", quality, "ChangeShadowLevel", 1) };
            // The option screen and the blur, passed together to both the Resume and Options
            // buttons.
            var pause = new[] { options.gameObject, blur };
            Event("Resume", options.gameObject, "Resume", UIEvent.Option, pause);
            Event("Menu", options.gameObject, "Menu", UIEvent.ReturnToMenu);

            // HUD buttons
            ui.TacticR = Event("Tactic", hud, "Tactic", UIEvent.Tactic).gameObject;
            // Shows the slot panel and the blur, and hides the ability bar.
            ui.UnitR = Event("Units", hud, "Units", UIEvent.UnitSelect, new[] { selection, blur }, new[] { abilities.gameObject }).gameObject;
            ui.FastFowardR = Event("FastForward", hud, ">>", UIEvent.FastFoward).gameObject;
            var pauseButton = Event("Options", hud, "Options", UIEvent.Option, pause).gameObject;

            // Message and dialogue
            var message = Std(Ui("Message", hud, typeof(CanvasGroup)));
            message.PrimaryText = Text("MessageTitle", message.gameObject); message.SecondaryText = Text("MessageText", message.gameObject);
            ui.MessageR = message.GetComponent<CanvasGroup>();
            var dialogue = Std(Ui("Dialogue", hud, typeof(CanvasGroup)));
            dialogue.PrimaryText = Text("Speaker", dialogue.gameObject); dialogue.SecondaryText = Text("Line", dialogue.gameObject);
            ui.DialogueBoxR = dialogue.GetComponent<CanvasGroup>();
            var script = dialogue.gameObject.AddComponent<DialogueBox>();
            script.DialogueScenario = new[]
            {
                Say("Commander", "Squad, move out.", "Follow the road and watch the towers."),
                Say("Pilot", "Change of plan: the landing zone has moved."),
                Say("Engineer", "A generator powers the defence grid. Destroy it."),
                Say("Commander", "Enemy territory ahead. Stay sharp."),
            };
            ui.DialogueScript = script;

            // Result screen; the manager's completed event switches the HUD off
            var result = Std(Ui("Result", hud, typeof(CanvasGroup), typeof(Image)));
            ui.ResultScreenR = result.GetComponent<CanvasGroup>();
            result.PrimaryText = Text("ResultTitle", result.gameObject);
            result.AltText = new[] { "Score", "Rank", "Credits", "Crystals", "Tech" }.Select(n => Text("Result" + n, result.gameObject)).ToArray();
            result.AltImages = new[] { Image("Stars", result.gameObject), Image("Banner", result.gameObject) };
            var second = Event("ResultChoice", result.gameObject, null, UIEvent.LevelSelect);
            Std(second.gameObject).PrimaryText = Text("ResultChoiceText", second.gameObject);
            result.AltButtons = new[] { Event("Continue", result.gameObject, "Continue", UIEvent.LoadNextLevel), second };
            Event("Menu", result.gameObject, "Menu", UIEvent.ReturnToMenu);
            // A UIClickEvent with no ClickEvent set, used only for its UISwitch, which turns the
            // blur on and every HUD control off.
            var done = ui.gameObject.AddComponent<UIClickEvent>();
            done.UISwitch = new UIDisplay { EnableUI = new[] { blur }, DisableUI = new[] { abilities.gameObject, selection, ui.TacticR, ui.UnitR, ui.FastFowardR, pauseButton, graphics } };
            ui.completedEvent = done;
        }

        static StandardUI Std(GameObject go)
        {
            // Fetches StandardUI from the object and adds one when GetComponent gives null.
            return go.GetComponent<StandardUI>() ?? go.AddComponent<StandardUI>();
        }

        static Button SlotButton(string name, GameObject slot, string label)
        {
            var b = Button(name, slot, label);
            // Every slot button gets its own UISlotClickEvent, hooked to its click.
            Listen(b.onClick, b.gameObject.AddComponent<UISlotClickEvent>(), "OnClick");
            return b;
        }

        static Button Event(string name, GameObject parent, string label, UIEvent e, GameObject[] on = null, GameObject[] off = null)
        {
            var b = Button(name, parent, label);
            var click = b.gameObject.AddComponent<UIClickEvent>();
            click.ClickEvent = e;
            // Null panel lists become empty arrays.
            click.UISwitch = new UIDisplay { EnableUI = on ?? new GameObject[0], DisableUI = off ?? new GameObject[0] };
            Listen(b.onClick, click, "OnClick");
            return b;
        }

        static Dialogue Say(string speaker, params string[] lines)
        {
            // Each line becomes one DialogueContent, and all of them share the Voice clip.
            return new Dialogue { SpeakerName = speaker, DialogueContent = lines.Select(l => new DialogueContent { SpeechVoice = Assets.Voice, DialogueText = l }).ToArray() };
        }
    }
}
