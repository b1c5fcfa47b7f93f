/*
 * Plays scripted sessions of the game's levels through the Play base class. Start loads a scene,
 * and Do runs commands such as clicks, taps and frame counts in order; its "show" command returns
 * a text dump that the tests search. Each test then checks live objects found by type and name
 * prefix, along with the state of GameManager, Global, PoolManager and Camera.main. The frame
 * counts are timing thresholds: each check holds at that frame, so changing a count can move an
 * event to the other side of an assertion.
 */
using System.Linq;
using Assets.OffenseTD.Core.Gameplay;
using MirzaBeig.ParticleSystems;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Level jobs L5 combat, L6 shields, L19 level triggers, L20 moving decor and timers, L21 low-end assistant.
    public class CombatTests : Play
    {
        /// <summary>
        /// Returns the first live component of type T whose object name starts with name, or null
        /// when none does. Prefix matching also matches suffixed names such as clones. With several
        /// matches, the order from FindObjectsOfType decides which one is returned.
        /// </summary>
        static T Find<T>(string name) where T : Component
        {
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name.StartsWith(name));
        }

        /// <summary>
        /// Counts the lines of text that contain part, so a line holding it twice still counts
        /// once. The tests use it on the show dump to count the bars on screen.
        /// </summary>
        static int Count(string text, string part)
        {
            return text.Split('\n').Count(l => l.Contains(part));
        }

        // Level1 on the left branch through the optional objective; the Strike ability takes the generator down.
        void LeftRouteStrikingTheGenerator()
        {
            Start("Level1");
            Do("click Tactic", "frames 5", "tap 0 16", "click Tactic", "frames 160");
            Do("click Ability4", "tap -26 30", "frames 80");
        }

        [Fact]
        public void TowersAndSquadFireAtEachOther_ShieldFirst_RewardsPaidOnce_PickupDropped()
        {
            Start("Level1");
            Tower gun = Find<Tower>("GunTower");
            Unit gunner = Find<Unit>("Gunner");
            Do("frames 10");
            // Both sides turned to their target and fired from the socket: a muzzle flash, a missile in flight.
            Assert.InRange(gun.TurretObject.rotation.eulerAngles.y, 225f, 240f);
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "MuzzleFlash(Clone)" && t.parent.name == "Socket");
            Assert.Contains(Object.FindObjectsOfType<Projectile>(), p => p.type == ProjecileType.Missile);
            // After 10 frames the Gunner's shield has taken hits while its HP is untouched, so
            // damage goes to the shield first.
            Assert.True(gunner.CurrentSP < gunner.TotalSP && gunner.CurrentHP == gunner.TotalHP);
            // HP is read here so that the next 10 frames measure the explosion damage alone.
            float before = gun.CurrentHP;
            Do("frames 10");
            // The missile's explosion hurt the tower by less than its full damage.
            Assert.InRange(before - gun.CurrentHP, 1f, Find<Unit>("Rocketeer").Damage - 1f);

            // By 300 more frames both towers are destroyed. The score, cash and crystal totals
            // prove that each kill's reward was paid exactly once.
            Do("frames 300");
            Assert.Null(Find<Tower>("GunTower"));
            Assert.Null(Find<Tower>("LaserTower"));
            string show = Do("show");
            Assert.Contains("Score: 220", show);
            Assert.Contains("Cash: 130$", show);
            Assert.Equal(4, GameManager.instance.GetCrystal());
            // A heal pickup was dropped, at this exact world point.
            Assert.Equal(new Vector3(-6f, 0f, 10f), Find<CollectableAbility>("HealPickup").transform.position);
            // Muzzle flashes and impacts went back to the pool.
            Do("frames 320");
            Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "MuzzleFlash(Clone)" || t.name == "Impact(Clone)");
            // Impacts are still present as children of the pool manager's transform, so they were
            // returned to the pool, not destroyed.
            Assert.Contains(PoolManager.instance.transform.Cast<Transform>(), t => t.name == "Impact(Clone)");
        }

        [Fact]
        public void WithAnActiveRange_OnlyTheTowersItReachesFire()
        {
            Start("Level2");
            // Lists the names of the objects whose methods are subscribed to the activeUnits
            // delegate, taking each delegate Target as a Component.
            System.Func<string[]> active = () => GameManager.instance.activeUnits.GetInvocationList().Select(d => ((Component)d.Target).name).ToArray();
            Assert.Contains("GunTower", active());
            Assert.Contains("LaserTower", active());
            // The missile tower starts outside the active range: it is not subscribed and its
            // turret is still at yaw 0.
            Assert.DoesNotContain("MissileTower", active());
            Assert.Equal(0f, Find<Tower>("MissileTower").TurretObject.rotation.eulerAngles.y);
            // By frame 250 the missile tower has joined the active set and turned its turret.
            Do("frames 250");
            Assert.Contains("MissileTower", active());
            Assert.NotEqual(0f, Find<Tower>("MissileTower").TurretObject.rotation.eulerAngles.y);
        }

        [Fact]
        public void ShieldUnitCoversItsNeighbours_RebuiltOnUpgradeSwapBuyAndSell()
        {
            Start("Level1");
            Unit gunner = Find<Unit>("Gunner"), guardian = Find<Unit>("Guardian"), rocketeer = Find<Unit>("Rocketeer");
            Assert.True(gunner.HasShield && guardian.HasShield && rocketeer.HasShield);
            // Each shielded unit adds one ShieldBar slider line to the dump.
            Assert.Equal(3, Count(Do("show"), "slider ShieldBar"));

            // An upgraded Guardian gives its neighbours 40 more shield, charged.
            Do("tap -4 2", "click Units", "frames 40", "click Unit2", "frames 40");
            // Current SP is read before the upgrade, so the check proves that the extra 40 arrives
            // already charged rather than only raising the maximum.
            float sp = gunner.CurrentSP;
            Do("click Upgrade", "frames 40");
            // The Gunner's total is 80 without the upgrade (see the swap check below), so 80 + 40
            // = 120 here.
            Assert.Equal(80f + 40f, gunner.TotalSP);
            Assert.Equal(sp + 40f, gunner.CurrentSP);

            // The Guardian swapped behind the Rocketeer leaves the Gunner uncovered.
            Do("click Unit2", "frames 40", "click Unit2", "frames 40", "click Unit3", "frames 40");
            // After the swap the Gunner loses its cover and drops back to a total of 80, while the
            // Rocketeer stays covered.
            Assert.False(gunner.HasShield);
            Assert.Equal(80f, gunner.TotalSP);
            Assert.True(rocketeer.HasShield);
            Assert.Equal(2, Count(Do("show"), "slider ShieldBar"));

            // A unit bought into the last slot joins the Guardian's cover.
            Do("click Buy4", "frames 40", "click Gunner", "frames 40");
            // The bought unit is the Gunner-named unit other than the original; Single fails
            // unless there is exactly one.
            Unit bought = Object.FindObjectsOfType<Unit>().Single(u => u.name.StartsWith("Gunner") && u != gunner);
            Assert.True(bought.HasShield);
            Assert.Equal(3, Count(Do("show"), "slider ShieldBar"));

            // Selling the unit in the third slot leaves no unit shielded and no ShieldBar line.
            Do("click Unit3", "frames 40", "click Sell", "frames 40");
            Assert.False(rocketeer.HasShield || gunner.HasShield || bought.HasShield);
            Assert.Equal(0, Count(Do("show"), "slider ShieldBar"));
        }

        [Fact]
        public void DrainedShieldRegeneratesAfterTheDelay()
        {
            LeftRouteStrikingTheGenerator();
            Unit gunner = Find<Unit>("Gunner");
            // The strike emptied the Gunner's shield and reduced its HP.
            Assert.Equal(0f, gunner.CurrentSP);
            Assert.True(gunner.CurrentHP < gunner.TotalHP);
            Do("frames 150");
            // 150 frames later the shield is refilling but still partial, between 5 and 30.
            Assert.InRange(gunner.CurrentSP, 5f, 30f);
        }

        [Fact]
        public void DefenceDividesAHitOnce_TheShieldFirstThenTheRestOnHP()
        {
            Start("Level1");
            Unit rocketeer = Find<Unit>("Rocketeer");
            // With DefenceMultiplier 2, a hit of 20 becomes 10. The first hit meets SP 5, so 5
            // goes to the shield and 5 to HP. The second meets SP 0, so all 10 goes to HP, for 15
            // below the start.
            rocketeer.AddModifier(new AbilityAttribute { DefenceMultiplier = 2f });
            rocketeer.SP = 5f;
            float hp = rocketeer.CurrentHP;
            rocketeer.ApplyDamage(20f); // 10 after defence: 5 on the shield, 5 on HP
            Assert.Equal(0f, rocketeer.CurrentSP);
            // Compared to 3 decimal places because HP is a float.
            Assert.Equal(hp - 5f, rocketeer.CurrentHP, 3);
            rocketeer.ApplyDamage(20f);
            Assert.Equal(hp - 15f, rocketeer.CurrentHP, 3);
        }

        [Fact]
        public void MusicChanger_OptionalObjective_DefenceGridShutDown_DamageControl()
        {
            Start("Level1");
            // In the plain level both checked towers deal 4 less than base: the gun tower 12 - 4
            // and the generator 0 - 4. The challenge run in the next test keeps 12.
            Assert.Equal(12f - 4f, Find<Tower>("GunTower").Damage);
            Assert.Equal(0f - 4f, Find<Tower>("Generator").Damage);
            LeftRouteStrikingTheGenerator();
            string show = Do("show");
            Assert.Contains("music: ChangerMusic", show);
            Assert.Null(GameObject.Find("Barrier"));
            Assert.Contains("Speaker: Engineer", show);
            // The beacon is the one indicator whose primary image is blue; Single fails if there
            // is none or more than one.
            Indicator beacon = Object.FindObjectsOfType<Indicator>().Single(i => i.GetComponent<StandardUI>().PrimaryImage.color == Color.blue);
            Assert.Null(Find<Tower>("Generator"));
            DefenseGrid grid = Object.FindObjectOfType<DefenseGrid>();
            // Right after the generator falls the grid's collider is still on. It shuts down
            // within the next 50 frames.
            Assert.True(grid.GetComponent<BoxCollider>().enabled);

            Do("frames 50");
            Assert.False(grid.GetComponent<BoxCollider>().enabled);
            Assert.False(grid.Sound.activeSelf);
            Assert.False(grid.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.False(beacon.gameObject.activeSelf);
            Do("frames 200");
            // The whole squad passes the grid to the end of the branch.
            Assert.Equal(3, Object.FindObjectsOfType<Unit>().Length);
            // A z beyond 33 shows that the Gunner went past the grid along the branch.
            Assert.True(Find<Unit>("Gunner").transform.position.z > 33f);
        }

        [Fact]
        public void DefenceGridDestroysUnitsWhileItsGeneratorStands_ChallengeKeepsTurretDamage()
        {
            Start("Level1");
            // This is the helper's left route without the strike. After 500 frames the grid has
            // destroyed the whole squad and the game is lost.
            Do("click Tactic", "frames 5", "tap 0 16", "click Tactic", "frames 500");
            Assert.Equal(GameMode.Lose, Global.currentMode);
            Assert.Empty(Object.FindObjectsOfType<Unit>());
            Assert.NotNull(Find<Tower>("Generator"));

            // A challenge started from the main menu keeps the gun tower at its full 12 damage.
            Start("MainMenu");
            Do("click Challenge1", "frames 5", "click Start Challenge", "frames 5");
            Assert.Equal(12f, Find<Tower>("GunTower").Damage);
        }

        [Fact]
        public void DecorSpinsAndFlickers_EffectsDespawn_IndicatorsFollowTargets()
        {
            Start("Level1");
            Transform windmill = GameObject.Find("Windmill").transform, radar = GameObject.Find("Radar").transform;
            Light lamp = Find<Light>("FlickerLamp");
            // Takes the first muzzle flash present at the start, so its later return to the pool
            // can be checked.
            Transform muzzle = Object.FindObjectsOfType<Transform>().First(t => t.name == "MuzzleFlash(Clone)");
            bool lit = false, dark = false;
            // Samples the lamp once per frame for 50 frames; it must be seen both lit and dark.
            for (int i = 0; i < 50; i++)
            {
                Do("frames 1");
                lit |= lamp.enabled; dark |= !lamp.enabled;
            }
            Assert.True(lit && dark);
            // After those 50 frames the windmill has turned about 45 degrees and the radar about
            // 95.
            Assert.InRange(windmill.rotation.eulerAngles.y, 40f, 50f);
            Assert.InRange(radar.rotation.eulerAngles.y, 90f, 100f);
            Assert.False(muzzle.gameObject.activeSelf);
            Assert.Equal(PoolManager.instance.transform, muzzle.parent);

            Do("click Tactic", "frames 100");
            float turned = windmill.rotation.eulerAngles.y;
            Indicator[] marks = Object.FindObjectsOfType<Indicator>();
            // After clicking Tactic and 100 frames there are two indicators. One of them sits
            // within 1 unit of the gun tower's screen point.
            Assert.Equal(2, marks.Length);
            Tower gun = Find<Tower>("GunTower");
            Assert.Contains(marks, m => Vector3.Distance(m.transform.position, Camera.main.WorldToScreenPoint(gun.transform.position)) < 1f);
            Do("frames 50");
            // The windmill's yaw is unchanged 50 frames later, so the decor does not turn in this
            // state.
            Assert.Equal(turned, windmill.rotation.eulerAngles.y);

            Do("click Tactic", "frames 150", "click Tactic", "frames 10");
            Assert.Null(Find<Tower>("GunTower"));
            // Once the gun tower is destroyed only one indicator remains.
            Assert.Single(Object.FindObjectsOfType<Indicator>());
        }

        [Fact]
        public void LowEndAssistant_ResolutionLightsCullingStorms()
        {
            Start("Level1");
            Assert.True(Find<Light>("Lamp").enabled);
            int crystals = LayerMask.NameToLayer("Crystals");
            Do("click Tactic", "frames 5");
            // At the starting quality the crystals layer is culled at 52 after Tactic.
            Assert.Equal(52f, Camera.main.layerCullDistances[crystals]);

            Start("MainMenu");
            // Quality 0 gives an 800x450 screen with a 16:9 camera and turns the lamp off. The
            // crystals culling distance drops to 48, then to 33 after a second Tactic click.
            Do("choose Quality 0", "frames 2", "click Level1", "frames 5");
            Assert.Equal(800, Screen.width);
            Assert.Equal(450, Screen.height);
            Assert.Equal(16f / 9f, Camera.main.aspect, 4);
            Assert.False(Find<Light>("Lamp").enabled);
            Do("click Tactic", "frames 5");
            Assert.Equal(48f, Camera.main.layerCullDistances[crystals]);
            Do("click Tactic", "frames 5");
            Assert.Equal(33f, Camera.main.layerCullDistances[crystals]);

            // A storm stopped earlier plays again once the frame rate, measured at 15 s, is above 30.
            Find<ParticleSystems>("Storm").stop();
            ParticleSystem rain = Find<ParticleSystem>("Rain");
            // The rain is still off after 700 frames but playing 60 frames later, so the
            // measurement falls between them.
            Do("frames 700");
            Assert.False(rain.isPlaying);
            Do("frames 60");
            Assert.True(rain.isPlaying);
        }
    }
}
