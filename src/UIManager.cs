/*
 * Drives the level HUD and the main-menu shop from one component, reached through the static
 * instance set in Awake. Awake collapses panels and records their open sizes, and Start caches the
 * other managers' instances. Initialize then wires the slot buttons, abilities and in-level unit
 * shop, so calls that read those tables must come after it. RefreshUI is the hub: it flips a
 * per-mode open flag, pushes or pops the game mode stack, and shows or hides element lists by
 * slide, fade or instant switch. Slide, fade and resize coroutines share the inTransition flag,
 * which RefreshUI reads to drop switches while one runs; ability effects, cooldowns, the result
 * count-up, typed dialogue and shop purchases stored in PlayerPrefs and PlayerData run on this
 * same object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Assets.OffenseTD.Core.Ads;
using Assets.OffenseTD.Core.Gameplay;
using Assets.OffenseTD.Core.Managers;
using Assets.OffenseTD.Core.UI;

public class UIManager : MonoBehaviour
{
	#region Variables

	[Header("Camera")]
	public Camera MainCamera;
	public Camera HUDCamera;
	/// <summary>
	/// Each entry into tactical mode adds this again from the camera's current height; nothing in
	/// this class lowers the camera on exit. With the defaults, 10 at speed 50, the climb takes
	/// about 0.2 seconds.
	/// </summary>
	[Tooltip("Amount of height to add when entering tactical mode")]
	public float CameraTacticHeight = 10f;
	[Tooltip("Speed when increasing the tactical height")]
	public float CameraTacticSpeed = 50f;
	public Color CameraTacticBGColor = Color.black;

	[Header("Sound")]
	public AudioClip GUIClickSFX;

	[Header("Canvas")]
	public Canvas OverlayCanvas;
	public Canvas HUDCanvas;
	/// <summary>
	/// Divisor of the screen height giving the pixel lift PlaceUnitBar adds above a unit: on a
	/// 1080-pixel screen the default 12 gives 90 pixels.
	/// </summary>
	public float UIBarPositionRatio = 12f;

	[Header("HUD")]
	public float OffsetUIAmount = 30f;
	
	[Header("HUD Status")]
	public Text ScoreTextValue;
	public Text CashTextValue;
	public GameObject GamePointsR;

	/// <summary>
	/// When set, entering tactical mode also fades in the objective message for the default five
	/// seconds.
	/// </summary>
	public bool ShowObjectiveInTactic = true;
	public GameObject UnitSelectionR;
	public GameObject UnitOptionR;
	public GameObject AbilitySetR;
	/// <summary>
	/// Seconds between characters in the dialogue typewriter; at 0.045 a 20-character line takes
	/// about 0.9 seconds before EndTextDelay starts.
	/// </summary>
	public float TextDisplaySpeed = 0.045f;
	public float EndTextDelay = 1.5f;
	public float EndDialogueDelay = 3f;
	/// <summary>
	/// Target alpha and speed for blur fades in RefreshUI; ShowCompletedScreenRoutine overwrites
	/// both with the end-game values, so every later blur fade in the scene uses those.
	/// </summary>
	public float BlurOpacity = 0.7f;
	public float BlurSpeed = 5f;
	public float BlurOpacityEndGame = 0.8f;
	public float BlurSpeedEndGame = 2f;
	public GameObject OptionScreenR;
	public GameObject FastFowardR;
	public GameObject TacticR;
	public GameObject UnitR;

    public GameObject BlueprintFoundHolder;
    public GameObject BlueprintFound;

    [Header("Main Menu HUD")]
    public GameObject ShopC;
	public GameObject ShopR;
	public GameObject ShopDetailR;
	public GameObject InventoryR;
	public GameObject LevelR;
	public Image ShopImage;
	[HideInInspector]
	public Transform SelectedShopSlot;
	/// <summary>
	/// Spinning preview copy made by ShowShopUnitDetails; the buy, unlock and select methods read
	/// its Unit component, so a preview must exist before they are called.
	/// </summary>
	public GameObject SelectedShopUnit;

	[Header("Result Screen")]
	public CanvasGroup ResultScreenR;
	/// <summary>
	/// Its ClickEvent is set to LevelCompleted or LevelFailed and fired once when the result screen
	/// opens.
	/// </summary>
	public UIClickEvent completedEvent;
	/// <summary>
	/// Medal sprites read by index: 0 for bronze, 1 for silver, 2 for gold, so at least three are
	/// needed.
	/// </summary>
	public Sprite[] StarAchieved;

	[Header("Message")]
	public CanvasGroup MessageR;

	[Header("Dialogue")]
	public CanvasGroup DialogueBoxR;
	public DialogueBox DialogueScript;

	[Header("Background Blur")]
	public CanvasGroup BackgroundBlurR;

	[Header("Unit UI Slot")]
	public StandardUI[] UnitUISlot;
	public Color HealthyColor = Color.green;
	public Color UnHealthyColor = Color.red;
	public Color ShieldColor = Color.yellow;

	[Header("Unit Status")]
	public Transform UnitStat;

	[Header("Stat Colors")]
	public Color PositiveStatColor;
	public Color RegularStatColor;
	public Color NegativeStatColor;

	[Header("Indicator")]
	public Transform Indicator;

	[HideInInspector]
	public Vector2 unitOptionOpenSize, unitOptionClosedSize, unitShopSlotOpenSize, unitOShopSlotClosedSize;

	// Ability //
	private Dictionary<ActiveAbility, AbilityAttribute> activeAbilityAttribute = new Dictionary<ActiveAbility, AbilityAttribute>();
	private Dictionary<AbilityAttribute, AbilityClickEvent> abilityRootUI = new Dictionary<AbilityAttribute, AbilityClickEvent>();
	[Header("Active Ability")]
	[Tooltip("Amount of space [m] between ground and active ability. (To prevent the ability from appearing inside the ground)")]
	public float AbilityElevation = 0.05f;

	/// <summary>
	/// Tint given to a filled unit slot icon; a unit without an icon gets a transparent image
	/// instead.
	/// </summary>
	private Color iconColor = new Color(0.53f, 0.86f, 1f, 1f);

	// Private variables //
	private HashSet<GameObject> activatedUI = new HashSet<GameObject>();
	private HashSet<GameObject> deactivatedUI = new HashSet<GameObject>();
	/// <summary>
	/// Open flag per GameMode, indexed by the enum's integer value and sized in Awake to the enum's
	/// name count.
	/// </summary>
	private bool[] uiActive;
	/// <summary>
	/// In-level shop buttons built by SetupUnitShop, in reverse order of the filtered unit list.
	/// </summary>
	private Transform[] availableUnitPurchase;
	private Color defaultCameraBGColor;
	/// <summary>
	/// Set by a running slide, blocking fade or resize and cleared by whichever of them finishes;
	/// while set, RefreshUI ignores every switch except Win and Lose.
	/// </summary>
	private bool inTransition;
	public bool InTransition
	{
		get{ return inTransition; }
	}

	private CameraFollow cameraFollow;
	private GameManager gameManager;
	private PathManager pathManager;
	private PoolManager poolManager;

	public delegate void UpdateUI();
	public UpdateUI updateUI;

	/// <summary>
	/// Assigned in Awake, so the most recently awakened UIManager is the one reached through it.
	/// </summary>
	public static UIManager instance;
	/// <summary>
	/// Holds the enumerator of the dialogue last started by ReadDialogueBox.
	/// </summary>
	public System.Collections.IEnumerator DialogueBox;

	#endregion

	private void Awake()
	{
		instance = this;

		if (MainCamera == null)
		{
			// Falls back to Camera.main; the background color read next is the one tactical mode
			// restores on exit.
			MainCamera = Camera.main;
		}
		if (MainCamera != null)
		{
			defaultCameraBGColor = MainCamera.backgroundColor;
		}

		// Canvases that already have a camera keep it; only empty slots get the main or HUD
		// camera.
		if (OverlayCanvas != null && OverlayCanvas.worldCamera == null && MainCamera != null)
		{
			OverlayCanvas.worldCamera = MainCamera;
		}
		if (HUDCanvas != null && HUDCanvas.worldCamera == null && HUDCamera != null)
		{
			HUDCanvas.worldCamera = HUDCamera;
		}

		// The blur starts hidden and transparent, so the first fade in RefreshUI starts from alpha
		// 0.
		if (BackgroundBlurR != null)
		{
			BackgroundBlurR.alpha = 0f;
			BackgroundBlurR.gameObject.SetActive(false);
		}
		// Collapse the unit option panel to zero height, keeping its authored size as the open
		// size. Example: an authored 400 by 250 panel opens to 400 by 250 and closes to 400 by 0.
		if (UnitOptionR != null)
		{
			RectTransform option = UnitOptionR.GetComponent<RectTransform>();
			Vector2 rectSize = option.sizeDelta;
			unitOptionOpenSize = rectSize;
			rectSize.y = 0f;
			unitOptionClosedSize = rectSize;
			option.sizeDelta = rectSize;
		}
		// Same collapse for the shop detail panel, which also stays inactive until
		// ShowShopUnitDetails opens it.
		if (ShopDetailR != null)
		{
			RectTransform option = ShopDetailR.GetComponent<RectTransform>();
			Vector2 rectSize = option.sizeDelta;
			unitShopSlotOpenSize = rectSize;
			rectSize.y = 0f;
			unitOShopSlotClosedSize = rectSize;
			option.sizeDelta = rectSize;
			ShopDetailR.SetActive(false);
		}
		// Only direct children of the HUD canvas are visited; each one that slides in from a
		// direction is first moved through its own Reposition by OffsetUIAmount.
		if (HUDCanvas != null)
		{
			foreach (Transform child in HUDCanvas.transform)
			{
				StandardUI ui = child.GetComponent<StandardUI>();
				if (ui != null && ui.DisabledDirection != UITransitionDirection.Default)
				{
					ui.Reposition(OffsetUIAmount);
				}
			}
		}

		if (ResultScreenR != null)
		{
			ResultScreenR.alpha = 0f;
			ResultScreenR.gameObject.SetActive(false);
		}
		if (DialogueBoxR != null)
		{
			DialogueBoxR.alpha = 0f;
			DialogueBoxR.gameObject.SetActive(false);
		}

		// One flag per GameMode name; RefreshUI indexes it with the mode cast to int.
		uiActive = new bool[System.Enum.GetNames(typeof(GameMode)).Length];
	}

	/// <summary>
	/// Level setup: clears the message box, numbers the slot buttons, then builds the ability bar
	/// and the in-level unit shop from the given settings. ShowBuyUnitOption and ActivateAbility
	/// depend on the tables built here.
	/// </summary>
	public void Initialize(GameSettings gameSettings, string objectiveText)
	{
		if (MessageR != null)
		{
			MessageR.GetComponent<StandardUI>().PrimaryText.text = string.Empty;
			MessageR.GetComponent<StandardUI>().SecondaryText.text = string.Empty;

			MessageR.alpha = 0f;
			MessageR.gameObject.SetActive(false);
		}

		for (int i = 0; i < UnitUISlot.Length; i++)
		{
			// Each slot has two buttons, each told its slot index and whether it is the first
			// (true) or second (false) button.
			UnitUISlot[i].AltButtons[0].GetComponent<UISlotClickEvent>().Initialize(i, true);
			UnitUISlot[i].AltButtons[1].GetComponent<UISlotClickEvent>().Initialize(i, false);
		}

		// Ability status is checked before SetupAbility reads the settings' ability list.
		PlayerCash.GameCash.CheckAbilityStatus();
		SetupAbility(gameSettings);
		SetupUnitShop(gameSettings);
	}

	/// <summary>
	/// Runs after every Awake in the scene, so the managers' static instances read here have had
	/// their chance to be set. The tactical and result paths of RefreshUI use these cached
	/// references.
	/// </summary>
	private void Start()
	{
		cameraFollow = CameraFollow.instance;
		gameManager = GameManager.instance;
		pathManager = PathManager.instance;
		poolManager = PoolManager.instance;

		if (UnitStat != null)
		{
			UnitStat.gameObject.SetActive(false);
		}

		if (Indicator != null)
		{
			Indicator.gameObject.SetActive(false);
		}

		// The main shop is built only when a GameSettingsMenu with settings sits on this object.
		if (ShopR != null && GetComponent<GameSettingsMenu>() != null && GetComponent<GameSettingsMenu>().gameSettings != null)
		{
			SetupMainShop(GetComponent<GameSettingsMenu>().gameSettings);
		}

		// Sets FirstTwo once the unlocked level reaches 2; nothing here clears it.
		if (PlayerData.Data.CurrentUnlockedLevel >= 2)
		{
			PlayerData.Data.FirstTwo = true;
		}

        PlayerCash.GameCash.CheckMission();
	}

	/// <summary>
	/// Loads the named scene through LoadingScreenManager.
	/// </summary>
	public void MethodOne(string level)
	{
		LoadingScreenManager.LoadScene(level);
	}

	/// <summary>
	/// Builds one in-level shop button per deployable unit. A unit qualifies if its level is the
	/// one saved under its category's Selected key, or if nothing is saved for that category (-1)
	/// and it is default-available with its blueprint acquired, so a saved choice takes the place
	/// of that category's default units.
	/// </summary>
	private void SetupUnitShop(GameSettings gameSettings)
	{
		// The template button is the PrimaryObject of the unit selection panel inside UnitOptionR;
		// clones are made beside it and it is hidden at the end.
		Transform shopParent = UnitOptionR.GetComponent<StandardUI>().SecondaryObject.GetComponent<StandardUI>().PrimaryObject.transform;

		// filter all available unit
		List<int> unitIndices = new List<int>();
		for (int i = 0; i < gameSettings.Units.Length; i++)
		{
			if (gameSettings.Units[i].UnitLevel == PlayerPrefs.GetInt(gameSettings.Units[i].UnitCategory + "Selected", -1) ||
			    (gameSettings.Units[i].DefaultAvailable && gameSettings.Units[i].BlueprintAcquired && PlayerPrefs.GetInt(gameSettings.Units[i].UnitCategory + "Selected", -1) == -1))
			{
				unitIndices.Add(i);
			}
		}

		// duplicate shop item model
		availableUnitPurchase = new Transform[unitIndices.Count];
		// i fills the array forward while index walks the filtered list backward. Example:
		// filtered indices 2, 5, 7 give buttons for units 7, 5 and 2 in that order.
		for (int i = 0, index = availableUnitPurchase.Length - 1; i < availableUnitPurchase.Length; i++, index--)
		{
			availableUnitPurchase[i] = CreateUnitOptionItem(shopParent);
			StandardUI unitOptionItemUI = availableUnitPurchase[i].GetComponent<StandardUI>();

			// PrimaryObject keeps the unit prefab so ShowBuyUnitOption can read its price.
			unitOptionItemUI.PrimaryObject = gameSettings.Units[unitIndices[index]].gameObject;
			unitOptionItemUI.PrimaryImage.sprite = gameSettings.Units[unitIndices[index]].Icon;
			unitOptionItemUI.PrimaryText.text = gameSettings.Units[unitIndices[index]].Name;
			unitOptionItemUI.SecondaryText.text = string.Format("{0}$", gameSettings.Units[unitIndices[index]].Price);

			List<float> stat = gameSettings.Units[unitIndices[index]].GetRegularStat();
			// AltText needs at least as many entries as GetRegularStat returns.
			for (int j = 0; j < stat.Count; j++)
			{
				unitOptionItemUI.AltText[j].text = stat[j].ToString();
			}
		}

		// Hiding the template only after all clones are made leaves each clone with the active
		// state the template had when it was copied.
		shopParent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Menu shop: one clone of the slot template per unit in settings, each holding the unit's
	/// prefab and icon, with the template hidden afterwards. Nothing is filtered here; lock and
	/// purchase state is worked out per click in ShowShopUnitDetails.
	/// </summary>
	private void SetupMainShop(GameSettings gameSettings)
	{
		for (int i = 0; i < gameSettings.Units.Length; i++)
		{
			StandardUI shopItem = CreateUnitOptionItem(ShopR.GetComponent<StandardUI>().SecondaryObject.transform).GetComponent<StandardUI>();
			shopItem.PrimaryImage.sprite = gameSettings.Units[i].Icon;
			shopItem.PrimaryObject = gameSettings.Units[i].gameObject;
		}

		ShopR.GetComponent<StandardUI>().SecondaryObject.SetActive(false);
	}

	/// <summary>
	/// UnitStat routine is responsible on creating a new UnitStat based on existing UnitStat
	/// in the overlay UI Canvas, and returns it
	/// </summary>
	/// <returns>Created unit stat UI</returns>
	public StandardUI CreateUnitStat()
	{
		// The template is hidden in Start, so the copy is activated explicitly; it shares the
		// template's parent, rotation and scale.
		StandardUI createdUnitStat = Instantiate(UnitStat).GetComponent<StandardUI>();

        createdUnitStat.transform.rotation = UnitStat.rotation;
        createdUnitStat.transform.SetParent(UnitStat.transform.parent);

        createdUnitStat.transform.localScale = UnitStat.localScale;
		createdUnitStat.gameObject.SetActive(true);

		return createdUnitStat;
	}

	/// <summary>
	/// CreateIndicator takes target vector, indicator color, and active state as the arguments. In which
	/// it will create a new indicator UI and assign it to the target transform. Indicator will only show
	/// when it's not in-screen.
	/// </summary>
	/// <param name="target">Target to be attached with indicator UI</param>
	/// <param name="color">Indicator color</param>
	/// <param name="active">Indicato active state</param>
	/// <returns>Created indicator UI</returns>
	public StandardUI CreateIndicator(Transform target, Color color, bool active)
	{
		StandardUI createdIndicator = Instantiate(Indicator).GetComponent<StandardUI>();

		createdIndicator.PrimaryImage.color = color;
		createdIndicator.transform.rotation = Indicator.rotation;

        createdIndicator.transform.SetParent(Indicator.transform.parent);
        createdIndicator.transform.localScale = Indicator.localScale;

		// The target reaches the Indicator component before the requested active state is applied.
		createdIndicator.GetComponent<Indicator>().Initialize(target);
		createdIndicator.gameObject.SetActive(active);

		return createdIndicator;
	}
	
	public void PlaceUnitBar(Vector3 UnitPos, Transform UnitBar)
	{
		// Screen.height is an int but the divisor is a float, so the lift is not truncated: 1000 /
		// 12 gives about 83.3 pixels.
		Vector3 screenPos = MainCamera.WorldToScreenPoint(UnitPos);
		UnitBar.position = screenPos + new Vector3(0f, Screen.height / UIBarPositionRatio, 0f);
	}

	public void PlaceIndicator(Vector3 Position, Transform IndicatorUI)
	{
		// The z of the screen point is the distance from the camera and is kept in the assigned
		// position.
		Vector3 screenPos = MainCamera.WorldToScreenPoint(Position);
		IndicatorUI.position = screenPos;
	}

	/// <summary>
	/// A single message box serves every call, so a second call overwrites the text of one still
	/// showing.
	/// </summary>
	public void ShowMessage(string header, string message, int duration = 5)
	{
		StartCoroutine(ShowMessageRoutine(header, message, duration));
	}

	private System.Collections.IEnumerator ShowMessageRoutine(string header, string message, int duration)
	{
		StandardUI messageUI = MessageR.GetComponent<StandardUI>();
		messageUI.PrimaryText.text = header;
		messageUI.SecondaryText.text = message;

		// Speed 3 on unscaled time fades in over about a third of a second. The hold that follows
		// uses WaitForSeconds, which counts scaled time, so with the time scale at 0 the message
		// stays up until play resumes.
		AlphaTransition(MessageR, 1f, 3f);

		yield return new WaitForSeconds(duration);

		AlphaTransition(MessageR, 0f, 3f);
	}

	public void SetScore(int amount)
	{
		ScoreTextValue.text = amount.ToString();
	}

	public void SetCash(int amount)
	{
		CashTextValue.text = string.Format("{0}$", amount);
	}

	/// <summary>
	/// Pairs ability buttons with the level's abilities by index up to the shorter list; buttons
	/// beyond it are hidden. Starting amounts apply only where GameManager has an entry at that
	/// index. Dictionary.Add throws on a repeated key, so each ability needs its own attribute and
	/// active-ability component.
	/// </summary>
	private void SetupAbility(GameSettings gameSettings)
	{
		Button[] abilityButtons = AbilitySetR.GetComponent<StandardUI>().AltButtons;
		Ability[] abilities = gameSettings.Abilities;

		int i;
		AbilityClickEvent abilityButton;

		// Default abilities
		for (i = 0; i < abilityButtons.Length && i < abilities.Length; i++)
		{
			abilityButton = abilityButtons[i].GetComponent<AbilityClickEvent>();
			abilityButton.AbilityName = abilities[i].AbilityName;
			abilityButton.AbilityIcon.sprite = abilities[i].AbilityIcon;

			if (i < GameManager.instance.StartingAbilityAmount.Length)
			{
				abilityButton.TotalAmount = GameManager.instance.StartingAbilityAmount[i];
			}
			
			abilityButton.Cooldown = abilities[i].Cooldown;
			abilityButton.AbilitySize = abilities[i].AbilitySize;

			abilityButton.AbilityAttribute = abilities[i].AbilityAttribute;
			abilityRootUI.Add(abilityButton.AbilityAttribute, abilityButton);
			activeAbilityAttribute.Add(abilityButton.AbilityAttribute.ActiveAbilityUI.GetComponent<ActiveAbility>(), abilityButton.AbilityAttribute);

			// Called only after every field above is assigned for this button.
			abilityButton.Initialize();
		}

		// else
		for (; i < abilityButtons.Length; i++)
		{
			abilityButtons[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the collectable object configured for the ability behind an active effect, or null
	/// for an effect SetupAbility never registered.
	/// </summary>
	public GameObject GetCollectableAbility(ActiveAbility activeAbility)
	{
		if (activeAbilityAttribute.ContainsKey(activeAbility))
		{
			return activeAbilityAttribute[activeAbility].AbilityCollectable;
		}
		return null;
	}

	/// <summary>
	/// Adds one use to the button of the ability the effect belongs to; unregistered effects are
	/// ignored.
	/// </summary>
	public void CollectAbility(ActiveAbility activeUI)
	{
		if (activeAbilityAttribute.ContainsKey(activeUI))
		{
			if (abilityRootUI.ContainsKey(activeAbilityAttribute[activeUI]))
			{
				abilityRootUI[activeAbilityAttribute[activeUI]].AbilityAmount++;
			}
		}
	}

	/// <summary>
	/// Spends one use, fills the charge overlay and disables the button, then runs the effect and
	/// the cooldown side by side. The attribute must have been registered by SetupAbility, or the
	/// dictionary indexer throws.
	/// </summary>
	public void ActivateAbility(Transform abilityUI, AbilityAttribute abilityAttribute)
	{
		abilityRootUI[abilityAttribute].AbilityAmount--;
		abilityRootUI[abilityAttribute].AbilityCharge.fillAmount = 1f;
		abilityRootUI[abilityAttribute].AbilityButton.interactable = false;

		StartCoroutine(TransitionAbility(abilityUI, abilityAttribute));
		StartCoroutine(AbilityCooldown(abilityRootUI[abilityAttribute]));
	}

	/// <summary>
	/// Drives one placed ability effect: it grows, drains its timer over the attribute's Duration,
	/// shrinks, waits for its particles to die and returns to the pool. Every loop waits while the
	/// game is not in Play, so pauses and other modes freeze the effect.
	/// </summary>
	private System.Collections.IEnumerator TransitionAbility(Transform abilityUI, AbilityAttribute abilityAttribute)
	{
		ActiveAbility ui = abilityUI.GetComponent<ActiveAbility>();

		ParticleSystem abilityField = null;
		if (ui.PrimaryObject != null && ui.PrimaryObject.GetComponent<ParticleSystem>() != null)
		{
			abilityField = ui.PrimaryObject.GetComponent<ParticleSystem>();
			var emission = abilityField.emission;
			emission.enabled = true;
		}

		// Initialize returns the trigger collider; it starts at radius 0 and follows half the
		// effect's visual height while it grows.
		SphereCollider spCol = ui.Initialize(abilityAttribute);
		spCol.radius = 0f;
		spCol.enabled = true;

		RectTransform rectT = abilityUI.GetComponent<RectTransform>();
		rectT.sizeDelta = Vector2.zero;

		float sizeTransition = 0f;
		float fillTransition = 0f;
		// Fill falls by this fraction per second: a Duration of 4 gives 0.25 per second, so the
		// timer empties in about four seconds.
		float relativeDuration = 1f / abilityAttribute.Duration;

		while (fillTransition <= 1f)
		{
			while (Global.currentMode != GameMode.Play)
			{
				yield return null;
			}

			if (sizeTransition <= 1f)
			{
				// Lerping from the current size with a t that rises 2 per second eases out and
				// reaches full size in about half a second; growth stops once t passes 1.
				rectT.sizeDelta = Vector2.Lerp(rectT.sizeDelta, abilityAttribute.AbilitySize, sizeTransition += 2f * Time.deltaTime);

				spCol.radius = rectT.sizeDelta.y / 2f;
			}
			ui.PrimaryImage.fillAmount = Mathf.Lerp(1f, 0f, fillTransition += relativeDuration * Time.deltaTime);

			// Emission stops once 85% of the duration has passed; particles already emitted live
			// on.
			if (fillTransition > 0.85f && abilityField != null)
			{
				var emission = abilityField.emission;
				emission.enabled = false;
			}

			yield return null;
		}

		// The collider is turned off and its units released before the shrink, so the effect stops
		// acting while it is still visible.
		spCol.enabled = false;
		ui.RemoveAllUnit();

		while (sizeTransition >= 0f)
		{
			while (Global.currentMode != GameMode.Play)
			{
				yield return null;
			}

			// sizeTransition starts where growth left it, at most just above 1, and falls 2 per
			// second; Lerp clamps t, so the effect holds full size until t drops below 1 and
			// reaches zero about half a second later.
			rectT.sizeDelta = Vector2.Lerp(Vector2.zero, abilityAttribute.AbilitySize, sizeTransition -= 2f * Time.deltaTime);
			yield return null;
		}

		if (abilityField != null)
		{
			// With a particle effect, the pooled object is held back until its last particle is
			// gone.
			while (abilityField.particleCount != 0)
			{
				yield return null;
			}
		}

		poolManager.Despawn(abilityUI, false);
	}

	/// <summary>
	/// Drains the charge overlay from 1 at 1/Cooldown per second while in Play; a Cooldown of 10
	/// drains 0.1 per second. Image.fillAmount is clamped to 0..1, so the loop ends on reaching 0,
	/// and VerifyInteractable then decides whether the button comes back.
	/// </summary>
	private System.Collections.IEnumerator AbilityCooldown(AbilityClickEvent abilityRoot)
	{
		float relativeDuration = 1f / abilityRoot.Cooldown;

		while (abilityRoot.AbilityCharge.fillAmount > 0f)
		{
			while (Global.currentMode != GameMode.Play)
			{
				yield return null;
			}

			abilityRoot.AbilityCharge.fillAmount -= relativeDuration * Time.deltaTime;

			yield return null;
		}

		abilityRoot.VerifyInteractable();
	}

	/// <summary>
	/// Event switch passed with GameMode.Default; the menu events among them still flip the flag at
	/// Default's index.
	/// </summary>
	public void RefreshUI(UIDisplay uiDisplaySwitch, UIEvent uiEvent)
	{
		RefreshUI(uiDisplaySwitch, uiEvent, GameMode.Default);
	}

	/// <summary>
	/// Mode switch with no event.
	/// </summary>
	public void RefreshUI(UIDisplay uiDisplaySwitch, GameMode gameMode)
	{
		RefreshUI(uiDisplaySwitch, UIEvent.Default, gameMode);
	}

	/// <summary>
	/// Every UI switch but the level's end (Win, Lose) is dropped while a slide, fade or resize is
	/// running, because inTransition is still set; the click sound is not played either.
	/// </summary>
	public void RefreshUI(UIDisplay uiDisplaySwitch, UIEvent uiEvent, GameMode gameMode)
	{
		if (inTransition && gameMode != GameMode.Win && gameMode != GameMode.Lose)
		{
			return;
		}

		bool enableSwitch = false;

		// The click sound plays for every accepted switch, including ones that only run an event
		// case below.
		if (GUIClickSFX != null)
		{
			AudioManager.instance.Play2DSoundFX(GUIClickSFX);
		}

		// A non-Default mode, or one of the listed menu events, toggles a panel set. When these
		// events come with GameMode.Default, as the event overload passes them, they all share the
		// flag at Default's index, so each such call flips it whichever event it is.
		if (gameMode != GameMode.Default || uiEvent == UIEvent.Shop || uiEvent == UIEvent.LevelSelect ||
            uiEvent == UIEvent.Help || uiEvent == UIEvent.IAP || uiEvent == UIEvent.CreditShop || uiEvent == UIEvent.CrystalShop || uiEvent == UIEvent.PreShopSelect)
		{
			GameObject[] activatedUI, deactivatedUI;
			UITransitionDirection[] enablingDirection, disablingDirection;

			// switch
			int modeIndex = (int)gameMode;
			// The flag flips on every call: the first call for a mode opens it and the next one
			// closes it.
			enableSwitch = !uiActive[modeIndex];
			uiActive[modeIndex] = enableSwitch;
			if (enableSwitch)
			{
				if (gameManager != null)
				{
					gameManager.PushModeStack(gameMode);
				}

				activatedUI = uiDisplaySwitch.EnableUI;
				deactivatedUI = uiDisplaySwitch.DisableUI;

				enablingDirection = uiDisplaySwitch.EnableDirection;
				disablingDirection = uiDisplaySwitch.DisableDirection;
			}
			else
			{
				// Closing swaps the lists and the directions, so what the opening showed is hidden
				// and what it hid is shown.
				if (gameManager != null)
				{
					gameManager.PopModeStack();
				}

				activatedUI = uiDisplaySwitch.DisableUI;
				deactivatedUI = uiDisplaySwitch.EnableUI;

				enablingDirection = uiDisplaySwitch.DisableDirection;
				disablingDirection = uiDisplaySwitch.EnableDirection;
			}

			// enable UI
			for (int i = 0; i < activatedUI.Length; i++)
			{
				if (activatedUI[i] != null && activatedUI[i].activeSelf)
				{
					this.activatedUI.Add(activatedUI[i]);
				}
				else if (this.deactivatedUI.Contains(activatedUI[i]))
				{
					this.deactivatedUI.Remove(activatedUI[i]);
				}
				else if (activatedUI[i] == BackgroundBlurR.gameObject)
				{
					AlphaTransition(BackgroundBlurR, BlurOpacity, BlurSpeed, true);
				}
				else if (activatedUI[i] != null)
				{
					// The direction list may be shorter than the element list; missing or Default
					// entries switch instantly.
					if (enablingDirection.Length >= i + 1 && enablingDirection[i] != UITransitionDirection.Default)
					{
						StartCoroutine(DirectionAnimate(activatedUI[i].transform, enablingDirection[i], true));
					}
					else
					{
						activatedUI[i].SetActive(true);
					}
				}
			}

			// disable UI
			for (int i = 0; i < deactivatedUI.Length; i++)
			{
				if (deactivatedUI[i] != null && !deactivatedUI[i].activeSelf)
				{
					this.deactivatedUI.Add(deactivatedUI[i]);
				}
				else if (this.activatedUI.Contains(deactivatedUI[i]))
				{
					this.activatedUI.Remove(deactivatedUI[i]);
				}
				else if (deactivatedUI[i] == BackgroundBlurR.gameObject)
				{
					AlphaTransition(BackgroundBlurR, 0f, BlurSpeed, true);
				}
				else if (deactivatedUI[i] != null)
				{
					if (disablingDirection.Length >= i + 1 && disablingDirection[i] != UITransitionDirection.Default)
					{
						StartCoroutine(DirectionAnimate(deactivatedUI[i].transform, disablingDirection[i], false));
					}
					else
					{
						deactivatedUI[i].SetActive(false);
					}
				}
			}

			// Any panel switch clears the selected element and turns fast-forward off if it was
			// on.
			if (gameManager != null)
			{
				gameManager.SetSelectUIElement(null);

				if (gameManager.FastFowardMode)
				{
					gameManager.ToggleFastFoward();
				}
			}
		}

		switch (gameMode)
		{
		case GameMode.Play:

			break;

		case GameMode.Pause:
			// Any nonzero time scale goes to 0 and 0 goes to 1, so pausing twice resumes at normal
			// speed.
			Time.timeScale = Time.timeScale == 0f ? 1 : 0;
			break;

		// onTactical fires on both entry and exit; the rest depends on which way the flag just
		// flipped.
		case GameMode.Tactic:
			gameManager.onTactical.Invoke();

			if (enableSwitch)
			{
				LowDeviceAssistant.instance.ReduceCullingLevels(true);

				if (gameManager.TacticalEnterSFX != null)
				{
					AudioManager.instance.Play2DSoundFX(gameManager.TacticalEnterSFX);
				}

                TargetIndicator.instance.ShowTarget(true);
                cameraFollow.dragMode = true;
				pathManager.NodeParent.SetActive(true);
				pathManager.Path.SetActive(false);
				// The tactical background color replaces the scene's; exit restores the one cached
				// in Awake.
				MainCamera.backgroundColor = CameraTacticBGColor;

				// The climb stops early if the mode leaves Tactic.
				StartCoroutine(TransitionCameraHeight());

				if (ShowObjectiveInTactic)
				{
					ShowMessage("Objective", gameManager.ObjectiveDescription);
				}
			}
			else
			{
				LowDeviceAssistant.instance.ReduceCullingLevels(false);

				if (gameManager.TacticalExitSFX != null)
				{
					AudioManager.instance.Play2DSoundFX(gameManager.TacticalExitSFX);
				}

                TargetIndicator.instance.ShowTarget(false);
                cameraFollow.dragMode = false;
				pathManager.NodeParent.SetActive(false);
				pathManager.Path.SetActive(true);
				MainCamera.backgroundColor = defaultCameraBGColor;
			}
			break;

		// Opening or closing unit selection redraws the slots from current unit state.
		case GameMode.UnitSelect:
			RefreshUnitUISlot();
			break;

		case GameMode.Lose:
		case GameMode.Win:
			break;

		// GameMode.Default lands here, as would any mode not listed above; the event then picks
		// the action.
		default:
			switch (uiEvent)
			{
			case UIEvent.Ability:
				break;

			case UIEvent.FastFoward:
				// The pulse starts only when the toggle reports fast-forward is now on;
				// AnimateRoutine ends it when the mode turns off.
				if (gameManager.ToggleFastFoward())
				{
					Animate(FastFowardR.GetComponent<Button>(), FastFowardR.transform, 1.5f, 1f, UIEvent.FastFoward);
				}
				break;

			case UIEvent.SellUnit:
				gameManager.SellUnit();
				gameManager.SetSelectUIElement(null);
				break;

			case UIEvent.UpgradeUnit:
				gameManager.UpgradeUnit();
				break;

			case UIEvent.BuyUnit:
				gameManager.BuyUnit();
				gameManager.SetSelectUIElement(null);
				break;
			case UIEvent.LevelSelect:
				break;
            case UIEvent.PreShopSelect:
                // Text slots 0 to 3 show ability amounts 0, 2, 1 and 3: slots 1 and 2 are crossed
                // over against the data order.
                ShopC.GetComponent<StandardUI>().AltText[0].text = PlayerData.Data.Abilities[0].Amount.ToString();
                ShopC.GetComponent<StandardUI>().AltText[1].text = PlayerData.Data.Abilities[2].Amount.ToString();
                ShopC.GetComponent<StandardUI>().AltText[2].text = PlayerData.Data.Abilities[1].Amount.ToString();
                ShopC.GetComponent<StandardUI>().AltText[3].text = PlayerData.Data.Abilities[3].Amount.ToString();
                break;
            case UIEvent.Shop:
				// Closing the shop clears the slot selection, which ends any running slot pulse
				// and description typing, and destroys the preview model.
				if (!enableSwitch)
				{
					SelectedShopSlot = null;

					if (SelectedShopUnit != null)
					{
						Destroy(SelectedShopUnit);
					}
				}

				// On both open and close the action button resets to a blank, disabled state and
				// the detail panel collapses.
				ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
				ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = string.Empty;

                ShopDetailR.GetComponent<StandardUI>().PrimaryObject.SetActive(false);
				ToggleUISize(ShopDetailR.GetComponent<RectTransform>(), unitOShopSlotClosedSize, false);
				break;
			}
			break;
		}
	}

	/// <summary>
	/// Starts the result sequence; the caller passes whether the level was won.
	/// </summary>
	public void ShowCompletedScreen(bool win)
	{
		StartCoroutine(ShowCompletedScreenRoutine(win));
	}

	/// <summary>
	/// Sequence: configure the screen for win or loss, fire completedEvent, fade in, count the
	/// score up, award a medal, count the rewards, then show totals in one or two further steps.
	/// The routine only writes text; it stores none of the totals it computes.
	/// </summary>
	public System.Collections.IEnumerator ShowCompletedScreenRoutine(bool win)
	{
		StandardUI resultScreenUI = ResultScreenR.GetComponent<StandardUI>();

		// From here on, blur fades use the end-game opacity and speed.
		BlurOpacity = BlurOpacityEndGame;
		BlurSpeed = BlurSpeedEndGame;

		// inititalize winning or losing
		resultScreenUI.AltText[0].text = "0";
		resultScreenUI.AltText[1].text = string.Empty;
		resultScreenUI.AltText[2].text = string.Empty;
		resultScreenUI.AltText[3].text = string.Empty;
		resultScreenUI.AltText[4].text = string.Empty;
		if (win)
		{
            completedEvent.ClickEvent = UIEvent.LevelCompleted;
            resultScreenUI.PrimaryText.text = "Level Completed";
			resultScreenUI.PrimaryText.color = PositiveStatColor;
			resultScreenUI.AltImages [1].GetComponent<Image> ().color = Color.green;
			ResultScreenR.GetComponent<Image> ().color = Color.green;
            resultScreenUI.AltButtons[1].GetComponent<StandardUI>().PrimaryText.text = "Level Select";
			// On a win the second button reads Level Select, and the first button is moved right
			// and mirrored with a negative x scale.
			resultScreenUI.AltButtons[1].GetComponent<RectTransform>().anchoredPosition = new Vector3(-75f, 0f, 0f);
			resultScreenUI.AltButtons[0].GetComponent<RectTransform>().anchoredPosition = new Vector3(295f, 0f, 0f);
			resultScreenUI.AltButtons[0].GetComponent<RectTransform>().localScale = new Vector3(-1f, 1f, 1f);
			resultScreenUI.AltButtons[1].GetComponent<UIClickEvent>().ClickEvent = UIEvent.LevelSelect;

            // The next-level button is enabled only on the mission path; its event is set either
            // way.
            if (PlayerCash.GameCash.Mission)
            {
                resultScreenUI.AltButtons[0].interactable = true;
                resultScreenUI.AltButtons[0].GetComponent<UIClickEvent>().ClickEvent = UIEvent.LoadNextLevel;
            }

            else
            {
                resultScreenUI.AltButtons[0].interactable = false;
                resultScreenUI.AltButtons[0].GetComponent<UIClickEvent>().ClickEvent = UIEvent.LoadNextLevel;
            }
            // Both outcomes make the same two ad calls before the screen fades in.
            AdsManager.Instance.GpHide();
            AdRequester.Requester.RequestVideo();
		}
		else
		{
			completedEvent.ClickEvent = UIEvent.LevelFailed;
			resultScreenUI.PrimaryText.text = "Level Failed";
			resultScreenUI.PrimaryText.color = NegativeStatColor;
			resultScreenUI.AltImages [1].GetComponent<Image> ().color = Color.red;
			ResultScreenR.GetComponent<Image> ().color = Color.red;
			resultScreenUI.AltButtons[1].GetComponent<StandardUI>().PrimaryText.text = "Retry";
			resultScreenUI.AltButtons[1].GetComponent<RectTransform>().anchoredPosition = new Vector3(-5f, 0f, 0f);
			resultScreenUI.AltButtons[0].GetComponent<RectTransform>().anchoredPosition = new Vector3(5f, 0f, 0f);
			resultScreenUI.AltButtons[0].GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
			// On a loss the second button, labelled Retry, sends LoadNextLevel and the first sends
			// LevelSelect.
			resultScreenUI.AltButtons[1].GetComponent<UIClickEvent>().ClickEvent = UIEvent.LoadNextLevel;
			resultScreenUI.AltButtons[0].GetComponent<UIClickEvent>().ClickEvent = UIEvent.LevelSelect;

            AdsManager.Instance.GpHide();
            AdRequester.Requester.RequestVideo();
		}
		completedEvent.OnClick();

		AlphaTransition(ResultScreenR, 1f, 2f);
		// Speed 2 on unscaled time; counting starts once alpha passes 0.85, about 0.43 seconds in.
		while (ResultScreenR.alpha <= 0.85f)
		{
			yield return null;
		}

		// animate score
		float transition = 0f;
		// t rises 1 per scaled second; the frame that pushes it past 1 is clamped by Lerp, so the
		// last value shown is the full score. The cast truncates the values in between.
		while (transition <= 1f)
		{
			int scoreText = (int)Mathf.Lerp(0, gameManager.Score, transition += 1f * Time.deltaTime);

			resultScreenUI.AltText[0].text = scoreText.ToString();

			yield return null;
		}

		// giving credit
		yield return new WaitForSeconds(0.5f);
		// Medal by score over target: 750 of 1000 is 0.75, silver; 1000 or more is gold; under 500
		// is bronze. With float division, a zero target and a positive score give infinity (gold),
		// and zero over zero gives NaN, which fails both tests (bronze).
		float relativeScore = (float)gameManager.Score / (float)gameManager.TargetScore;
		if (relativeScore >= 1f)
		{
			resultScreenUI.AltText[1].text = "GOLD";
			resultScreenUI.AltText[1].color = new Color(1f, 0.85f, 0f);

			resultScreenUI.AltImages[0].sprite = StarAchieved[2];
		}
		else if (relativeScore >= 0.5f)
		{
			resultScreenUI.AltText[1].text = "SILVER";
			resultScreenUI.AltText[1].color = new Color(0.75f, 0.75f, 0.75f);

			resultScreenUI.AltImages[0].sprite = StarAchieved[1];
		}
		else
		{
			resultScreenUI.AltText[1].text = "BRONZE";
			resultScreenUI.AltText[1].color = new Color(0.8f, 0.5f, 0.2f);

			resultScreenUI.AltImages[0].sprite = StarAchieved[0];
		}

		// animate credit
		yield return new WaitForSeconds(0.5f);
		// Example: an EndSell of 500 gives 400; the cast truncates, so 499 gives 399.
		int sellValue = 0;
		
		if(PlayerCash.GameCash.Mission)
		{
			// Only the mission path gets the end sell value, at 80%, as GameManager.MissionTrue pays it.
			sellValue = (int)(gameManager.EndSell * 0.8f);
		}

        // Cash left at the end of the level, shown as the first term of the credit line.
        int remainingCredits = gameManager.GetCash();

        transition = 0f;
		int creditText = 0;
		int crystalText = 0;
		int techText = 0;
		if (win)
		{
			// Only a win counts rewards up; a loss shows remaining cash plus 0 and leaves all
			// three reward counters at 0.
			while (transition <= 1f)
			{
				if (relativeScore >= 1f)
				{
					// Each frame advances transition once, for credits, crystals and tech
					// together, so the count takes about a second. Credits count toward the full
					// reward at gold, half at silver and a quarter at bronze, using integer division.
					creditText = (int)Mathf.Lerp(0, gameManager.CreditReward, transition += 1f * Time.deltaTime);
					resultScreenUI.AltText[2].text = string.Format("{0} + {1}", remainingCredits, creditText.ToString());

					// Crystals and tech reuse the t just advanced by the credit line, so all three
					// counters finish on the same frame at their full targets.
					crystalText = (int)Mathf.Lerp(0, gameManager.GetCrystal(), transition);
					resultScreenUI.AltText[3].text = string.Format("{0}", crystalText.ToString());

					techText = (int)Mathf.Lerp(0, gameManager.GetTech(), transition);
					resultScreenUI.AltText[4].text = string.Format("{0}", techText.ToString());
				}
				else if (relativeScore >= 0.5f)
				{
					creditText = (int)Mathf.Lerp(0, gameManager.CreditReward / 2, transition += 1f * Time.deltaTime);
					resultScreenUI.AltText[2].text = string.Format("{0} + {1}", remainingCredits, creditText.ToString());

					crystalText = (int)Mathf.Lerp(0, gameManager.GetCrystal() / 2, transition);
					resultScreenUI.AltText[3].text = string.Format("{0}", crystalText.ToString());

					techText = (int)Mathf.Lerp(0, gameManager.GetTech() / 2, transition);
					resultScreenUI.AltText[4].text = string.Format("{0}", techText.ToString());
				}
				else
				{
					creditText = (int)Mathf.Lerp(0, gameManager.CreditReward / 4, transition += 1f * Time.deltaTime);
					resultScreenUI.AltText[2].text = string.Format("{0} + {1}", remainingCredits, creditText.ToString());

					crystalText = (int)Mathf.Lerp(0, gameManager.GetCrystal() / 4, transition);
					resultScreenUI.AltText[3].text = string.Format("{0}", crystalText.ToString());

					techText = (int)Mathf.Lerp(0, gameManager.GetTech() / 4, transition);
					resultScreenUI.AltText[4].text = string.Format("{0}", techText.ToString());
				}

				yield return null;
			}
		}
		else
		{
			resultScreenUI.AltText[2].text = string.Format("{0} + {1}", remainingCredits, "0");
		}

		// Example on the mission path: remaining 120, reward 200 and sell value 400 give 320,
		// shown as "320 + (400)" and a second later as 720.
		int intermediate = remainingCredits + creditText;
		int finalCredits = intermediate + sellValue;
		int finalCrystals = crystalText;
		int finalTech = techText;

        yield return new WaitForSeconds(1f);
        if (PlayerCash.GameCash.Mission)
        {
            // The Tutorial scene skips the "+ (sell)" step and keeps the previous text until the
            // total appears.
            if (SceneManager.GetActiveScene().name != "Tutorial")
            {
                resultScreenUI.AltText[2].text = intermediate.ToString() + " + (" + sellValue.ToString() +  ")";
            }
        }

		resultScreenUI.AltText[3].text = finalCrystals.ToString();
		resultScreenUI.AltText[4].text = finalTech.ToString();

        int challengeCash = 0;
        int challengeTech = 0;
        int challengeCrystals = 0;
        yield return new WaitForSeconds(1f);
        if (PlayerCash.GameCash.Mission)
        {
		    resultScreenUI.AltText[2].text = finalCredits.ToString();
        }
        
        else
        {
            // Off the mission path the sell value is 0 and the challenge rewards are added: 320
            // credits with a challenge reward of 50 show "320 + 50", then 370 a second later.
            challengeCash = finalCredits + PlayerCash.GameCash.ChallengeCashReward;
            challengeCrystals = finalCrystals + PlayerCash.GameCash.ChallengeCrystalReward;
            challengeTech = finalTech + PlayerCash.GameCash.ChallengeTechReward;
            resultScreenUI.AltText[2].text = string.Format("{0} + {1}", finalCredits, PlayerCash.GameCash.ChallengeCashReward);
            resultScreenUI.AltText[3].text = string.Format("{0} + {1}", finalCrystals, PlayerCash.GameCash.ChallengeCrystalReward);
            resultScreenUI.AltText[4].text = string.Format("{0} + {1}", finalTech, PlayerCash.GameCash.ChallengeTechReward);

            yield return new WaitForSeconds(1f);
            resultScreenUI.AltText[2].text = challengeCash.ToString();
            resultScreenUI.AltText[3].text = challengeCrystals.ToString();
            resultScreenUI.AltText[4].text = challengeTech.ToString();
        }
	}

	/// <summary>
	/// Slides an element by OffsetUIAmount on unscaled time, so it also runs while paused.
	/// Activating moves it opposite to the named direction and deactivating moves it toward it:
	/// with offset 30, Up shows by moving 30 down and hides by moving 30 up. The element is
	/// activated before its slide and deactivated after.
	/// </summary>
	private System.Collections.IEnumerator DirectionAnimate(Transform uiTransform, UITransitionDirection direction, bool activate)
	{
		inTransition = true;

		if (activate)
		{
			uiTransform.gameObject.SetActive(true);
		}

		int positive = activate ? -1 : 1;
		float transition = 0f;

		RectTransform uiRectT = uiTransform.GetComponent<RectTransform>();
		Vector3 startPosition = uiRectT.anchoredPosition;
		Vector3 targetPosition = startPosition;

		switch (direction)
		{
		case UITransitionDirection.Up:
			targetPosition = startPosition + new Vector3(0f, OffsetUIAmount * positive, 0f);
			break;

		case UITransitionDirection.Down:
			targetPosition = startPosition + new Vector3(0f, -OffsetUIAmount * positive, 0f);
			break;

		case UITransitionDirection.Left:
			targetPosition = startPosition + new Vector3(-OffsetUIAmount * positive, 0f, 0f);
			break;

		case UITransitionDirection.Right:
			targetPosition = startPosition + new Vector3(OffsetUIAmount * positive, 0f, 0f);
			break;
		}

		// At 5 per second the slide takes about 0.2 seconds; Lerp clamps the overshooting last
		// step to the exact target.
		while (transition <= 1f)
		{
			uiRectT.anchoredPosition = Vector3.Lerp(startPosition, targetPosition, transition += 5f * Time.unscaledDeltaTime);
			yield return null;
		}

		if (!activate)
		{
			uiTransform.gameObject.SetActive(false);
		}

		// Clears the shared flag even while another transition is still running.
		inTransition = false;
	}

	/// <summary>
	/// Fades a canvas group; only blocking fades set inTransition, which is how blur fades hold off
	/// other switches.
	/// </summary>
	private void AlphaTransition(CanvasGroup canvasGroup, float targetAlpha, float speed, bool blockUIEvent = false)
	{
		StartCoroutine(AlphaTransitionRoutine(canvasGroup, targetAlpha, speed, blockUIEvent));
	}

	private System.Collections.IEnumerator AlphaTransitionRoutine(CanvasGroup canvasGroup, float targetAlpha, float speed, bool blockUIEvent)
	{
		if (blockUIEvent)
		{
			inTransition = true;
		}

		// A nonzero target activates the object first, and a zero target deactivates it after the
		// fade, so a group faded fully out ends inactive.
		if (targetAlpha != 0f)
		{
			canvasGroup.gameObject.SetActive(true);
		}

		float transition = 0f;
		// Starts from the current alpha, so a fade begun during another continues from there;
		// speed 3 takes about a third of a second of unscaled time.
		float startAlpha = canvasGroup.alpha;
		while (transition <= 1f)
		{
			canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, transition += speed * Time.unscaledDeltaTime);
			yield return null;
		}

		if (targetAlpha == 0f)
		{
			canvasGroup.gameObject.SetActive(false);
		}

		// Only a fade that set the block clears it, so a non-blocking fade ends no other block.
		if (blockUIEvent)
		{
			inTransition = false;
		}
	}

	/// <summary>
	/// Pulses a button while its condition lasts: fast-forward mode for FastFoward, the shop slot
	/// still being the selected one for Shop, and otherwise GameManager's selected element matching
	/// the one given.
	/// </summary>
	public void Animate(Button button, Transform rectT, float sizeMultiplier, float scaleSpeed, UIEvent uiEvent, Transform selectedUIElement = null)
	{
		StartCoroutine(AnimateRoutine(button, rectT, sizeMultiplier, scaleSpeed, uiEvent, selectedUIElement));
	}
	public System.Collections.IEnumerator AnimateRoutine(Button button, Transform rectT, float sizeMultiplier, float scaleSpeed, UIEvent uiEvent, Transform selectedUIElement)
	{
		float scaleTransition = 0f;
		ColorBlock colorBlock = button.colors;

		Vector2 defaultScale = rectT.localScale;
		ColorBlock defaultColorBlock = button.colors;
		Vector2 targetSize = rectT.localScale * sizeMultiplier;

		if (uiEvent == UIEvent.Shop)
		{
			// Recording the slot here ends any earlier shop pulse, since each loop compares
			// against its own slot.
			SelectedShopSlot = selectedUIElement;
		}

		while ((uiEvent == UIEvent.FastFoward ? gameManager.FastFowardMode :
			uiEvent == UIEvent.Shop ? SelectedShopSlot == selectedUIElement :
				gameManager.GetSelectedUIElement() == selectedUIElement))
		{
			// Scale eases from the current size toward sizeMultiplier times the original; t rises
			// by scaleSpeed per second and is frozen once past 1. Example: 1.5 and 1 on a unit
			// scale settle near 1.5 in about a second.
			rectT.localScale = Vector2.Lerp(rectT.localScale, targetSize, scaleTransition <= 1f ? scaleTransition += scaleSpeed * Time.deltaTime : scaleTransition);

			// PingPong over 0.5 seconds of game time gives t from 0 to 0.5 and back, so the color
			// swings between white and halfway to grey once a second.
			colorBlock.normalColor = Color.Lerp(Color.white, Color.grey, Mathf.PingPong(Time.time, 0.5f));
			colorBlock.highlightedColor = Color.Lerp(Color.white, Color.grey, Mathf.PingPong(Time.time, 0.5f));
			button.colors = colorBlock;
			yield return null;
		}

		// Scale and colors return to the values captured at the start once the condition ends.
		rectT.localScale = defaultScale;
		button.colors = defaultColorBlock;
	}

	public void ToggleUISize(RectTransform rectT, Vector2 targetSize, bool enable)
	{
		StartCoroutine(ToggleUISizeRoutine(rectT, targetSize, enable));
	}
	/// <summary>
	/// Animates a panel's size over about 0.2 seconds of scaled time. Opening a panel already at
	/// its target returns at once without touching inTransition; closing always runs and
	/// deactivates the panel at the end. At time scale 0 the size does not change and inTransition
	/// stays set until time runs again.
	/// </summary>
	private System.Collections.IEnumerator ToggleUISizeRoutine(RectTransform rectT, Vector2 targetSize, bool enable)
	{
		if (enable && rectT.sizeDelta != targetSize)
		{
			rectT.gameObject.SetActive(true);
		}
		else if (enable)
		{
			yield break;
		}
		
		inTransition = true;

		Vector2 defaultSize = rectT.sizeDelta;

		float sizeTransition = 0f;
		while (sizeTransition <= 1f)
		{
			rectT.sizeDelta = Vector2.Lerp(defaultSize, targetSize, sizeTransition += 5f * Time.deltaTime);
			yield return null;
		}

		if (!enable)
		{
			rectT.gameObject.SetActive(false);
		}

		inTransition = false;
	}

	/// <summary>
	/// Raises the camera by CameraTacticHeight from its current height at CameraTacticSpeed per
	/// scaled second; the last step may pass the target by up to one frame's movement.
	/// </summary>
	private System.Collections.IEnumerator TransitionCameraHeight()
	{
		float targetHeight = cameraFollow.transform.position.y + CameraTacticHeight;
		while (cameraFollow.transform.position.y < targetHeight && Global.currentMode == GameMode.Tactic)
		{
			cameraFollow.transform.position += new Vector3(0f, CameraTacticSpeed * Time.deltaTime, 0f);
			yield return null;
		}
	}

	/// <summary>
	/// Opens the option panel in its upgrade view for the unit in the given slot, filling in sell
	/// value, upgrade price and stats.
	/// </summary>
	public void ShowUpgradeUnitOption(int slotIndex)
	{
		Unit currentUnit = PathNavigation.instance.GetUnit(slotIndex);
		StandardUI unitOption = UnitOptionR.GetComponent<StandardUI>().PrimaryObject.GetComponent<StandardUI>();
		if (!unitOption.gameObject.activeSelf)
		{
			unitOption.gameObject.SetActive(true);
			UnitOptionR.GetComponent<StandardUI>().SecondaryObject.gameObject.SetActive(false);
		}

		// sellin cost
		Text sellValueText = unitOption.AltText[0];
		Text sellValueLabel = unitOption.PrimaryObject.GetComponent<StandardUI>().AltText[0];

		// The sell label shows health as a percentage: a full unit shows 100%, one at a ratio of
		// 0.6 shows -40%.
		float healthRatio = currentUnit.HP / currentUnit.TotalHP;
		int totalUnits = PathNavigation.instance.GetTotalUnits();
		// The last remaining unit and units marked unsellable cannot be sold; the sell button is
		// disabled for exactly these cases below.
		if (!currentUnit.IsSellable || totalUnits == 1)
		{
			sellValueText.text = "-";
			sellValueLabel.text = "Unavailale";
			sellValueLabel.color = NegativeStatColor;
		}
		else
		{
			sellValueText.text = string.Format("{0}$", currentUnit.UnitValue());
			if (healthRatio == 1f)
			{
				sellValueLabel.text = string.Format("{0}%", healthRatio * 100f);
				sellValueLabel.color = PositiveStatColor;
			}
			else
			{
				sellValueLabel.text = string.Format("{0:0}%", (healthRatio - 1f) * 100f);
				sellValueLabel.color = NegativeStatColor;
			}
		}

		unitOption.AltButtons[0].interactable = (!currentUnit.IsSellable || totalUnits == 1) ? false : true;

		// upgrade cost
		int upgradePrice = currentUnit.GetUpgradePrice();
		// An upgrade price of -1 means no upgrade is left; otherwise the button is enabled when
		// cash covers the price, equality included.
		if (upgradePrice != -1)
		{
			unitOption.AltButtons[1].interactable = gameManager.GetCash() - upgradePrice < 0 ? false : true;
			unitOption.AltText[1].text = string.Format("{0}$", upgradePrice);
		}
		else
		{
			unitOption.AltButtons[1].interactable = false;
			unitOption.AltText[1].text = "-";
		}

		// stat
		Color statColor = PositiveStatColor;
		Text[] statText = unitOption.SecondaryObject.GetComponent<StandardUI>().AltText;
		// Null upgrade stats fall back to the regular stats in the regular color; statText needs
		// as many entries as there are stats.
		List<float> stat = currentUnit.GetAllUpgradeStat();
		if (stat == null)
		{
			stat = currentUnit.GetRegularStat();
			statColor = RegularStatColor;
		}
		for (int i = 0; i < stat.Count; i++)
		{
			statText[i].text = stat[i].ToString();
			statText[i].color = statColor;
		}

		ToggleUISize(UnitOptionR.GetComponent<RectTransform>(), unitOptionOpenSize, true);
	}

	/// <summary>
	/// Opens the option panel in its buy view, enabling each shop button whose unit price does not
	/// exceed current cash, equality included. Needs availableUnitPurchase built by Initialize.
	/// </summary>
	public void ShowBuyUnitOption(int slotIndex)
	{
		StandardUI unitSelection = UnitOptionR.GetComponent<StandardUI>().SecondaryObject.GetComponent<StandardUI>();

		StandardUI shopOption;
		int playerCredit = gameManager.GetCash();
		for (int i = 0; i < availableUnitPurchase.Length; i++)
		{
			shopOption = availableUnitPurchase[i].GetComponent<StandardUI>();

			if (shopOption.PrimaryObject.GetComponent<Unit>().Price > playerCredit)
			{
				shopOption.GetComponent<Button>().interactable = false;
			}
			else
			{
				shopOption.GetComponent<Button>().interactable = true;
			}
		}

		if (!unitSelection.gameObject.activeSelf)
		{
			unitSelection.gameObject.SetActive(true);
			UnitOptionR.GetComponent<StandardUI>().PrimaryObject.SetActive(false);
		}
		
		ToggleUISize(UnitOptionR.GetComponent<RectTransform>(), unitOptionOpenSize, true);
	}

	/// <summary>
	/// Redraws the slot bar: filled slots first, then one buy slot, then hidden ones. Example: 2
	/// units, UnitSlot 4 and 6 slot UIs show units in slots 0 and 1, a buy button in slot 2, and
	/// hide slots 3 to 5. With every allowed slot filled, no buy slot is shown.
	/// </summary>
	public void RefreshUnitUISlot()
	{
		// The button opening unit selection is disabled while no unit exists.
		UnitR.GetComponent<Button>().interactable = gameManager.GetTotalUnits() == 0 ? false : true;

		StandardUI slot;
		Unit unit;
		int i = 0;
		for (i = 0; i < gameManager.GetTotalUnits() && i < UnitUISlot.Length && i < gameManager.UnitSlot; i++)
		{
			UnitUISlot[i].AltButtons[0].gameObject.SetActive(true);
			UnitUISlot[i].AltButtons[1].gameObject.SetActive(false);

			unit = gameManager.GetUnitTransform(i);
			if (unit.Icon == null)
			{
				UnitUISlot[i].PrimaryImage.color = Color.clear;
			}
			else
			{
				UnitUISlot[i].PrimaryImage.color = iconColor;
				UnitUISlot[i].PrimaryImage.sprite = unit.Icon;
			}

			float healthRatio = unit.CurrentHP / unit.TotalHP;
			UnitUISlot[i].AltImages[0].fillAmount = healthRatio;
			// Health above 30% uses the healthy color; 30% or less uses the unhealthy one.
			UnitUISlot[i].AltImages[0].color = healthRatio > 0.3f ? HealthyColor : UnHealthyColor;
			if (unit.HasShield)
			{
				float shieldRatio = unit.CurrentSP / unit.TotalSP;
				UnitUISlot[i].AltImages[1].enabled = true;
				UnitUISlot[i].AltImages[1].fillAmount = shieldRatio;
			}
			else
			{
				UnitUISlot[i].AltImages[1].enabled = false;
			}

			// One pip per upgrade level: level 2 turns on the first two images and turns off the
			// rest.
			Image[] upgradeLevel = UnitUISlot[i].PrimaryObject.GetComponent<StandardUI>().AltImages;
			for (int j = 0; j < upgradeLevel.Length; j++)
			{
				if (j < unit.UpgradeLevel)
				{
					upgradeLevel[j].enabled = true;
				}
				else
				{
					upgradeLevel[j].enabled = false;
				}
			}
		}

		// i equals the filled count here; i++ moves past the buy slot so the hiding loop starts
		// after it.
		if (i != gameManager.UnitSlot)
		{
			slot = UnitUISlot[i++].GetComponent<StandardUI>();
			slot.gameObject.SetActive(true);

			slot.AltButtons[0].gameObject.SetActive(false);
			slot.AltButtons[1].gameObject.SetActive(true);
		}

		for (; i < UnitUISlot.Length; i++)
		{
			UnitUISlot[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Collapses the option panel only if it is active; the resize deactivates it at the end.
	/// </summary>
	public void CloseSubUI()
	{
		if (UnitOptionR != null && UnitOptionR.activeSelf)
		{
			ToggleUISize(UnitOptionR.GetComponent<RectTransform>(), unitOptionClosedSize, false);
		}
	}

	/// <summary>
	/// Clones a template under the same parent at its position and scale; Instantiate copies the
	/// template's active state and components.
	/// </summary>
	private Transform CreateUnitOptionItem(Transform item)
	{
		Transform createWarehouseItem = Instantiate(item);
		createWarehouseItem.SetParent(item.parent);
		createWarehouseItem.position = item.position;
		createWarehouseItem.localScale = item.localScale;
		return createWarehouseItem;
	}

    // Show Unit Details
    public void ShowShopUnitDetails(Transform unitSlot, GameObject unitObj)
	{
        // Fills the detail panel for a clicked shop slot and sets the action button to Selected,
        // Select, Unlock, Locked or Buy. Credit and crystal balances stay 0 without
        // GameSettingsMenu settings, so those buy checks then pass only for zero prices.
        int credits = 0;
        int techs = 0;
        int crystals = 0;
        GameSettings gameSettings = null;
        if (GetComponent<GameSettingsMenu>() != null && GetComponent<GameSettingsMenu>().gameSettings != null)
		{
            gameSettings = GetComponent<GameSettingsMenu>().gameSettings;
            credits = PlayerData.Data.Credits;
            ShopDetailR.GetComponent<StandardUI>().PrimaryText.text = string.Format("{0}", credits);

            techs = PlayerData.Data.Tech;
            ShopDetailR.GetComponent<StandardUI>().AltText[7].text = string.Format("{0}", techs);

            crystals = PlayerData.Data.Crystals;
        }

        // Each call instantiates a fresh preview at z 12 with a fixed turn and a Spin component
        // that also runs outside play mode.
        SelectedShopUnit = Instantiate(unitObj);
        SelectedShopUnit.transform.position = new Vector3(0f, 0f, 12f);
        SelectedShopUnit.transform.rotation = new Quaternion(0f, -0.8019456f, 0f, 0.5973971f);
        Spin spin = SelectedShopUnit.AddComponent<Spin>();
        spin.Speed = 20f;
        spin.PlayModeOnly = false;
        Unit unit = SelectedShopUnit.GetComponent<Unit>();
        StandardUI shopDetail = ShopDetailR.GetComponent<StandardUI>();
        if (shopDetail != null && unit != null)
        {
            ShopDetailR.GetComponent<StandardUI>().PrimaryObject.SetActive(true);
            ToggleUISize(ShopDetailR.GetComponent<RectTransform>(), unitShopSlotOpenSize, true);
            ShopDetailR.GetComponent<StandardUI>().SecondaryText.text = "Price";
            shopDetail.AltText[0].text = unit.Name;
            shopDetail.AltText[1].text = unit.UnitCategory;
            unit.CheckBlueprint();
            if (unit.CreditPriced)
            {
                shopDetail.AltText[2].text = string.Format("{0} Credits", unit.UnitPrice.ToString());
            }
            else
            {
                shopDetail.AltText[2].text = string.Format("{0} Crystals", unit.UnitCrystalPrice.ToString());
            }
            shopDetail.AltText[3].text = string.Format("{0}$", unit.Price.ToString());
            shopDetail.AltText[4].text = unit.IsShieldUnit ? "Shield" : "Attack";
            // Types the description one character per 0.01 seconds while this slot stays selected.
            StartCoroutine(ShowUnitDescription(unitSlot, shopDetail.AltText[5], unit.Description));

            // Sliders 0, 2 and 4 show base health, power and range; 1, 3 and 5 show the same plus
            // every upgrade. Power is shield points on a 1000 scale for shield units, else damage
            // times ammo on 300: damage 10 with 20 ammo gives 200.
            shopDetail.AltSlider[0].value = unit.TotalHP;
            shopDetail.AltSlider[2].maxValue = unit.IsShieldUnit ? 1000 : 300;
            shopDetail.AltSlider[2].value = unit.IsShieldUnit ? unit.TotalSP : unit.Damage * unit.TotalAmmo;
            shopDetail.AltSlider[4].maxValue = unit.IsShieldUnit ? 5 : 50;
            shopDetail.AltSlider[4].value = unit.IsShieldUnit ? unit.ShieldUnitRange : unit.AttackRange;

            shopDetail.AltSlider[1].value = unit.TotalHP;
            shopDetail.AltSlider[3].maxValue = unit.IsShieldUnit ? 1000 : 300;
            shopDetail.AltSlider[3].value = unit.IsShieldUnit ? unit.TotalSP : unit.Damage * unit.TotalAmmo;
            shopDetail.AltSlider[5].maxValue = unit.IsShieldUnit ? 5 : 50;
            shopDetail.AltSlider[5].value = unit.IsShieldUnit ? unit.ShieldUnitRange : unit.AttackRange;

            // Each upgrade adds health, then shield power or damage times ammo, and range for
            // attack units only.
            for (int i = 0; i < unit.AvailableUpgrade.Length; i++)
            {
                shopDetail.AltSlider[1].value += unit.AvailableUpgrade[i].HealthUpgrade;
                shopDetail.AltSlider[3].value += unit.IsShieldUnit ? unit.AvailableUpgrade[i].ShieldPowerUpgrade : unit.AvailableUpgrade[i].DamageUpgrade * unit.TotalAmmo;
                shopDetail.AltSlider[5].value += unit.IsShieldUnit ? 0f : unit.AvailableUpgrade[i].RangeUpgrade;
            }

            // Button states in order: the selected unit; any purchased or default-available unit
            // gets Select; a unit without its blueprint gets Unlock priced in tech; otherwise
            // Locked while a required non-default unit is unbought, else Buy. The first test
            // matches SetupUnitShop's filter, so the unit shown as Selected is the one offered in
            // levels.
            if (PlayerPrefs.GetInt(unit.UnitCategory + "Selected", -1) == unit.UnitLevel ||
                ((unit.DefaultAvailable && unit.BlueprintAcquired) && PlayerPrefs.GetInt(unit.UnitCategory + "Selected", -1) == -1))
            {
                //set select
                ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
                ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Selected";
                shopDetail.AltText[2].text = "Purchased";
                shopDetail.AltText[6].transform.parent.gameObject.SetActive(false);
            }
            else if (PlayerPrefs.GetInt(unit.UnitCategory + unit.UnitLevel + "Purchased", 0) == 1 || unit.DefaultAvailable)
            {
                //set shopitem
                ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = true;
                ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Select";
                ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<UIShopClickEvent>().shopEvent = UIShopEvent.SelectUnit;
                shopDetail.AltText[2].text = "Purchased";
                shopDetail.AltText[6].transform.parent.gameObject.SetActive(false);
            }
            else if (!unit.BlueprintAcquired)
            {
                ShopDetailR.GetComponent<StandardUI>().SecondaryText.text = "Requires";

                // Unlock is enabled when tech covers the blueprint price, equality included.
                if (PlayerData.Data.Tech >= unit.TechPrice)
                {
                    ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = true;
                }
                else
                {
                    ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
                }

                ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Unlock";
                shopDetail.AltText[2].text = "Blueprint";
                shopDetail.AltText[6].transform.parent.gameObject.SetActive(true);
                shopDetail.AltText[6].text = string.Format("{0}", unit.TechPrice);
                ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<UIShopClickEvent>().shopEvent = UIShopEvent.UnlockUnit;
            }
            else
            {
                shopDetail.AltText[6].transform.parent.gameObject.SetActive(false);
                // RequiredUnit indexes gameSettings.Units; a negative value means no requirement.
                if (unit.RequiredUnit >= 0 && gameSettings != null && !gameSettings.Units[unit.RequiredUnit].DefaultAvailable && PlayerPrefs.GetInt(gameSettings.Units[unit.RequiredUnit].UnitCategory + gameSettings.Units[unit.RequiredUnit].UnitLevel + "Purchased", 0) == 0)
                {
                    //show locked
                    ShopDetailR.GetComponent<StandardUI>().SecondaryText.text = "Requires";
                    ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
                    ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Locked";
                    shopDetail.AltText[2].text = string.Format("{0}", gameSettings.Units[unit.RequiredUnit].Name);
                }
                else if (unit.CreditPriced)
                {
                    if (credits >= unit.UnitPrice)
                    {
                        ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = true;
                    }
                    else
                    {
                        ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
                    }
                    ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Buy";
                    ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<UIShopClickEvent>().shopEvent = UIShopEvent.BuyUnit;
                }
                else
                {
                    if (crystals >= unit.UnitCrystalPrice)
                    {
                        ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = true;
                    }
                    else
                    {
                        ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
                    }
                    ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Buy";
                    ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<UIShopClickEvent>().shopEvent = UIShopEvent.BuyUnit;
                }
            }
        }
    }
    // On Buy button clicked
    public void BuyShopUnit()
	{
        // Charges the preview unit's price with no balance check of its own; the action button
        // state set by ShowShopUnitDetails is what limits it to affordable units. The purchase
        // flag is written even without settings, and the unit is then selected.
        Unit unit = SelectedShopUnit.GetComponent<Unit>();
        if (GetComponent<GameSettingsMenu>() != null && GetComponent<GameSettingsMenu>().gameSettings != null)
		{
            if (unit.CreditPriced)
            {
                int creditNew = PlayerData.Data.Credits - unit.UnitPrice;

                PlayerData.Data.Credits = creditNew;
                ShopDetailR.GetComponent<StandardUI>().PrimaryText.text = string.Format("{0}", creditNew);
            }
            else
            {
                int crystalNew = PlayerData.Data.Crystals - unit.UnitCrystalPrice;
                PlayerData.Data.Crystals = crystalNew;

                // Crystal purchases refresh the resource display here; both paths refresh it again
                // below.
                LevelSelectUI levelSelect = GetComponent<LevelSelectUI>();
                levelSelect.SetResourceValues();
            }
        }

        // mark as purchased
        PlayerPrefs.SetInt(unit.UnitCategory + unit.UnitLevel + "Purchased", 1);
        // The purchase key joins category, level and "Purchased": category Heavy at level 2 uses
        // Heavy2Purchased, the key ShowShopUnitDetails reads.
        ShopDetailR.GetComponent<StandardUI>().AltText[2].text = "Purchased";

        LevelSelectUI levelSelectUI = GetComponent<LevelSelectUI>();
        levelSelectUI.SetResourceValues();
        // Saves PlayerData; the PlayerPrefs flag above is stored separately.
        PlayerData.Data.Save();

        // select
        SelectShopUnit();
    }

    /// <summary>
    /// Spends the tech price, marks every blueprint entry carrying the unit's blueprint name as
    /// acquired, saves, and then sets the button as ShowShopUnitDetails would for a unit that has
    /// its blueprint.
    /// </summary>
    public void UnlockShopUnit()
    {
        Unit unit = SelectedShopUnit.GetComponent<Unit>();
        StandardUI shopDetail = ShopDetailR.GetComponent<StandardUI>();

        if (GetComponent<GameSettingsMenu>() != null && GetComponent<GameSettingsMenu>().gameSettings != null)
        {
            int techNew = PlayerData.Data.Tech - unit.TechPrice;
            PlayerData.Data.Tech = techNew;
            shopDetail.AltText[7].text = string.Format("{0}", techNew);

            for (int i = 0; i < PlayerData.Data.Blueprints.Count; i++)
            {
                if (unit.BlueprintName == PlayerData.Data.Blueprints[i].BlueprintName)
                {
                    PlayerData.Data.Blueprints[i].Acquired = true;
                }
            }
            PlayerData.Data.Save();

            shopDetail.AltText[6].transform.parent.gameObject.SetActive(false);
        }
        // Same requirement test as in ShowShopUnitDetails: locked while a required non-default
        // unit has no purchase flag.
        if (unit.RequiredUnit >= 0 && GetComponent<GameSettingsMenu>().gameSettings != null && !GetComponent<GameSettingsMenu>().gameSettings.Units[unit.RequiredUnit].DefaultAvailable && PlayerPrefs.GetInt(GetComponent<GameSettingsMenu>().gameSettings.Units[unit.RequiredUnit].UnitCategory + GetComponent<GameSettingsMenu>().gameSettings.Units[unit.RequiredUnit].UnitLevel + "Purchased", 0) == 0)
        {
            //show locked
            shopDetail.SecondaryText.text = "Requires";
            ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
            ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Locked";
            shopDetail.AltText[2].text = string.Format("{0}", GetComponent<GameSettingsMenu>().gameSettings.Units[unit.RequiredUnit].Name);
        }
        else
        {
            shopDetail.SecondaryText.text = "Price";
            if (unit.CreditPriced)
            {
                shopDetail.AltText[2].text = string.Format("{0} Credits", unit.UnitPrice.ToString());
            }
            else
            {
                shopDetail.AltText[2].text = string.Format("{0} Crystals", unit.UnitCrystalPrice.ToString());
            }
            // After unlocking, the button is enabled against the balance the unit is priced in.
            if (unit.CreditPriced ? PlayerData.Data.Credits >= unit.UnitPrice : PlayerData.Data.Crystals >= unit.UnitCrystalPrice)
            {
                ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = true;
            }
            else
            {
                ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
            }
            ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Buy";
            ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<UIShopClickEvent>().shopEvent = UIShopEvent.BuyUnit;
        }
    }

    /// <summary>
    /// Saves the unit's level as its category's choice; one level per category is remembered, and
    /// SetupUnitShop offers it at the next level setup.
    /// </summary>
    public void SelectShopUnit()
	{
        Unit unit = SelectedShopUnit.GetComponent<Unit>();
        PlayerPrefs.SetInt(unit.UnitCategory + "Selected", unit.UnitLevel);
        ShopR.GetComponent<StandardUI>().AltButtons[0].interactable = false;
        ShopR.GetComponent<StandardUI>().AltButtons[0].GetComponent<StandardUI>().PrimaryText.text = "Selected";
    }

    /// <summary>
    /// Reveals the text one character per 0.01 seconds, stopping early once SelectedShopSlot no
    /// longer equals this slot.
    /// </summary>
    private System.Collections.IEnumerator ShowUnitDescription(Transform unitUI, Text description, string descriptionText)
	{
		for (int j = 1; j <= descriptionText.Length && SelectedShopSlot == unitUI; j++)
		{
			description.text = descriptionText.Substring(0, j);
			yield return new WaitForSeconds(0.01f);
		}
	}

	public void ChangeImage(Sprite sprite)
	{
		ShopImage.sprite = sprite;
	}

    /// <summary>
    /// Plays dialogue scenario scenarioIndex if it exists, then, when a header or message is given,
    /// shows it as a message for duration seconds. Indices past the end are ignored.
    /// </summary>
    public void ReadDialogueBox(int scenarioIndex, string header = "", string message = "", int duration = 5)
	{
		bool showMessage = false;
		if (header != string.Empty || message != string.Empty)
		{
			showMessage = true;
		}

		if (DialogueScript.DialogueScenario.Length - 1 >= scenarioIndex)
		{
            // The callback ignores its argument and uses the captured showMessage, header, message
            // and duration.
            DialogueBox = ReadDialogueBoxRoutine(DialogueScript.DialogueScenario[scenarioIndex], showMessage, x =>
				{
					if (showMessage)
					{
						ShowMessage(header, message, duration);
					}
					return;
				});
			StartCoroutine(DialogueBox);
		}
	}
    /// <summary>
    /// Fades the box in, starts each line's voice clip and types the line, waits EndTextDelay per
    /// line and EndDialogueDelay at the end, then fades out. The callback runs as the fade-out
    /// starts, not after it finishes.
    /// </summary>
    private System.Collections.IEnumerator ReadDialogueBoxRoutine(Dialogue dialogue, bool showMessage, System.Action<bool> callback)
	{
		AlphaTransition(DialogueBoxR, 1f, 1.5f);

		StandardUI standardUI = DialogueBoxR.GetComponent<StandardUI>();
		Text dialogueNameUI = standardUI.PrimaryText;
		Text dialogueTextUI = standardUI.SecondaryText;

		dialogueNameUI.text = dialogue.SpeakerName;
		dialogueTextUI.text = string.Empty;

		// Typing waits until the box passes 0.75 alpha, about half a second at speed 1.5.
		while (DialogueBoxR.alpha <= 0.75f)
		{
			yield return null;
		}

		for (int i = 0; i < dialogue.DialogueContent.Length; i++)
		{
			AudioClip audio = dialogue.DialogueContent[i].SpeechVoice;
			string text = dialogue.DialogueContent[i].DialogueText;

			if (audio != null)
			{
				AudioManager.instance.Play2DSoundFX(audio);
			}

			for (int j = 1; j <= text.Length; j++)
			{
				dialogueTextUI.text = text.Substring(0, j);
				yield return new WaitForSeconds(TextDisplaySpeed);
			}
			
			yield return new WaitForSeconds(EndTextDelay);
		}

		yield return new WaitForSeconds(EndDialogueDelay);

		AlphaTransition(DialogueBoxR, 0f, 1.5f);

        callback(showMessage);
	}
}
