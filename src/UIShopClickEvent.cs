/*
 * Handles clicks on shop buttons by dispatching on the inspector-set shopEvent to UIManager's buy,
 * select, view and unlock operations. Clicks are dropped while UIManager reports a transition. The
 * UIManager reference is cached in Start, so it must have run before OnClick.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIShopClickEvent : MonoBehaviour
{
    public UIShopEvent shopEvent;

    #region Private Variables
    private UIManager uiManager;
    #endregion

    #region Event Functions
    void Start()
    {
        uiManager = UIManager.instance;
    }
    #endregion

    #region Public Methods
    public void OnClick()
    {
        if (uiManager.InTransition)
        {
            return;
        }

        switch (shopEvent)
        {
            case UIShopEvent.BuyUnit:
                uiManager.BuyShopUnit();
                break;

            case UIShopEvent.SelectUnit:
                uiManager.SelectShopUnit();
                break;

            case UIShopEvent.ViewUnit:
                // Clicking the slot that is already selected does nothing; otherwise the
                // previously shown SelectedShopUnit is destroyed before this slot is animated into
                // focus.
                if (uiManager.SelectedShopSlot != transform)
                {
                    Destroy(uiManager.SelectedShopUnit);
                    uiManager.Animate(GetComponent<Button>(), transform, 1.25f, 2f, UIEvent.Shop, transform);

                    // Unit details are shown only when this button has a StandardUI whose
                    // PrimaryObject is set.
                    if (GetComponent<StandardUI>() != null && GetComponent<StandardUI>().PrimaryObject != null)
                    {
                        uiManager.ShowShopUnitDetails(transform, GetComponent<StandardUI>().PrimaryObject);
                    }
                }
                break;  

            case UIShopEvent.UnlockUnit:
                uiManager.UnlockShopUnit();
                // A shopEvent value without a case here falls through the switch and does nothing.
                break;
        }
    }
    #endregion
}
