/*
 * Creates and wires scene objects in code: plain and UI objects under an optional parent, plus
 * text, images, buttons, sliders and dropdowns with their click or value listeners. The UI helpers
 * build on Ui, which adds RectTransform first. The control helpers hook events through Listen,
 * which finds AddPersistentListener by reflection. Clip, Sprite and Material make minimal
 * in-memory assets, and Layer sets a layer on an object and, by default, on its whole subtree.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // Small scene-building helpers shared by the menu and level builders.
    public static class Kit
    {
        public static GameObject Go(string name, GameObject parent, params Type[] comps)
        {
            var go = new GameObject(name);
            // With a null parent the object stays at the scene root.
            if (parent != null) go.transform.SetParent(parent.transform);
            foreach (var t in comps) go.AddComponent(t);
            return go;
        }

        public static GameObject Go(string name, GameObject parent, Vector3 position, params Type[] comps)
        {
            var go = Go(name, parent, comps);
            // Sets the world position after parenting, so the parent's placement does not offset
            // it.
            go.transform.position = position;
            return go;
        }

        public static T Add<T>(string name, GameObject parent) where T : Component
        {
            return Go(name, parent).AddComponent<T>();
        }

        public static GameObject Ui(string name, GameObject parent, params Type[] comps)
        {
            // RectTransform goes on before the other components, so UI components attach to an
            // object that already has it.
            var go = Go(name, parent, typeof(RectTransform));
            foreach (var t in comps) go.AddComponent(t);
            return go;
        }

        public static GameObject Canvas(string name, GameObject parent = null)
        {
            return Ui(name, parent, typeof(Canvas), typeof(CanvasGroup));
        }

        public static GameObject Off(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        public static Text Text(string name, GameObject parent, string text = "")
        {
            var t = Ui(name, parent).AddComponent<Text>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, GameObject parent)
        {
            var i = Ui(name, parent).AddComponent<Image>();
            i.sprite = Sprite();
            return i;
        }

        public static Button Button(string name, GameObject parent, string label = null, UnityEngine.Object target = null, string method = null, object arg = null)
        {
            var go = Ui(name, parent, typeof(Image));
            var b = go.AddComponent<Button>();
            // The label is a child Text named after the button plus "Text".
            if (label != null) Text(name + "Text", go, label);
            if (target != null) Listen(b.onClick, target, method, arg);
            return b;
        }

        // A button whose UIClickEvent runs on click, switching the given panels on and off (no slide).
        public static UIClickEvent Click(string name, GameObject parent, string label, UIEvent ev, GameObject[] enable = null, GameObject[] disable = null)
        {
            var b = Button(name, parent, label);
            var c = b.gameObject.AddComponent<UIClickEvent>();
            c.ClickEvent = ev;
            // Null lists become empty arrays and the direction arrays stay empty, so the switch
            // only toggles the given panels.
            c.UISwitch = new UIDisplay { EnableUI = enable ?? new GameObject[0], DisableUI = disable ?? new GameObject[0], EnableDirection = new UITransitionDirection[0], DisableDirection = new UITransitionDirection[0] };
            Listen(b.onClick, c, "OnClick");
            return c;
        }

        public static Slider Slider(string name, GameObject parent, float min = 0f, float max = 1f, float value = 0f, UnityEngine.Object target = null, string method = null)
        {
            var s = Ui(name, parent).AddComponent<Slider>();
            s.minValue = min;
            s.maxValue = max;
            s.value = value;
            if (target != null) Listen(s.onValueChanged, target, method);
            return s;
        }

        public static Dropdown Dropdown(string name, GameObject parent, UnityEngine.Object target = null, string method = null)
        {
            var d = Ui(name, parent).AddComponent<Dropdown>();
            if (target != null) Listen(d.onValueChanged, target, method);
            return d;
        }

        public static void Listen(object ev, UnityEngine.Object target, string method, object arg = null)
        {
            // The event's runtime type must have exactly one public method named
            // AddPersistentListener that takes a target, a method name and an argument. With none,
            // GetMethod returns null and the call throws; with overloads, GetMethod throws
            // AmbiguousMatchException. arg is passed even when it is null.
            ev.GetType().GetMethod("AddPersistentListener").Invoke(ev, new[] { target, method, arg });
        }

        public static AudioClip Clip(string name)
        {
            // One sample, one channel, 44100 Hz, not streamed.
            var c = AudioClip.Create(name, 1, 1, 44100, false);
            c.name = name;
            return c;
        }

        public static Sprite Sprite()
        {
            // A 1x1 texture over its full rect, with the pivot at the lower-left corner
            // (Vector2.zero).
            return UnityEngine.Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        }

        public static Material Material(string name = "Material")
        {
            return new Material(Shader.Find("Standard")) { name = name };
        }

        public static GameObject Layer(GameObject go, int layer, bool children = true)
        {
            go.layer = layer;
            // Recurses through every child, so the whole subtree ends on the same layer.
            if (children) foreach (Transform c in go.transform) Layer(c.gameObject, layer);
            return go;
        }
    }
}
