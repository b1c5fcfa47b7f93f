/*
 * Keeps a screen indicator on a world target through UIManager.PlaceIndicator. It repositions
 * every frame and is shown only in Tactic mode, which it learns from the GameManager's onTactical
 * event. Initialize subscribes to that event. When the target is gone, the indicator unsubscribes
 * and destroys itself.
 */
using UnityEngine;

public class Indicator : MonoBehaviour
{
    public RectTransform Image;
    Transform target;

    Vector3 _screenMiddle;
    Vector3 _vectorOffset;

    public void Initialize(Transform target)
    {
        this.target = target;
        GameManager.instance.onTactical += ShowIndicator;
    }

    void Update()
    {
        if(target != null)
        {
            UIManager.instance.PlaceIndicator(target.position, transform);
        }
        else
        {
            // Unsubscribing before Destroy keeps the event from calling into a destroyed
            // indicator.
            GameManager.instance.onTactical -= ShowIndicator;
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The sign comes from the z of the cross product. (1,0) to (0,1) gives Cross = (0,0,1), so the
    /// result is +90; the reverse order gives -90.
    /// </summary>
    float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
    {
        float angle = 0;
        angle = Vector3.Angle(vec1, vec2);
        float sign = Mathf.Sign(Vector3.Dot(Vector3.forward, Vector3.Cross(vec1, vec2)));

        float signed_angle = angle * sign;
        return signed_angle;
    }

    public void ShowIndicator()
    {
        if (Global.currentMode == GameMode.Tactic)
        {
            if (target != null)
            {
                UIManager.instance.PlaceIndicator(target.position, transform);
            }
            // The indicator is placed before it is activated, so it does not appear for a frame at
            // an old position.
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
