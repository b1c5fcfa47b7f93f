/*
 * Exercises a level's unit panel and in-level controls by typed commands run through Play's Start
 * and Do, then checks both the text dump from "show" and the live objects reached through
 * FindObjectsOfType and the PathNavigation, GameManager, PlayerData and AudioManager singletons.
 * Each test boots a scene in its own data folder, so cash, abilities and slots begin from the
 * scene's start values. Do also asserts that the game logged no error after every command, so
 * every step doubles as an error check. Some tests call Start a second time to see what survives a
 * reboot or how another level behaves.
 */
using System.Linq;
using Assets.OffenseTD.Core.Managers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Jobs L7-L14: the unit panel (buy, upgrade, sell, swap), abilities, collectables, fast forward, pause and volume.
    public class UnitPanelTests : Play
    {
        // Level1 with the crate's 150$ collected and the unit panel open.
        private string OpenPanel(bool collect = true)
        {
            Start("Level1");
            // Tapping at (-4, 2) collects the crate, which lifts cash to 150$; tests that pass
            // false keep the level's starting cash.
            if (collect) Do("tap -4 2");
            return Do("click Units", "frames 20", "show");
        }

        private static Vector3 At(string unit)
        {
            // Single throws unless exactly one unit of that type is on the field, so this helper
            // only suits unit types that are present once.
            return Object.FindObjectsOfType<Unit>().Single(u => u.name == unit + "(Clone)").transform.position;
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Positions are compared within 0.1 units, since units settle by movement rather than
            // landing on exact coordinates.
            Assert.True(Vector3.Distance(expected, actual) < 0.1f, expected + " != " + actual);
        }

        [Fact]
        public void BuyPaysThePriceAndFillsTheFreeSlot()
        {
            OpenPanel();
            string shop = Do("click Buy4", "frames 20", "show");
            // With 150$ the 400$ Lancer is shown disabled, while the 100$ Gunner is offered.
            Assert.Contains("Item(Clone) \"Lancer / 400$ / 180 / 35 / 16 / 0\" [off]", shop);
            Assert.Contains("Item(Clone) \"Gunner / 100$ / 200 / 25 / 12 / 0\" [on]", shop);
            // Clicking a disabled button presses nothing and returns this message instead.
            Assert.Equal("no button to press: Lancer", Do("click Lancer"));

            string after = Do("click Gunner", "frames 20", "show");
            // 150$ minus the Gunner's 100$ leaves 50$.
            Assert.Contains("Cash: 50$", after);
            Assert.Contains("Unit4 [on]", after);
            Assert.DoesNotContain("Buy4", after);
            Assert.DoesNotContain("Item(Clone)", after);
            Assert.Equal(2, Object.FindObjectsOfType<Unit>().Count(u => u.name == "Gunner(Clone)"));
            // GetUnit is zero-based (GetUnit(0) is Unit1), so index 3 is the newly filled fourth
            // slot, expected 3 units behind the Rocketeer in z, to two decimals.
            Assert.Equal(-3f, PathNavigation.instance.GetUnit(3).transform.position.z - At("Rocketeer").z, 2);
        }

        [Fact]
        public void UpgradePaysAndRaisesStatsUpToTheLastLevel()
        {
            OpenPanel();
            string before = Do("click Unit3", "frames 20", "show");
            Assert.Contains("Upgrade \"150$\" [on]", before);
            Assert.Contains("Rocketeer(Clone) at", before);
            Assert.Contains("HP 290/290 SP 180/180", before);
            // The pip is looked up while still disabled, so its enabled flag can be compared
            // before and after the upgrade.
            Image pip = GameObject.Find("Pip3.3").GetComponent<Image>();
            Assert.False(pip.enabled);

            string after = Do("click Upgrade", "frames 20", "show");
            // The 150$ upgrade uses all of the 150$ from the crate.
            Assert.Contains("Cash: 0$", after);
            Assert.Contains("HP 410/410 SP 260/260", after);
            Assert.Contains("DamageStat: 85", after);
            Assert.Contains("RangeStat: 21", after);
            // After this upgrade the button shows "-" and is disabled, meaning no further level is
            // offered.
            Assert.Contains("Upgrade \"-\" [off]", after);
            Assert.True(pip.enabled);
            Assert.Equal(3, PathNavigation.instance.GetUnit(2).UpgradeLevel);
        }

        [Fact]
        public void SellPaysByHealthAndMovesTheUnitsUp()
        {
            OpenPanel(false);
            Vector3 first = At("Gunner"), second = At("Guardian");
            string offer = Do("click Unit1", "frames 20", "show");
            Assert.Contains("Sell \"100$\" [on]", offer);
            Assert.Contains("SellLabel: 100%", offer);

            // Selling the full-health Gunner pays its whole 100$ offer, and the Guardian and
            // Rocketeer each move up one slot.
            string after = Do("click Sell", "frames 20", "show");
            Assert.Contains("Cash: 100$", after);
            Assert.DoesNotContain("Gunner", after);
            Assert.Contains("Buy3", after);
            Near(first, At("Guardian"));
            Near(second, At("Rocketeer"));

            // The last unit cannot be sold.
            Do("click Unit1", "frames 20", "click Sell", "frames 20", "click Unit1", "frames 20");
            string last = Do("show");
            Assert.Contains("Cash: 220$", last);
            Assert.Contains("Sell \"-\" [off]", last);
            Assert.Contains("SellLabel: Unavailale", last);
            Assert.Equal("no button to press: Sell", Do("click Sell"));
            Assert.Equal("Rocketeer(Clone)", PathNavigation.instance.GetUnit(0).name);

            // Level2's Guardian must be kept alive: not sellable.
            Start("Level2");
            // No crate is tapped here; only the sell offer for Level2's Guardian is checked.
            Do("click Units", "frames 20", "click Unit1", "frames 20");
            Assert.Contains("Sell \"-\" [off]", Do("show"));
            Assert.Equal("no button to press: Sell", Do("click Sell"));
        }

        [Fact]
        public void SelectingTwoOccupiedSlotsSwapsTheirUnits()
        {
            OpenPanel(false);
            Vector3 first = At("Gunner"), third = At("Rocketeer");
            // Choosing one occupied slot and then another exchanges the two units' positions and
            // their slot indexes.
            Do("click Unit1", "frames 20", "click Unit3", "frames 20");
            Near(third, At("Gunner"));
            Near(first, At("Rocketeer"));
            Assert.Equal("Rocketeer(Clone)", PathNavigation.instance.GetUnit(0).name);
            Assert.Equal("Gunner(Clone)", PathNavigation.instance.GetUnit(2).name);
            // A completed swap leaves no UI element selected.
            Assert.Null(GameManager.instance.GetSelectedUIElement());
        }

        [Fact]
        public void AbilityFieldWorksOnTheTowersInsideUntilItEndsAndAPickupAddsACharge()
        {
            Start("Level1");
            Assert.Contains("Strike / 2\" [on]", Do("show"));
            // Ability4 is the Strike: the tap places its field at (16, 30), on the missile tower,
            // and uses one charge, leaving 1.
            Do("click Ability4", "tap 16 30", "frames 10");
            ActiveAbility field = Object.FindObjectsOfType<ActiveAbility>().Single(f => f.isActiveAndEnabled);
            // The field's own y is reused, so only its x and z are checked.
            Near(new Vector3(16f, field.transform.position.y, 30f), field.transform.position);
            float radius = field.GetComponent<SphereCollider>().radius;
            string during = Do("frames 10", "show");
            // The field's trigger radius grows over the frames after it is placed.
            Assert.True(field.GetComponent<SphereCollider>().radius > radius);
            Assert.Contains("Strike / 1\" [off]", during);
            Assert.DoesNotContain("MissileTower at (16, 0, 30) HP 200/200", during);
            Assert.Equal(1, PlayerData.Data.Abilities.Single(a => a.Name == "Strike").Amount);

            // 60 a second for the 3 s the field lasts, then nothing more.
            Assert.Contains("MissileTower at (16, 0, 30) HP 18.8/200", Do("frames 190", "show"));
            // Twenty more frames leave the tower's HP unchanged, which shows the damage stopped
            // once the field ended and the Strike button was enabled again.
            string after = Do("frames 20", "show");
            Assert.Contains("MissileTower at (16, 0, 30) HP 18.8/200", after);
            Assert.Contains("Strike / 1\" [on]", after);

            // The laser tower drops a Heal pickup; tapped, it adds one Heal.
            Start("Level1");
            // Here the strike hits the laser tower at (-6, 10); it is destroyed and leaves a
            // pickup at the same spot.
            Do("click Ability4", "tap -6 10", "frames 150");
            string dropped = Do("show");
            Assert.DoesNotContain("LaserTower", dropped);
            Assert.Contains("Heal / 2\" [on]", dropped);
            // Tapping the pickup raises Heal from 2 to 3, both on the button and in PlayerData.
            Do("tap -6 10", "frames 2");
            Assert.Contains("Heal / 3\" [on]", Do("show"));
            Assert.Equal(3, PlayerData.Data.Abilities.Single(a => a.Name == "Heal").Amount);
        }

        [Fact]
        public void TappingTheCratePaysItsBountyAndRemovesIt()
        {
            Start("Level1");
            Assert.Contains("Crate at", Do("show"));
            string after = Do("tap -4 2", "frames 2", "show");
            Assert.Contains("Score: 50", after);
            Assert.Contains("Cash: 150$", after);
            Assert.DoesNotContain("Crate", after);
            // The crate pays score and cash; the crystal count is checked through GameManager.
            Assert.Equal(5, GameManager.instance.GetCrystal());
        }

        [Fact]
        public void FastForwardDoublesTheTimeScaleUntilPressedAgainOrAPanelOpens()
        {
            Start("Level1");
            Transform button = GameObject.Find("FastForward").transform;
            Assert.Contains("timeScale: 2", Do("click FastForward", "frames 3", "show"));
            // The button's scale changes while fast forward is on and returns to 1 when it is
            // switched off.
            Assert.NotEqual(Vector3.one, button.localScale);
            Assert.Contains("timeScale: 1", Do("click FastForward", "frames 3", "show"));
            Assert.Equal(1f, button.localScale.x);
            Assert.Contains("timeScale: 2", Do("click FastForward", "frames 3", "show"));
            // Opening the unit panel switches the mode and sets the time scale back to 1, even
            // with fast forward on.
            Assert.Contains("mode: UnitSelect  timeScale: 1", Do("click Units", "frames 3", "show"));
        }

        [Fact]
        public void OptionsPauseAndTheVolumeIsKeptForTheNextRun()
        {
            Start("Level1");
            Vector3 lead = At("Gunner");
            string paused = Do("click Options", "frames 20", "show");
            Assert.Contains("mode: Pause  timeScale: 0", paused);
            Assert.Contains("slider Volume: -5", paused);
            // With the time scale at 0, the lead Gunner stays where it was.
            Near(lead, At("Gunner"));
            Do("slide Volume -20");
            // GetFloat returns true only when the mixer exposes MasterVol, and it fills vol with
            // the current value.
            Assert.True(AudioManager.instance.AudioMix.GetFloat("MasterVol", out float vol));
            Assert.Equal(-20f, vol);
            Assert.Contains("mode: Play  timeScale: 1", Do("click Resume", "frames 5", "show"));
            Assert.NotEqual(lead, At("Gunner"));

            // The reboot happens in the same test and data folder, so the -20 setting must be read
            // back from what the first run kept.
            Start("Level1");
            Assert.Contains("slider Volume: -20", Do("click Options", "frames 5", "show"));
            Assert.True(AudioManager.instance.AudioMix.GetFloat("MasterVol", out vol));
            Assert.Equal(-20f, vol);
        }
    }
}
