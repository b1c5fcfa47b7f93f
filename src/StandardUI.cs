/*
 * Provides a shared base for UI components. It exposes primary and secondary sliders, images,
 * texts and objects, plus extra arrays that subclasses or the inspector fill in. Reposition moves
 * the panel away from its laid-out anchored position in the direction set by DisabledDirection and
 * then deactivates it. Because the offset is added each call, calling it twice moves the panel
 * twice as far.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class StandardUI : MonoBehaviour
{
    [Header("Main")]
    [Header("Slider")]
    public Slider 
        PrimarySlider, 
        SecondarySlider;

    [Header("Image")]
    public Image 
        PrimaryImage, 
        SecondaryImage;

    [Header("Text")]
    public Text
        PrimaryText,
        SecondaryText;

    [Header("Object")]
    public GameObject
        PrimaryObject,
        SecondaryObject;

    [Header("Extra")]
    public Image[] 
        AltImages;

    public Button[] 
        AltButtons;

    public Text[]
        AltText;

    public Slider[]
        AltSlider;

    [Header("Slide Direction")]
    [Tooltip("Set offset position if this UI is disabled from the start")]
    public UITransitionDirection DisabledDirection;

    /// <summary>
    /// Up and Left add to y and x, while Down and Right subtract. An offset of 200 with Left moves
    /// (0,0) to (200,0). Any other direction value leaves the position alone, but the object is
    /// still deactivated.
    /// </summary>
    public void Reposition(float offsetAmount)
    {
        switch (DisabledDirection)
        {
            case UITransitionDirection.Up:
                GetComponent<RectTransform>().anchoredPosition += new Vector2(0, offsetAmount);
                break;
            case UITransitionDirection.Down:
                GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, offsetAmount);
                break;
            case UITransitionDirection.Left:
                GetComponent<RectTransform>().anchoredPosition += new Vector2(offsetAmount, 0); 
                break;
            case UITransitionDirection.Right:
                GetComponent<RectTransform>().anchoredPosition -= new Vector2(offsetAmount, 0);
                break;
        }

        gameObject.SetActive(false);
    }
}
