/*
 * Moves the camera in one of two ways: FixedUpdate eases it toward a target plus a fixed offset,
 * and Update lets a mouse drag pan it inside the X/Z limits. A drag past a small threshold sets
 * dragMode, which stops target following until a double-click in Play mode clears it. Both stop in
 * UnitSelect, Pause, Win and Lose modes. Initialize must run first, since it sets the offset that
 * both paths add back.
 */
using UnityEngine;
public class CameraFollow : MonoBehaviour {
    [Header("Camera Bounds")]
    [Space(5)]
    public float MinXLimit;
    public float MaxXLimit;
    public float MinZLimit;
    public float MaxZLimit;

    public float DragSpeed = 2f;
    public float MinDragDistance = 30f;

    public float smoothing = 5f;
    [HideInInspector]
    public bool onUI;
    [HideInInspector]
    public bool dragMode;

    private bool CameraActive = true;
    private Vector3 offset;
    private Vector3 targetCamPos;
    private Vector3 previousMousePos;
    private Quaternion cameraRotation;
    private bool mouseIsDragging;
    private ClickEvent clickEvent;
    private Transform target;
    private bool _tutorialMove;
    public static CameraFollow instance;

    public Transform Target {
        set {
            target = value;
        }
    }

    public bool TutorialMove {
        set {
            _tutorialMove = value;
        }
    }

    void Awake() {
        instance = this;
        clickEvent = new ClickEvent();
    }

    public void Initialize(Transform target) {
        // With no target given, the camera starts over the path's start node.
        if (target == null) {
            target = PathManager.instance.StartNode.transform;
        }

        this.target = target;

        // Keeps the camera's height and puts it 5 units behind the target on Z, so offset becomes
        // (0, camera height minus target height, -5).
        transform.position = new Vector3(target.position.x, transform.position.y, target.position.z - 5f);
        offset = transform.position - target.position;
    }

    void Update() {
        // Because of short-circuiting, DoubleClick is only consulted on a fresh press in Play
        // mode.
        if (Input.GetMouseButtonDown(0) && Global.currentMode == GameMode.Play && clickEvent.DoubleClick("Camera") && dragMode && !onUI)
            dragMode = false;

        if (Global.currentMode == GameMode.UnitSelect || Global.currentMode == GameMode.Pause || Global.currentMode == GameMode.Win || Global.currentMode == GameMode.Lose)
            CameraActive = false;
        else
            CameraActive = true;

        if (CameraActive) {
            if (mouseIsDragging && !onUI && !_tutorialMove) {
                Vector3 difference = previousMousePos - Input.mousePosition;
                // Threshold in pixels per frame: the default 30 gives 3.
                if (difference.magnitude >= MinDragDistance / 10) {
                    clickEvent.ResetDoubleClick();
                    dragMode = true;
                    // The mouse delta is turned by the yaw captured at press and scaled by 0.15,
                    // so a 20-pixel move shifts the aim point 3 units opposite to the mouse.
                    targetCamPos += (cameraRotation * new Vector3(difference.x, 0, difference.y)) * 0.15f;
                }

                if (dragMode) {
                    Vector3 camTarget = new Vector3(Mathf.Clamp(targetCamPos.x, MinXLimit, MaxXLimit), (targetCamPos.y), Mathf.Clamp(targetCamPos.z, MinZLimit, MaxZLimit));
                    // Eases by smoothing times deltaTime each frame, e.g. 5 × 0.02 closes 10% of
                    // the gap; Y is not clamped.
                    transform.position = Vector3.Lerp(transform.position, camTarget + offset, smoothing * Time.deltaTime);
                }
            }

            if (Input.GetMouseButton(0)) {
                if (Input.GetMouseButtonDown(0)) {
                    // Taken on the press frame so the drag starts from where the camera currently
                    // looks.
                    targetCamPos = transform.position - offset;
                    cameraRotation = Quaternion.Euler(0, transform.localEulerAngles.y, 0);
                }

                previousMousePos = Input.mousePosition;
                mouseIsDragging = true;
            } else {
                mouseIsDragging = false;
            }
        }

        if (dragMode && UIManager.instance.updateUI != null)
            UIManager.instance.updateUI();
    }

    void FixedUpdate() {
        if (!CameraActive)
            return;

        if (!dragMode) {
            if (target != null) {
                Vector3 targetPos = target.position + offset;

                transform.position = Vector3.Lerp(transform.position, targetPos, smoothing * Time.deltaTime);

                if (UIManager.instance.updateUI != null)
                    UIManager.instance.updateUI();
            }
        }
    }

    public bool DragModeIsActive() {
        return dragMode;
    }

    public void ResetDoubleClick() {
        clickEvent.ResetDoubleClick();
    }
}
