/*
 * Builds, in one Build call, every shared prefab and asset that the levels read through static
 * fields: layer names, clips, mixer groups, effects, projectiles, abilities, units, towers and
 * finally the GameSettings that lists them. Each prefab goes through Prefab, which makes it
 * inactive, then its setup, then Done, which marks it as a prefab and activates it. The order
 * inside Build matters. Round reads Impact, Boom and Blast, and Armed reads Muzzle, Shot, Boom and
 * Blast, so effects and clips must exist first. Settings collects units, towers and abilities, so
 * it comes last. Every field stays null until Build has run.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.PostProcessing;

namespace Example
{
    // Prefabs and assets shared by the menus and the levels, made once per Boot.
    public static class Assets
    {
        /// <summary>
        /// Layer numbers match the names Build gives to layers 8 upward, in the same order: Ground
        /// is 8, Tower 9, Interactable 10 (TouchLayer), on to Range 14. Masks are written as 1
        /// &lt;&lt; layer, so UnitLayer gives 4096 and TowerLayer 512.
        /// </summary>
        public const int GroundLayer = 8, TowerLayer = 9, TouchLayer = 10, ObstacleLayer = 11, UnitLayer = 12, AbilityLayer = 13, RangeLayer = 14;

        public static GameSettings Settings;
        public static Unit Gunner, Rocketeer, Guardian, Lancer, Titan, Reaper, Warden;
        public static Tower GunTower, MissileTower, LaserTower, Generator;
        public static Transform Bullet, Missile, Laser, Muzzle, Impact, Blast, Indicator;
        public static GameObject ActiveRange;
        /// <summary>
        /// Holds one ActiveAbility per entry of Settings.Abilities, in the same order, taken from
        /// each ability's field prefab, so Fields[0] is the Heal field.
        /// </summary>
        public static ActiveAbility[] Fields;
        public static AudioMixer Mixer;
        public static AudioMixerGroup MusicGroup, SfxGroup, UiGroup, BoomGroup, AmbientGroup;
        public static AudioClip MenuMusic, Level1Music, Level2Music, ChangerMusic, FinalMusic, Click, Shot, Boom, PathClick, TacticIn, TacticOut, Voice;
        public static Material TacticalMaterial, PathMaterial;
        public static PostProcessingProfile Profile;
        public static Sprite[] Stars;

        public static void Build()
        {
            // Layers and sounds
            string[] names = { "Ground", "Tower", "Interactable", "Obstacle", "Unit", "Ability", "Range", "Crystals", "Rocks", "Trees", "Objects" };
            // Names layers 8 to 18. The first seven line up with the constants above, and the last
            // four (Crystals 15, Rocks 16, Trees 17, Objects 18) are looked up by name in the
            // level builder, so reordering this array changes what those constants and names
            // resolve to.
            for (int i = 0; i < names.Length; i++) EngineHost.NameLayer(8 + i, names[i]);
            // Kit.Clip makes a one-sample clip that carries the given name.
            MenuMusic = Kit.Clip("MenuMusic"); Level1Music = Kit.Clip("Level1Music"); Level2Music = Kit.Clip("Level2Music");
            ChangerMusic = Kit.Clip("ChangerMusic"); FinalMusic = Kit.Clip("FinalMusic"); Click = Kit.Clip("Click"); Shot = Kit.Clip("Shot");
            Boom = Kit.Clip("Boom"); PathClick = Kit.Clip("PathClick"); TacticIn = Kit.Clip("TacticIn"); TacticOut = Kit.Clip("TacticOut"); Voice = Kit.Clip("Voice");
            Mixer = new AudioMixer { name = "Mixer" };
            MusicGroup = Group("Music"); SfxGroup = Group("SFX"); UiGroup = Group("2D"); BoomGroup = Group("Explosive"); AmbientGroup = Group("Ambient");
            TacticalMaterial = Kit.Material("Tactical"); PathMaterial = Kit.Material("Path");
            Profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
            // Three star sprites, handed to the level HUD as StarAchieved.
            Stars = new[] { Kit.Sprite(), Kit.Sprite(), Kit.Sprite() };

            // Effects and projectiles
            Muzzle = Effect("MuzzleFlash"); Impact = Effect("Impact"); Blast = Effect("Explosion");
            // The setup action runs after Round has set the type and the shared Impact and Boom,
            // so a setup can overwrite them, as the missile does with Blast. The bullet's empty
            // action keeps every default.
            Bullet = Round("Bullet", ProjecileType.Bullet, p => { });
            Missile = Round("Missile", ProjecileType.Missile, p =>
            {
                p.Velocity = 25f; p.ExplosionRadius = 3f; p.MissileRadius = 0.6f; p.Homing = true; p.HomingSpeed = 8f;
                // The missile gets a short trail (0.3 s) and the laser, below, a line renderer,
                // each added to the projectile's own object.
                p.TrailRender = p.gameObject.AddComponent<TrailRenderer>(); p.TrailRender.time = 0.3f;
                p.ImpactFX = Blast.GetComponent<ParticleSystem>();
            });
            Laser = Round("Laser", ProjecileType.Laser, p => { p.LineRender = p.gameObject.AddComponent<LineRenderer>(); p.FadeSpeed = 5f; });

            // Indicator and active range
            var ind = Prefab("Indicator", typeof(RectTransform));
            // The arrow image must exist before the Indicator component is wired, because
            // Indicator keeps the arrow's RectTransform.
            var indUi = ind.AddComponent<StandardUI>();
            indUi.PrimaryImage = Kit.Image("Arrow", ind);
            // Inside Assets the name Indicator means the static field, so global:: is needed to
            // reach the component type.
            ind.AddComponent<global::Indicator>().Image = indUi.PrimaryImage.GetComponent<RectTransform>();
            Indicator = Done(ind).transform;
            var range = Prefab("ActiveRange", typeof(ActiveRange));
            range.GetComponent<SphereCollider>().isTrigger = true;
            // Kit.Layer puts the range and its children on RangeLayer before Done marks it.
            ActiveRange = Done(Kit.Layer(range, RangeLayer));

            // Abilities: the field each places and the pickup a tower may drop
            var abilities = new[]
            {
                Ability("Heal", 1 << UnitLayer, 8f, 10f, (ref AbilityAttribute a) => a.HealAmount = 25f),
                Ability("Focus", 1 << UnitLayer, 8f, 10f, (ref AbilityAttribute a) => { a.AttackMultiplier = 2f; a.AttackRangeMultiplier = 1.5f; a.FirerateMutilpier = 2f; }),
                Ability("Fog", 1 << UnitLayer, 8f, 10f, (ref AbilityAttribute a) => { a.DefenceMultiplier = 2f; a.AvoidanceMultiplier = 0.5f; }),
                Ability("Strike", 1 << TowerLayer, 3f, 8f, (ref AbilityAttribute a) => a.DamageAmount = 60f),
            };
            // ConvertAll keeps the order of the abilities array, so Fields[i] belongs to
            // Settings.Abilities[i].
            Fields = Array.ConvertAll(abilities, a => a.AbilityAttribute.ActiveAbilityUI.GetComponent<ActiveAbility>());

            // Units: four offered from the start, three more for the shop
            Gunner = Squad("Gunner", "Assault", 0, 100, 200f, 25f, 12f, 0.5f, Bullet);
            Rocketeer = Squad("Rocketeer", "Artillery", 0, 150, 160f, 40f, 14f, 1.5f, Missile);
            Guardian = Squad("Guardian", "Shield", 0, 120, 260f, 10f, 10f, 1f, Bullet);
            // Squad leaves TotalSP at 80, so shield units set their own value afterwards. Warden
            // does the same below with 250.
            Guardian.IsShieldUnit = true; Guardian.TotalSP = 120f;
            Lancer = Squad("Lancer", "Laser", 0, 400, 180f, 35f, 16f, 1f, Laser);
            Titan = Squad("Titan", "Assault", 1, 250, 400f, 45f, 14f, 0.5f, Bullet);
            Reaper = Squad("Reaper", "Artillery", 1, 300, 250f, 70f, 16f, 1.5f, Missile);
            Warden = Squad("Warden", "Shield", 1, 280, 400f, 15f, 12f, 1f, Bullet);
            Warden.IsShieldUnit = true; Warden.TotalSP = 250f;
            // These calls overwrite the shop terms Squad set. Titan is not offered from the start,
            // has no blueprint, and costs 1500 credits and 30 tech. Reaper costs 25 crystals only,
            // so CreditPriced becomes false. Warden costs 900 credits and has RequiredUnit 4.
            Shop(Titan, false, false, 1500, 0, 30, -1);
            Shop(Reaper, false, true, 0, 25, 0, -1);
            Shop(Warden, false, true, 900, 0, 0, 4);

            // Towers
            GunTower = Turret("GunTower", 150f, 12f, 12f, 0.5f, Bullet, 100, 60, 2);
            MissileTower = Turret("MissileTower", 200f, 30f, 15f, 2f, Missile, 150, 80, 3);
            LaserTower = Turret("LaserTower", 150f, 20f, 14f, 1f, Laser, 120, 70, 2);
            // The generator has no shot, so Armed gives it TargetMask 0 and the description
            // "Generator: no weapon.".
            Generator = Turret("Generator", 80f, 0f, 0f, 1f, null, 50, 20, 1);

            Settings = ScriptableObject.CreateInstance<GameSettings>();
            Settings.name = "GameSettings";
            Settings.DefaultCredits = 1000; Settings.DefaultTech = 40; Settings.DefaultCrystals = 20;
            Settings.Units = new[] { Gunner, Rocketeer, Guardian, Lancer, Titan, Reaper, Warden };
            Settings.Towers = new[] { GunTower, MissileTower, LaserTower, Generator };
            Settings.Abilities = abilities;
            // Level scene names, matching the names the level builder registers.
            Settings.Levels = new[] { "Level1", "Level2" };
        }

        static AudioMixerGroup Group(string name)
        {
            return new AudioMixerGroup { name = name };
        }

        // A prefab is built inactive, so nothing wakes, then marked as an asset.
        static GameObject Prefab(string name, params Type[] comps)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var t in comps) go.AddComponent(t);
            return go;
        }

        /// <summary>
        /// Marks a finished prefab through EngineHost and only then activates it, so components
        /// wake with everything set. Callers call this last, after Kit.Layer when a layer is
        /// needed.
        /// </summary>
        static GameObject Done(GameObject go)
        {
            EngineHost.MarkPrefab(go);
            go.SetActive(true);
            return go;
        }

        static Transform Effect(string name)
        {
            var go = Prefab(name, typeof(ParticleSystem));
            return Done(go).transform;
        }

        /// <summary>
        /// The shared impact effect and the Boom sound are set before setup, so every projectile
        /// has both unless its setup replaces them.
        /// </summary>
        static Transform Round(string name, ProjecileType type, Action<Projectile> setup)
        {
            var go = Prefab(name);
            var p = go.AddComponent<Projectile>();
            p.type = type;
            p.ImpactFX = Impact.GetComponent<ParticleSystem>();
            p.ImpactSFX = Boom;
            setup(p);
            return Done(go).transform;
        }

        /// <summary>
        /// Takes the attribute by ref, so the lambdas in Build write straight into the local attr
        /// inside Ability.
        /// </summary>
        delegate void Mods(ref AbilityAttribute a);

        /// <summary>
        /// Builds two prefabs per ability: a UI field on AbilityLayer with a fill image and a
        /// particle child, and a pickup on TouchLayer with a sphere collider. The attribute starts
        /// with the affected layers, the duration and a square size, then mods adds the per-ability
        /// effect. For example, Strike hits towers only, for 3 seconds, over 8 by 8, with 60
        /// damage. Every ability gets a cooldown of 3.
        /// </summary>
        static Ability Ability(string name, int layers, float duration, float size, Mods mods)
        {
            var field = Prefab(name + "Field", typeof(RectTransform), typeof(ActiveAbility));
            var ui = field.GetComponent<ActiveAbility>();
            ui.PrimaryImage = Kit.Image("Fill", field);
            ui.PrimaryObject = Kit.Go("Particles", field, typeof(ParticleSystem));
            var pickup = Prefab(name + "Pickup", typeof(SphereCollider), typeof(CollectableAbility));
            var attr = new AbilityAttribute { AffectedLayer = layers, Duration = duration, AbilitySize = new Vector2(size, size) };
            mods(ref attr);
            // Layers are applied after the children exist, so Kit.Layer also reaches the Fill and
            // Particles objects.
            attr.ActiveAbilityUI = Done(Kit.Layer(field, AbilityLayer));
            attr.AbilityCollectable = Done(Kit.Layer(pickup, TouchLayer));
            return new Ability { AbilityName = name, AbilityIcon = Kit.Sprite(), AbilityAttribute = attr, Cooldown = 3f, AbilitySize = size };
        }

        // Body, turret with one socket, centre point and collider, shared by units and towers.
        static T Armed<T>(string name, int layer, Collider collider, float hp, float damage, float range, float rate, Transform shot, int targets) where T : BaseUnit
        {
            // Works on the object that already carries the collider, so the caller's Prefab object
            // becomes the unit or tower itself. The caller still calls Done.
            var go = collider.gameObject;
            go.name = name;
            var u = go.AddComponent<T>();
            var body = Kit.Go("Body", go, typeof(MeshFilter), typeof(MeshRenderer));
            body.GetComponent<MeshRenderer>().sharedMaterial = Kit.Material(name);
            var turret = Kit.Go("Turret", go);
            turret.transform.localPosition = new Vector3(0f, 1f, 0f);
            var socket = Kit.Go("Socket", turret);
            // The socket sits 1 forward of the turret, which sits 1 up, so shots leave from local
            // (0, 1, 1). The Center point at (0, 1, 0) matches the squad collider's centre.
            socket.transform.localPosition = new Vector3(0f, 0f, 1f);
            var centre = Kit.Go("Center", go);
            centre.transform.localPosition = new Vector3(0f, 1f, 0f);
            u.Name = name; u.Icon = Kit.Sprite(); u.Description = name + ": " + (shot != null ? shot.name : "no") + " weapon.";
            u.TotalHP = hp; u.Damage = damage; u.AttackRange = range; u.FireRate = rate;
            u.Projectile = shot; u.Muzzle = Muzzle; u.MuzzleSFX = Shot; u.DestroyFX = Blast.GetComponent<ParticleSystem>(); u.DestroySFX = Boom;
            u.TurretObject = turret.transform; u.SocketPoint = new[] { socket.transform }; u.CenterPoint = centre.transform;
            u.RotateSpeed = 60f; u.RotateAxisX = false; u.AngleTolerance = 10f;
            // Units pass 1 << TowerLayer (512) and towers pass 1 << UnitLayer (4096). Anything
            // without a shot gets 0.
            u.TargetMask = shot != null ? targets : 0; u.ObstacleMask = 1 << ObstacleLayer;
            // Applied last, so Body, Turret, Socket and Center share the layer.
            Kit.Layer(go, layer);
            return u;
        }

        static Unit Squad(string name, string category, int level, int price, float hp, float damage, float range, float rate, Transform shot)
        {
            var go = Prefab(name, typeof(SphereCollider));
            var col = go.GetComponent<SphereCollider>();
            // A radius-1 sphere raised by 1 spans heights 0 to 2 on the unit.
            col.radius = 1f; col.center = new Vector3(0f, 1f, 0f);
            var u = Armed<Unit>(name, UnitLayer, col, hp, damage, range, rate, shot, 1 << TowerLayer);
            u.Price = price; u.ScoreReward = 50; u.TotalSP = 80f; u.SPRegen = 10f; u.SPRegenDelay = 3f; u.ShieldUnitRange = 1;
            // The three upgrade tiers cost a quarter, a half and the whole unit price, using
            // integer division. Gunner at 100 gives 25, 50 and 100; Rocketeer at 150 gives 37, 75
            // and 150.
            u.AvailableUpgrade = new[] { Upgrade(price / 4, 50f, 10f, 2f, 40f), Upgrade(price / 2, 80f, 15f, 2f, 60f), Upgrade(price, 120f, 20f, 3f, 80f) };
            u.UnitCategory = category; u.UnitLevel = level; u.BlueprintName = name;
            // Default shop terms: available from the start, blueprint owned, credits at five times
            // the price (Gunner 500), no crystals or tech, and no required unit (-1). Build
            // overrides these for Titan, Reaper and Warden.
            Shop(u, true, true, price * 5, 0, 0, -1);
            Done(go);
            return u;
        }

        static void Shop(Unit u, bool defaultAvailable, bool blueprint, int credits, int crystals, int tech, int required)
        {
            // CreditPriced follows only the crystal price: any non-zero crystal cost makes the
            // unit crystal-priced, whatever the credit price says.
            u.DefaultAvailable = defaultAvailable; u.BlueprintAcquired = blueprint; u.CreditPriced = crystals == 0;
            u.UnitPrice = credits; u.UnitCrystalPrice = crystals; u.TechPrice = tech; u.RequiredUnit = required;
        }

        static UnitUpgrade Upgrade(int price, float hp, float damage, float range, float shield)
        {
            return new UnitUpgrade(price) { HealthUpgrade = hp, DamageUpgrade = damage, RangeUpgrade = range, ShieldPowerUpgrade = shield };
        }

        static Tower Turret(string name, float hp, float damage, float range, float rate, Transform shot, int score, int cash, int crystals)
        {
            var go = Prefab(name, typeof(BoxCollider));
            var col = go.GetComponent<BoxCollider>();
            // A 2 by 3 by 2 box raised by 1.5, so its bottom sits at local height 0.
            col.size = new Vector3(2f, 3f, 2f); col.center = new Vector3(0f, 1.5f, 0f);
            var t = Armed<Tower>(name, TowerLayer, col, hp, damage, range, rate, shot, 1 << UnitLayer);
            t.ScoreReward = score; t.CashReward = cash; t.CrystalReward = crystals;
            // Starts with no drop. A placed tower can be given one, as the laser tower is in
            // LevelScenes.
            t.dropAbility = new ActiveAbility[0];
            Done(go);
            return t;
        }
    }
}
