/*
 * Checks the start of a level and its travel: the squad that spawns, the HUD, the music and the
 * typed-out dialogue; the squad following path nodes and stopping at the end; branch switching at
 * the junction; the tactical view; and camera panning. Lead and Cam give the lead unit's transform
 * and the main camera's position, and AssertBehindLead checks the follow camera against them.
 * NodeNamed searches inactive children too, so hidden nodes can still be checked. StartChallenge
 * rewrites every ChallengeInfo in the menu before starting, which lets a test choose the exact
 * squad, or an empty one. Most other tests start Level1 directly and read state from the show
 * output.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.OffenseTD.Core.Levels;
using UmbraEvolution;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Jobs L1–L4 and L22: a level starts, the squad travels, the route at the junction, the tactical view, the camera.
    public class LevelStartTests : Play
    {
        static Transform Lead => PathNavigation.instance.GetFirstUnitT();
        static Vector3 Cam => Camera.main.transform.position;

        /// <summary>
        /// The true argument includes inactive children, which the hide checks need, and First
        /// throws if no node has the name.
        /// </summary>
        static Node NodeNamed(string name)
        {
            return PathManager.instance.NodeParent.GetComponentsInChildren<Node>(true).First(n => n.name == name);
        }

        static void AssertBehindLead()
        {
            // The camera must be within 1 unit of the lead on x, between 4.5 and 7.5 units behind
            // it on z, and at a height of 15 when rounded to one decimal place.
            Vector3 lead = Lead.position;
            Assert.InRange(Cam.x - lead.x, -1f, 1f);
            Assert.InRange(lead.z - Cam.z, 4.5f, 7.5f);
            Assert.Equal(15f, Cam.y, 1);
        }

        static string Line(string show)
        {
            // This takes the first dialogue line and drops its 8-character "  Line: " prefix.
            // First throws if no dialogue is showing.
            return show.Split('\n').First(l => l.StartsWith("  Line: ")).Substring(8);
        }

        [Fact]
        public void L1_StartLevel_SquadHudMusicCameraAndDialogue()
        {
            Start("Level1", 50);
            string show = Do("show");
            Assert.Contains("mode: Play", show);
            Assert.Contains("  Score: 0\n", show);
            Assert.Contains("  Cash: 0$\n", show); // a mission from Preload takes no cash into play
            string[] names = { "Gunner(Clone)", "Guardian(Clone)", "Rocketeer(Clone)" };
            // Units are checked in slot order. Each one after the first must be 3 units behind the
            // one before it, to two decimal places, and must start at full HP.
            for (int i = 0; i < 3; i++)
            {
                Unit u = PathNavigation.instance.GetUnit(i);
                Assert.Equal(names[i], u.name);
                Assert.Equal(u.TotalHP, u.CurrentHP);
                Assert.Contains("Unit " + names[i] + " at (0, 0, ", show);
                if (i > 0) Assert.Equal(3f, PathNavigation.instance.GetUnit(i - 1).transform.position.z - u.transform.position.z, 2);
            }
            // There is no fourth slot, so GetUnit(3) gives null.
            Assert.Null(PathNavigation.instance.GetUnit(3));
            foreach (string a in new[] { "Ability1 \"Heal / 2\" [on]", "Ability2 \"Focus / 2\" [on]", "Ability3 \"Fog / 2\" [on]", "Ability4 \"Strike / 2\" [on]" })
                Assert.Contains(a, show);
            Assert.Contains("music: Level1Music", show);
            AssertBehindLead();
            // the mission's objective dialogue types out
            Assert.Contains("  Speaker: Commander\n", show);
            // The line is read twice, 10 frames apart. The later text must be longer and begin
            // with the earlier one, which shows the line is being typed out.
            string first = Line(show), later = Line(Do("frames 10", "show"));
            Assert.True(first.Length > 0 && later.Length > first.Length && later.StartsWith(first), first + " / " + later);
            // xUnit's StartsWith takes the expected start first, so this asserts that the full
            // line begins with the typed text.
            Assert.StartsWith(later, "Squad, move out.");
        }

        // Starts Level1 from the menu as a challenge whose authored squad is the named units.
        string StartChallenge(params string[] names)
        {
            Start("MainMenu");
            // First throws for a name that is not in the settings, and no names gives an empty
            // squad.
            Unit[] units = names.Select(n => Example.Assets.Settings.Units.First(u => u.name == n)).ToArray();
            // Every challenge is rewritten, so it does not matter which one the click below
            // selects.
            foreach (ChallengeInfo c in Object.FindObjectsOfType<ChallengeInfo>())
            {
                c.Command = 3;
                c.Units = units.Select(u => new UnitSetup(0) { StartingUnit = u }).ToArray();
            }
            return Do("click Challenge1", "click StartChallenge", "frames 10", "show");
        }

        [Fact]
        public void L1_EmptySquad_OpensUnitPanel()
        {
            string show = StartChallenge();
            // With no units, the level opens in UnitSelect mode with the 500 cash taken and the
            // unit buy button enabled.
            Assert.Contains("scene: Level1  mode: UnitSelect", show);
            Assert.Equal(0, PathNavigation.instance.GetTotalUnits());
            Assert.Contains("  Cash: 500$\n", show);
            Assert.Contains("Buy1 \"+\" [on]", show);
            Assert.True(UIManager.instance.UnitSelectionR.activeInHierarchy);
        }

        [Fact]
        public void L2_Travel_SquadFollowsPathNodesHideStopsAtEnd()
        {
            // three Guardians: too weak to destroy the towers before the end of the road
            StartChallenge("Guardian", "Guardian", "Guardian");
            // The lead and the third slot are tracked, so the last unit can be checked against the
            // lead's recorded trail.
            Transform lead = Lead, last = PathNavigation.instance.GetUnit(2).transform;
            var trail = new List<Vector3> { lead.position };
            bool stopped = false;
            // This runs for at most 450 frames and stops once the lead has not moved during a
            // single frame.
            for (int f = 0; f < 450 && !stopped; f++)
            {
                Vector3 before = lead.position;
                Do("frames 1");
                Assert.Equal(GameMode.Play, Global.currentMode);
                Vector3 now = lead.position;
                stopped = now == before;
                // The 0.001 tolerance allows for float noise while still catching the lead moving
                // backwards on z or x.
                Assert.True(now.z >= before.z - 0.001f && now.x >= before.x - 0.001f, "leader went back at " + now);
                trail.Add(now);
                // the last slot replays the leader's way
                if (last.position.z > trail[0].z) Assert.True(trail.Min(p => Vector3.Distance(p, last.position)) < 0.3f, "off the path: " + last.position);
                // Nodes already passed are hidden: Node A after z 9 and the junction after z 17.
                // Node B1 stays visible until z 21.
                if (now.z > 9f) Assert.False(NodeNamed("Node A").gameObject.activeSelf);
                if (now.z > 17f) Assert.False(NodeNamed("Junction").gameObject.activeSelf);
                if (now.z < 21f) Assert.True(NodeNamed("Node B1").gameObject.activeSelf);
                if (f % 20 == 0) AssertBehindLead();
            }
            Assert.True(stopped, "the squad did not stop");
            // The squad must stop within 0.6 of End B, the end of the default branch.
            Assert.True(Vector3.Distance(lead.position, NodeNamed("End B").transform.position) < 0.6f, "stopped at " + lead.position);
            Assert.False(NodeNamed("Node B1").gameObject.activeSelf);
            Vector3 end = last.position;
            // Fifty more frames with no movement and still in Play mode show the squad rests at
            // the end without the level being won or lost.
            Do("frames 50");
            Assert.Equal(GameMode.Play, Global.currentMode);
            Assert.Equal(trail.Last(), lead.position);
            Assert.Equal(end, last.position);
            AssertBehindLead();
        }

        [Fact]
        public void L3_Route_JunctionTapSwitchesBranch_PlainNodeTapChangesNothing()
        {
            Start("Level1");
            Node junction = NodeNamed("Junction");
            Mesh path = PathManager.instance.Path.GetComponent<MeshFilter>().sharedMesh;
            Do("click Tactic", "frames 20");
            // An average vertex x above 1 means the path mesh starts out on the right-hand default
            // branch.
            Assert.True(path.vertices.Average(v => v.x) > 1f);
            Do("tap 0 8", "frames 2"); // a plain node: nothing changes
            Assert.Equal("Node B1", junction.NextNode.name);
            Assert.True(NodeNamed("Node B1").gameObject.activeSelf);
            Do("tap 0 16", "frames 2");
            // The junction tap switches its next node to C1, showing C1 and hiding B1.
            Assert.Equal("Node C1", junction.NextNode.name);
            Assert.True(NodeNamed("Node C1").gameObject.activeSelf);
            Assert.False(NodeNamed("Node B1").gameObject.activeSelf);
            Assert.True(path.vertices.Average(v => v.x) < -1f); // the path mesh now runs along the left branch
            Do("click Tactic", "frames 220");
            // With the view closed, 220 frames later the lead has gone left of x -3 and past z 18,
            // which is on the left branch.
            Assert.True(Lead.position.x < -3f && Lead.position.z > 18f, "lead at " + Lead.position);
        }

        [Fact]
        public void L4_TacticalView_OnAndOff()
        {
            Start("Level1");
            var culling = Object.FindObjectOfType<PerLayerCulling>();
            MeshRenderer rocks = GameObject.Find("RocksMesh").GetComponent<MeshRenderer>();
            Material rockMaterial = rocks.sharedMaterial;
            Color background = Camera.main.backgroundColor;
            float height = Cam.y;
            // This lists each culled layer with its distance, so one string compares all layers in
            // their order.
            string Distances() => string.Join(" ", culling.layerCullInfos.Select(l => l.layerName + "=" + l.cullDistance));

            string on = Do("click Tactic", "frames 20", "show");
            Assert.Contains("mode: Tactic", on);
            // The tactical view raises the camera by CameraTacticHeight and blacks out the
            // background.
            Assert.Equal(height + UIManager.instance.CameraTacticHeight, Cam.y, 1);
            Assert.Equal(Color.black, Camera.main.backgroundColor);
            Assert.True(PathManager.instance.NodeParent.activeSelf);
            Assert.False(PathManager.instance.Path.activeSelf);
            Assert.Equal(2, Object.FindObjectsOfType<Indicator>().Length); // the two required towers
            Assert.All(TargetIndicator.instance.Targets, t => Assert.True(t.activeSelf));
            Assert.Same(Example.Assets.TacticalMaterial, rocks.sharedMaterial);
            // The tactical view uses longer cull distances than normal play, which is checked
            // after closing the view.
            Assert.Equal("Crystals=52 Rocks=54 Trees=50 Ground=57 Objects=52", Distances());
            Assert.Contains("  MessageTitle: Objective\n  MessageText: Destroy the gun tower and the missile tower.\n", on);

            // Closing the view must restore every saved value: height, background, material, node
            // and path visibility, and cull distances.
            string off = Do("click Tactic", "frames 60", "show");
            Assert.Contains("mode: Play", off);
            Assert.Equal(height, Cam.y, 1);
            Assert.Equal(background, Camera.main.backgroundColor);
            Assert.False(PathManager.instance.NodeParent.activeSelf);
            Assert.True(PathManager.instance.Path.activeSelf);
            Assert.Empty(Object.FindObjectsOfType<Indicator>());
            Assert.All(TargetIndicator.instance.Targets, t => Assert.False(t.activeSelf));
            Assert.Same(rockMaterial, rocks.sharedMaterial);
            Assert.Equal("Crystals=36 Rocks=36 Trees=31 Ground=38 Objects=36", Distances());
            AssertBehindLead();
        }

        [Fact]
        public void L22_Camera_FollowsPansWithinLimitsDoubleTapReturns()
        {
            Start("Level1", 50);
            Do("drag 10 10", "frames 20"); // 2 pixels a frame: under MinDragDistance, still following
            AssertBehindLead();
            Do("drag 200 100");
            Vector3 panned = Cam;
            // A large drag moves the camera left and more than 8 units behind the lead, and this
            // breaks the follow.
            Assert.True(panned.x < -5f && panned.z < Lead.position.z - 8f, "panned to " + panned);
            Do("frames 20"); // the squad moves on, the camera stays
            Assert.Equal(panned, Cam);
            // Repeated huge drags show that the camera is clamped at its limits rather than moving
            // without end.
            for (int i = 0; i < 10; i++) Do("drag 3000 3000");
            Assert.Equal(-30f, Cam.x, 0); // MinXLimit
            Assert.Equal(-25f, Cam.z, 0); // MinZLimit plus the follow offset
            // Two taps on the same spot bring the camera back to following the lead within 60
            // frames.
            Do("tap 0 0", "tap 0 0", "frames 60");
            AssertBehindLead();
        }
    }
}
