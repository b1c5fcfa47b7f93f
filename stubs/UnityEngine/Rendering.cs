// Stands in for the engine's rendering components and assets (Renderer, Mesh, Material, Light, Gizmos...): plain state, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LightShadows { None, Hard }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader, even for a name that does not exist; Unity returns null when
        /// no shader is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Material : Object
    {
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Bounds bounds;

        public void Clear()
        {
            vertices = new Vector3[0]; normals = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0];
            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        // The axis-aligned box around the points (mapped by f); zero-sized at f(0) when there are none.
        internal static Bounds Encapsulate(Vector3[] points, System.Func<Vector3, Vector3> f)
        {
            if (points.Length == 0) return new Bounds(f(Vector3.zero), Vector3.zero);
            Vector3 min = f(points[0]), max = min;
            foreach (Vector3 p in points)
            {
                Vector3 q = f(p);
                min = new Vector3(Mathf.Min(min.x, q.x), Mathf.Min(min.y, q.y), Mathf.Min(min.z, q.z));
                max = new Vector3(Mathf.Max(max.x, q.x), Mathf.Max(max.y, q.y), Mathf.Max(max.z, q.z));
            }
            return new Bounds((min + max) / 2f, max - min);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        /// <summary>
        /// Returns and sets the shared material itself; in Unity, reading material makes and
        /// assigns a copy for this renderer.
        /// </summary>
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

        // World box of the mesh in this object's MeshFilter; a point at the object without one.
        public Bounds bounds
        {
            get
            {
                MeshFilter f = GetComponent<MeshFilter>();
                Vector3[] points = f != null && f.sharedMesh != null ? f.sharedMesh.vertices : new Vector3[0];
                return Mesh.Encapsulate(points, p => transform.TransformPoint(p));
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        public Color startColor = Color.white, endColor = Color.white;
        Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
    }

    public class Light : Behaviour
    {
        public LightShadows shadows;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
