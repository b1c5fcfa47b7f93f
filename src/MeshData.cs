using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Points waiting to be turned into a mesh strip, each with the rotation it faces.
/// </summary>
public class MeshData
{
    private Queue<Vector3> positions;
    private Queue<Quaternion> rotations;

    public MeshData(Queue<Vector3> positions, Queue<Quaternion> rotations)
    {
        this.positions = positions;
        this.rotations = rotations;
    }

    public void AddQueue(Vector3 pos, Quaternion rot)
    {
        positions.Enqueue(pos);
        rotations.Enqueue(rot);
    }

    public Vector3 DequeuePos
    {
        get { return positions.Dequeue(); }
    }

    public Quaternion DequeueRot
    {
        get { return rotations.Dequeue(); }
    }

    public int Count
    {
        get { return positions.Count; }
    }
}
