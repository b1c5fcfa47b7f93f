using UnityEngine;

/// <summary>
/// Quadratic curve through three world positions: the start, the corner that pulls it, the end.
/// </summary>
public class Bezier
{
    public Vector3[] Points = new Vector3[3];
    public Transform Grid;

    public Vector3 GetPoint(float t)
    {
        float u = 1f - t;
        return u * u * Points[0] + 2f * u * t * Points[1] + t * t * Points[2];
    }

    /// <summary>
    /// Unit tangent of the curve at t.
    /// </summary>
    public Vector3 GetDirection(float t)
    {
        return (2f * (1f - t) * (Points[1] - Points[0]) + 2f * t * (Points[2] - Points[1])).normalized;
    }
}
