/*
 * Makes a slot button toggle selection through GameManager and trigger unit swaps, upgrade offers
 * or purchase offers. Initialize sets the slot's index and whether it holds a unit; until it is
 * called the slot reads as an empty slot with index 0. Each click compares GameManager's selected
 * element with this slot to decide between deselecting, swapping and selecting.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISlotClickEvent : MonoBehaviour
{
    private bool isOccupied;
    private int slotIndex;
    
    #region Private Variables
    private GameManager gameManager;
    private UIManager uiManager;
    #endregion

    #region Accessors
    public int SlotIndex
    {
        get { return slotIndex; }
    }
    #endregion

    #region Public Methods
    public void Initialize(int index, bool unitSlot)
    {
        slotIndex = index;
        isOccupied = unitSlot;
    }
    #endregion

    #region Event Functions
    void Start()
    {
        gameManager = GameManager.instance;
        uiManager = UIManager.instance;
    }
    #endregion

    #region Public Methods
    public void OnClick()
    {           
        // Clicks made while UIManager is mid-transition are ignored.
        if (uiManager.InTransition)
        {
            return;
        }

        Transform uiElement = GameManager.instance.GetSelectedUIElement();

        // For an occupied slot, clicking it again when it is already selected clears the
        // selection. If another occupied slot is selected, the two are swapped and the selection
        // is cleared. Otherwise, with nothing selected or an empty slot selected, this slot
        // becomes selected and its upgrade option is shown.
        if (isOccupied)
        {
            if (uiElement == transform)
            {
                gameManager.SetSelectUIElement(null);
            }
            else if (uiElement != null && uiElement.GetComponent<UISlotClickEvent>().isOccupied)
            {
                gameManager.SwapUnitSlot(gameManager.GetSelectedUIElement(), transform);
                gameManager.SetSelectUIElement(null);
            }
            else
            {
                gameManager.SetSelectUIElement(transform);
                uiManager.Animate(GetComponent<Button>(), transform.parent, 1.25f, 3f, UIEvent.UnitSelect, transform);
                uiManager.ShowUpgradeUnitOption(slotIndex);
            }                
        }
        else
        {
            // An empty slot never swaps: a second click deselects it, and any other state selects
            // this slot and shows the buy option for its index.
            if (uiElement == transform)
            {
                gameManager.SetSelectUIElement(null);
            }
            else
            {
                gameManager.SetSelectUIElement(transform);
                uiManager.Animate(GetComponent<Button>(), transform.parent, 1.25f, 3f, UIEvent.BuyUnit, transform);
                uiManager.ShowBuyUnitOption(slotIndex);
            }  
        }
    }
    #endregion
}
