/*
 * Holds one run's state and turns typed lines into engine host calls. Boot resets the host,
 * records the scene and delete flag Preload reads, registers the menu and level builders and
 * starts Preload. Execute dispatches on a line's first word and returns the errors logged since
 * the last report, a failure message, or the Show snapshot. errorsSeen is shared by NewErrors and
 * ErrorReport, so each error comes out as new once.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    // One run of the game: boots the scenes, runs typed commands through the host and tells what a player would see.
    public static class Session
    {
        public static string Next = "MainMenu";
        public static bool DeleteData;
        /// <summary>
        /// The number of host errors already reported.
        /// </summary>
        private static int errorsSeen;

        // next: the scene Preload moves on to; deleteData: Preload clears every saved preference first.
        public static void Boot(string next, bool deleteData = false)
        {
            EngineHost.Reset();
            Next = next;
            DeleteData = deleteData;
            errorsSeen = 0;
            // Assets is built before Preload starts, since Preload reads Assets.Settings.
            Assets.Build();
            EngineHost.RegisterScene("Preload", MenuScenes.Preload);
            EngineHost.RegisterScene("MainMenu", MenuScenes.Menu);
            EngineHost.RegisterScene("Hub", MenuScenes.Menu);
            LevelScenes.Register();
            // Preload starts last, after Next and DeleteData are set.
            EngineHost.StartScene("Preload");
        }

        public static string Execute(string line)
        {
            // A null line counts as empty. Null separators split on any whitespace, so "  click
            // Play Level1 " gives click, Play, Level1.
            string[] w = (line ?? "").Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return "";
            string rest = string.Join(" ", w.Skip(1));
            float a, b;
            int n;
            switch (w[0])
            {
                case "frames":
                    if (w.Length != 2 || !int.TryParse(w[1], out n) || n < 0) break;
                    EngineHost.RunFrames(n);
                    return NewErrors();
                case "click":
                    if (w.Length < 2) break;
                    // A "#k" suffix picks the k-th matching button, so "click Play#2" presses the
                    // second "Play". When the suffix is not a number, TryParse leaves k at 0, so
                    // the else branch resets it to 1 and the whole text is the label.
                    int k = 1, hash = rest.LastIndexOf('#');
                    string label = rest;
                    if (hash > 0 && int.TryParse(rest.Substring(hash + 1), out k)) label = rest.Substring(0, hash);
                    else k = 1;
                    return EngineHost.Press(label, k) ? NewErrors() : "no button to press: " + rest;
                case "tap":
                    // Tap coordinates are x and z on the ground plane, with y set to 0.
                    if (w.Length != 3 || !Num(w[1], out a) || !Num(w[2], out b)) break;
                    return EngineHost.Tap(new Vector3(a, 0f, b)) ? NewErrors() : "no main camera to tap through";
                case "drag":
                    if (w.Length != 3 || !Num(w[1], out a) || !Num(w[2], out b)) break;
                    EngineHost.Drag(a, b);
                    return NewErrors();
                case "slide":
                    // The last word is the value, and the words between the command and the value
                    // form the label.
                    if (w.Length < 3 || !Num(w[w.Length - 1], out a)) break;
                    return EngineHost.Slide(Label(w), a) ? NewErrors() : "no slider: " + Label(w);
                case "choose":
                    if (w.Length < 3 || !int.TryParse(w[w.Length - 1], out n)) break;
                    return EngineHost.Choose(Label(w), n) ? NewErrors() : "no dropdown: " + Label(w);
                case "show":
                    if (w.Length != 1) break;
                    return Show();
            }
            // Malformed commands break out of the switch and land here as well.
            return "unknown command: " + line.Trim();
        }

        public static string Show()
        {
            var s = new StringBuilder();
            s.AppendFormat("scene: {0}  mode: {1}  timeScale: {2}\n", SceneManager.GetActiveScene().name, Global.currentMode, F(Time.timeScale));
            s.Append("texts:\n");
            foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
                if (t.isActiveAndEnabled && t.GetComponentInParent<Button>() == null) s.AppendFormat("  {0}: {1}\n", t.name, t.text);
            s.Append("buttons and controls:\n");
            foreach (Button b in UnityEngine.Object.FindObjectsOfType<Button>())
                if (b.isActiveAndEnabled)
                {
                    // Joins the button's non-empty child texts with " / ".
                    string label = string.Join(" / ", b.GetComponentsInChildren<Text>().Where(t => t.text != "").Select(t => t.text));
                    Image i = b.GetComponent<Image>();
                    // A colour is printed only when the image is not white.
                    s.AppendFormat("  {0}{1} [{2}]{3}\n", b.name, label != "" ? " \"" + label + "\"" : "", b.interactable ? "on" : "off",
                        i != null && i.color != Color.white ? " colour (" + F(i.color.r) + ", " + F(i.color.g) + ", " + F(i.color.b) + ", " + F(i.color.a) + ")" : "");
                }
            foreach (Slider c in UnityEngine.Object.FindObjectsOfType<Slider>())
                if (c.isActiveAndEnabled) s.AppendFormat("  slider {0}: {1}\n", c.name, F(c.value));
            foreach (Dropdown c in UnityEngine.Object.FindObjectsOfType<Dropdown>())
                if (c.isActiveAndEnabled) s.AppendFormat("  dropdown {0}: {1}\n", c.name, c.value);
            s.Append("units, towers, collectables:\n");
            foreach (BaseUnit u in UnityEngine.Object.FindObjectsOfType<BaseUnit>())
                if (u.isActiveAndEnabled)
                    s.AppendFormat("  {0} {1} at {2} HP {3}/{4}{5}\n", u.GetType().Name, u.name, V(u.transform.position), F(u.CurrentHP), F(u.TotalHP),
                        u.HasShield ? " SP " + F(u.CurrentSP) + "/" + F(u.TotalSP) : "");
            GameObject music = GameObject.Find("Background Audio Source");
            AudioSource src = music != null ? music.GetComponent<AudioSource>() : null;
            s.AppendFormat("music: {0}\n", src != null && src.clip != null && src.isPlaying ? src.clip.name : "none");
            s.AppendFormat("camera: {0}\n", Camera.main != null ? V(Camera.main.transform.position) : "none");
            // Show calls ErrorReport, which marks every error as seen.
            s.Append(ErrorReport());
            return s.ToString();
        }

        public static string ErrorReport()
        {
            errorsSeen = EngineHost.Errors.Count;
            return EngineHost.Errors.Count == 0 ? "errors: none" : "errors:\n  " + string.Join("\n  ", EngineHost.Errors);
        }

        private static string NewErrors()
        {
            // Returns only the errors added since the last report. With 3 seen and 5 logged, it
            // returns the last 2.
            var fresh = EngineHost.Errors.Skip(errorsSeen).ToList();
            errorsSeen = EngineHost.Errors.Count;
            return fresh.Count == 0 ? "" : "error: " + string.Join("\nerror: ", fresh);
        }

        private static string Label(string[] w)
        {
            // Keeps the words between the command and the value, so "slide HP Upgraded 0.5" gives
            // "HP Upgraded".
            return string.Join(" ", w.Skip(1).Take(w.Length - 2));
        }

        private static bool Num(string s, out float v)
        {
            // The invariant culture makes "0.5" parse the same in any locale.
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        }

        private static string F(float v)
        {
            // Keeps up to two decimals: 3 gives "3", 2.5 gives "2.5" and 0.333 gives "0.33".
            return v.ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string V(Vector3 v)
        {
            return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
        }
    }
}
