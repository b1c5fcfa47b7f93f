// The host's part of the engine stand-in: example/ and the tests register scenes, mark prefabs, run
// frames and act as a player's hands through it.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static readonly List<string> Errors = new List<string>();

        public static void Reset() { Engine.Clear(); Errors.Clear(); }
        public static void RegisterScene(string name, Action build) { Engine.scenes[name] = build; }
        public static void StartScene(string name) { Engine.Load(name); }
        public static void MarkPrefab(GameObject root) { root.prefab = true; }
        public static void NameLayer(int layer, string name) { LayerMask.names[layer] = name; }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

        // The k-th active, interactable button named label or holding a Text that reads label.
        public static bool Press(string label, int k = 1)
        {
            foreach (Button b in Engine.Live<Button>())
                if (b.isActiveAndEnabled && b.interactable && (b.name == label || Array.Exists(b.GetComponentsInChildren<Text>(), t => t.text == label)) && --k == 0)
                {
                    Safely(() => b.onClick.Invoke());
                    return true;
                }
            return false;
        }

        public static bool Tap(Vector3 worldPoint)
        {
            Camera cam = Camera.main;
            if (cam == null) return false;
            Vector3 s = cam.WorldToScreenPoint(worldPoint);
            Mouse(new Vector3(s.x, s.y, 0f), true);
            Mouse(Input.mousePosition, false);
            return true;
        }

        // Down at the screen's centre, five moves, then up.
        public static void Drag(float dx, float dy)
        {
            var start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            Mouse(start, true);
            for (int i = 1; i <= 5; i++)
            {
                Input.held = true;
                Mouse(start + new Vector3(dx * i / 5f, dy * i / 5f, 0f), false);
            }
            Mouse(Input.mousePosition, false);
        }

        // One frame with the mouse at a point (pressed this frame or not), never over the interface.
        static void Mouse(Vector3 at, bool down)
        {
            Input.mousePosition = at;
            Input.down = down;
            Input.held |= down;
            Input.overUI = false;
            Engine.Frame();
            Input.down = Input.held = false;
        }

        public static bool Slide(string label, float value)
        {
            Slider s = Engine.Live<Slider>().Find(x => x.name == label);
            if (s == null) return false;
            Safely(() => s.value = value);
            return true;
        }

        public static bool Choose(string label, int index)
        {
            Dropdown d = Engine.Live<Dropdown>().Find(x => x.name == label);
            if (d == null) return false;
            Safely(() => d.value = index);
            return true;
        }

        static void Safely(Action a)
        {
            try { a(); }
            catch (Exception e) { Engine.Log(e); }
        }
    }
}
