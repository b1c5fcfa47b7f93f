/*
 * Turns the object about its local up axis at Speed degrees per second, reversed when Clockwise is
 * off at Start; by default only in Play mode.
 */
using UnityEngine;

public class Spin : MonoBehaviour {
    private float angle;
    public float Speed = 10f;
    public bool Clockwise = true;
    public bool PlayModeOnly = true;

    void Start() {
        if (Clockwise)
            angle = Speed;
        else
            angle = -Speed;
    }

    void Update() {
        if (Global.currentMode == GameMode.Play || !PlayModeOnly)
            transform.Rotate(Vector3.up, angle * Time.deltaTime);
    }
}
