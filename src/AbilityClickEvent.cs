/*
 * Runs the button for one ability. It shows the ability's name, its remaining count and a charge
 * fill, and copies every count change into the PlayerData entries that share the same name. The
 * button is enabled only when the ability has charges left and is not charging. A click toggles
 * whether this transform is the GameManager's selected UI element, and selecting it also asks
 * UIManager to play the click animation. Initialize applies AbilitySize to the modifier and pushes
 * TotalAmount through the AbilityAmount setter, so the labels and button state match the
 * serialized values.
 */
using Assets.OffenseTD.Core.Managers;
using UnityEngine;
using UnityEngine.UI;

public class AbilityClickEvent : UIClickEvent
{
    [Header("UI Display")]
    public string
        AbilityName = "NAME";

    public Text
        AbilityLabel,
        AmountLabel;

    public Button
        AbilityButton;

    public Image
        AbilityIcon,
        AbilityCharge;

    public float
        ClickScale = 1.5f;

    [Header("Values")]
    public int
        TotalAmount = 0;

    public float
        Cooldown = 1,
        AbilitySize = 10;

    [Header("Modifiers")]
    public AbilityAttribute
    AbilityAttribute;

    private GameManager gameManager;

    public int AbilityAmount
    {
        get { return TotalAmount; }
        // Every PlayerData ability whose Name equals AbilityName gets the new value, so duplicate
        // names all change together. If no name matches, only the local count and label change.
        set
        {
            TotalAmount = value;
            foreach (var item in PlayerData.Data.Abilities)
            {
                if (item.Name == AbilityName)
                {
                    item.Amount = value;
                }
            }
            AmountLabel.text = TotalAmount.ToString();
            VerifyInteractable();
        }
    }

    public void Initialize()
    {
        AbilityLabel.text = AbilityName;
        AbilityCharge.fillAmount = 0;
        AbilityAttribute.AbilitySize = new Vector2(AbilitySize, AbilitySize);
        AbilityAmount = TotalAmount;
    }

    void Start()
    {
        gameManager = GameManager.instance;
    }

    /// <summary>
    /// A fill above zero disables the button whatever the count is. With no charge left, the count
    /// decides: TotalAmount 0 disables the button and 3 enables it.
    /// </summary>
    public void VerifyInteractable()
    {
        if (AbilityCharge.fillAmount > 0)
        {
            AbilityButton.interactable = false;
        }
        else
        {
            AbilityButton.interactable = TotalAmount <= 0 ? false : true;
        }
    }

    public override void OnClick()
    {
        // Clicking the element that is already selected clears the selection instead of
        // reselecting it. gameManager is only assigned in Start, so a click before Start has run
        // has no manager to use.
        if (gameManager.GetSelectedUIElement() == transform)
        {
            gameManager.SetSelectUIElement(null);
        }
        else
        {
            gameManager.SetSelectUIElement(transform);
            UIManager.instance.Animate(AbilityButton, this.transform, ClickScale, 5, UIEvent.Ability, transform);
        }
    }
}
