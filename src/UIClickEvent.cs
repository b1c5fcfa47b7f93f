/*
 * Routes a clicked or slid UI control to the action named by its inspector-set ClickEvent. Most
 * click cases only forward to UIManager's RefreshUI along with the UISwitch display, either as the
 * UIEvent itself or translated to a GameMode. A few cases act directly: they record the unit to
 * buy, load scenes, reset time scale or clear cash. The UIManager reference is cached in Start, so
 * OnClick and RefreshUI need Start to have run first. Sliders reuse the same ClickEvent field
 * through OnSlide.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Assets.OffenseTD.Core.Managers;

public class UIClickEvent : MonoBehaviour
{
    /// <summary>
    /// Chosen per control in the inspector; the one value selects the branch in both OnClick and
    /// OnSlide.
    /// </summary>
    public UIEvent ClickEvent;

    [Header("UI Switching")]
    public UIDisplay UISwitch;
    
    #region Private Variables
    private UIManager uiManager;
    #endregion

    #region Event Functions
    void Start()
    {
        // Cached once here; both RefreshUI overloads go through this reference rather than
        // UIManager.instance.
        uiManager = UIManager.instance;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Check to see wich button is clicked and refresh UI accordingly
    /// </summary>
    public virtual void OnClick()
    {
        // Tactic, UnitSelect, Option, Log, LevelCompleted and LevelFailed go through the GameMode
        // overload rather than passing the UIEvent along; Option and Log both become Pause,
        // LevelCompleted becomes Win and LevelFailed becomes Lose.
        switch (ClickEvent)
        {
            case UIEvent.Ability:
                RefreshUI(UIEvent.Ability);
                break;

            case UIEvent.Tactic:
                RefreshUI(GameMode.Tactic);
                break;

            case UIEvent.UnitSelect:
                RefreshUI(GameMode.UnitSelect);
                break;

            case UIEvent.FastFoward:
                RefreshUI(UIEvent.FastFoward);
                break;

            case UIEvent.Option:
                RefreshUI(GameMode.Pause);
                break;

            case UIEvent.SellUnit:
                RefreshUI(UIEvent.SellUnit);
                break;

            case UIEvent.UpgradeUnit:
                RefreshUI(UIEvent.UpgradeUnit);
                break;

            case UIEvent.BuyUnit:
                // The purchase target comes from the Unit on the PrimaryObject of this control's
                // StandardUI, and it is stored in GameManager before the refresh runs.
                GameManager.instance.UnitToPurchase = transform.GetComponent<StandardUI>().PrimaryObject.GetComponent<Unit>();
                RefreshUI(UIEvent.BuyUnit);
                break;

            case UIEvent.LevelCompleted:
                RefreshUI(GameMode.Win);
                break;

            case UIEvent.LevelFailed:
                RefreshUI(GameMode.Lose);
                break;

            case UIEvent.Log:
                RefreshUI(GameMode.Pause);
                break;

            case UIEvent.LoadNextLevel:
                // Branches on Global.currentMode: Win advances to NextLevelScene, Lose retries by
                // reloading the active scene by name, and any other mode only logs a warning and
                // loads nothing.
                if (Global.currentMode == GameMode.Win)
                {
                    // An empty NextLevelScene means no next level is configured, so only a warning
                    // is logged.
                    if (GameManager.instance.NextLevelScene != string.Empty)
                    {
                        LoadingScreenManager.LoadScene(GameManager.instance.NextLevelScene);
                    }
                    else
                    {
                        Debug.LogWarning("Next Level is not set up.");
                    }
                }
                else if (Global.currentMode == GameMode.Lose)
                {
                    LoadingScreenManager.LoadScene(SceneManager.GetActiveScene().name);
                }
                else
                {
                    Debug.LogWarning("Invalid completed Game Mode");
                }
                break;

            case UIEvent.ReturnToMenu:
                // Time.timeScale is global and persists across scene loads, so it is set back to
                // normal speed before leaving the level.
                Time.timeScale = 1;
                LoadingScreenManager.LoadScene("MainMenu");
                break;

            case UIEvent.LevelSelect:
                Time.timeScale = 1;
                // Unlike ReturnToMenu, this also zeroes the CashTaken value on PlayerCash.GameCash
                // before loading the hub.
                PlayerCash.GameCash.CashTaken = 0;
                LoadingScreenManager.LoadScene("Hub");
                break;

            case UIEvent.Shop:
                RefreshUI(UIEvent.Shop);
                break;

            case UIEvent.Help:
                RefreshUI(UIEvent.Help);
                break;

            case UIEvent.IAP:
                RefreshUI(UIEvent.IAP);
                break;

            case UIEvent.CreditShop:
                RefreshUI(UIEvent.CreditShop);
                break;

            case UIEvent.CrystalShop:
                RefreshUI(UIEvent.CrystalShop);
                break;

            case UIEvent.PreShopSelect:
                RefreshUI(UIEvent.PreShopSelect);
                break;
                
            default:
                Debug.LogWarning("Unrecognized UI Click Event");
                break;
        }
    }

    /// <summary>
    /// Check to see which slider is changed and make changes
    /// </summary>
    /// <param name="value"></param>
    public void OnSlide(float value)
    {
        // Only Volume is handled; the slider value goes straight to AudioManager.SetVolume, and
        // any other ClickEvent logs a warning.
        switch (ClickEvent)
        {
            case UIEvent.Volume:
                AudioManager.instance.SetVolume(value);
                break;

            default:
                Debug.LogWarning("Unrecognized UI Slide Event");
                break;
        }
    }
    /// <summary>
    /// Refresh UI and track state
    /// </summary>
    /// <param name="uiEvent"></param>
    public void RefreshUI(UIEvent uiEvent){
        uiManager.RefreshUI(UISwitch, uiEvent);
    }
    /// <summary>
    /// Refresh UI via GameMode
    /// </summary>
    /// <param name="gameMode"></param>
    public void RefreshUI(GameMode gameMode)
    {
        uiManager.RefreshUI(UISwitch, gameMode);
    }
    #endregion
}
