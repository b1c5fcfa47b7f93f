// Stands in for the engine's Camera (a plain perspective projection over the screen), Screen, Input
// (set by the host for each frame) and the UI event system's pointer check.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public Color backgroundColor;
        float fixedAspect;
        float[] cullDistances = new float[32];

        public float aspect { get { return fixedAspect > 0f ? fixedAspect : (float)Screen.width / Screen.height; } set { fixedAspect = value; } }
        public float[] layerCullDistances { get { return (float[])cullDistances.Clone(); } set { cullDistances = (float[])value.Clone(); } }

        // The first enabled camera tagged "MainCamera" on a live object.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.all)
                    if (g.tag == "MainCamera" && g.Live)
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                return null;
            }
        }

        float Tan { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((1f + d.x / (d.z * Tan * aspect)) * 0.5f * Screen.width, (1f + d.y / (d.z * Tan)) * 0.5f * Screen.height, d.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var d = new Vector3((position.x / Screen.width * 2f - 1f) * Tan * aspect, (position.y / Screen.height * 2f - 1f) * Tan, 1f);
            return new Ray(transform.position, transform.rotation * d);
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public static class Input
    {
        internal static bool down, held, overUI;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        internal static void Defaults() { down = held = overUI = false; mousePosition = Vector3.zero; }
    }
}

namespace UnityEngine.EventSystems
{
    // A scene may hold one as a component; the pointer check reads the host's input either way.
    public class EventSystem : MonoBehaviour
    {
        static EventSystem current_;
        public static EventSystem current { get { return current_ ?? (current_ = new EventSystem()); } set { current_ = value; } }
        public bool IsPointerOverGameObject(int pointerId) { return Input.overUI; }
    }
}
