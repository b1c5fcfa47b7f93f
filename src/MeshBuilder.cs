using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a flat ribbon along a run of points: each point gives two vertices Width to either side
/// across its rotation, and each new point closes a quad with the one before.
/// </summary>
[System.Serializable]
public class MeshBuilder
{
    public int CurveStep = 5;
    public float Width = 1f;

    private List<Vector3> vertices = new List<Vector3>();
    private List<int> triangles = new List<int>();
    private List<Vector2> uvs = new List<Vector2>();
    private Vector3 lastPos;
    private float length;

    public void Initialize(Vector3 pos, Quaternion rot)
    {
        vertices.Clear();
        triangles.Clear();
        uvs.Clear();
        length = 0f;
        AddEdge(pos, rot);
    }

    public void AddTriangles(Vector3 pos, Quaternion rot)
    {
        length += Vector3.Distance(lastPos, pos);
        AddEdge(pos, rot);

        // Previous edge i (left), i + 1 (right); new edge i + 2, i + 3. Clockwise seen from above.
        int i = vertices.Count - 4;
        triangles.AddRange(new int[] { i, i + 2, i + 1, i + 1, i + 2, i + 3 });
    }

    public void BuildMesh(Mesh mesh)
    {
        mesh.Clear();
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.uv = uvs.ToArray();
    }

    private void AddEdge(Vector3 pos, Quaternion rot)
    {
        Vector3 side = rot * Vector3.right * Width;
        vertices.Add(pos - side);
        vertices.Add(pos + side);
        // The texture runs across the ribbon on u and along it, by distance, on v.
        uvs.Add(new Vector2(0f, length));
        uvs.Add(new Vector2(1f, length));
        lastPos = pos;
    }
}
