/*
 * Runs one level. Start looks up the singleton managers and initializes them in order: paths,
 * units from StartingUnits, UI, audio, then the camera. It seeds score and cash, pushes Play mode
 * and computes shield coverage. One frame later PostStart may open the unit or tactical panel.
 * Each frame, Update calls the activeUnits delegate while in Play mode, and on a left click it
 * raycasts to collect items, relink nodes in tactic mode or place a selected ability on the
 * ground. UI handlers store a selected element first, and BuyUnit, SellUnit, UpgradeUnit and
 * DeployAbility read their slot or ability from it. On a win, LevelEnd converts the run's totals
 * into saved player rewards.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.OffenseTD.Core.Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Of these objectives, this class checks only Destroy, through the TotalObjectsToDestroy setter.
/// </summary>
public enum Objective { Destroy, Reach, Elimination, Escort }

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Running totals for the level. Score and cash are pushed to the UI by AddScore and AddCash,
	/// while tech and crystal are only stored until LevelEnd scales and saves them.
	/// </summary>
	private int score, cash, tech, crystal;


	#region Objective
	[Header("Objective")]
	public Objective LevelObjective;
	[TextArea]
	public string ObjectiveDescription;
	#endregion

	#region Starting Points
	[Header("Starting Points")]
	public int StartingScore;
	public int StartingCash;
	/// <summary>
	/// LevelEnd divides Score by this to pick a reward tier: at least 1.0 gives full rewards, at
	/// least 0.5 halves them, anything lower quarters them.
	/// </summary>
	public int TargetScore = 1000;
	/// <summary>
	/// Base credit award for a win, scaled down by the score tier in LevelEnd.
	/// </summary>
	public int CreditReward = 100;
	/// <summary>
	/// Handed to PathNavigation.Initialize in Start.
	/// </summary>
	public UnitSetup[] StartingUnits;
    #endregion

    #region Ability
    [Header("Ability")]
    public int[] StartingAbilityAmount;

	[Tooltip("Check to allow the same ability to be added more than once to the same unit")]
	public bool CumulativeAbility;
    #endregion

    #region Layer Mask
    [Header("Layer Mask")]
	public LayerMask GroundLayer;
	public LayerMask InteractableElements;
	#endregion

	#region Global Settings Access
	[Header("Settings")]
	public GameSettings GameSettings;
	public Transform ShieldEfect;
	[Tooltip("Enter tactical view on game start")]
	public bool ShowTacticalOnStart;
	#endregion

	#region Sound
	[Header("Sound")]
	public AudioClip BackgroundMusic;
	public AudioClip TacticalEnterSFX;
	public AudioClip TacticalExitSFX;
	#endregion

	#region Scene
	[Header("Scene")]
	public string MainMenuScene, NextLevelScene;
	#endregion

	[Space(10)]

	public GameObject ActiveRange;
	public float ActiveRangeDistance = 20;

	#region Unit Range
	[Header("Unit")]
	[Range(1, 6)]
	public int UnitSlot = 5;
	public float UnitSpacing = 5;
	public bool targetNearest = true;
    #endregion

    #region Fast Foward
    /// <summary>
    /// Recomputed on every left click and mirrored into cameraFollow.onUI.
    /// </summary>
    private bool pointerOverGameObject;
	/// <summary>
	/// Last element passed to SetSelectUIElement. BuyUnit, SellUnit and UpgradeUnit read a
	/// UISlotClickEvent from it, and DeployAbility reads an AbilityClickEvent.
	/// </summary>
	private Transform selectedUIElement;
	/// <summary>
	/// Set through UnitToPurchase before BuyUnit runs, and cleared after a successful purchase.
	/// </summary>
	private Unit unitToPurchase;

	[Range(1, 5)]
	public float FastFowardSpeed = 2;
	private bool inFastFoward;
    #endregion

	private RaycastHit hit;

	public delegate void OnTactical();
	public OnTactical onTactical;

	public delegate void ActiveUnits();
	/// <summary>
	/// Multicast delegate: ActiveRange adds a tower's ActiveUnit when it enters the range trigger
	/// and removes it on exit. Update invokes it once per frame, only in Play mode.
	/// </summary>
	public ActiveUnits activeUnits;

	private int totalObjectsToDesrtoy;

	#region Parameters
	private CameraFollow cameraFollow;
	private PathManager pathManager;
	private PathNavigation pathNavigation;
	private PoolManager poolManager;
	private UIManager uiManager;
	#endregion

	public int Score
	{
		get
		{
			return score;
		}
	}

	public Unit UnitToPurchase
	{
		set
		{
			unitToPurchase = value;
		}
	}
	public bool FastFowardMode
	{
		get
		{
			return inFastFoward;
		}
	}
	public int TotalObjectsToDestroy
	{
		get
		{
			return totalObjectsToDesrtoy;
		}

		set
		{
			// Under the Destroy objective, storing a count of zero or less calls LevelEnd(true)
			// immediately.
			totalObjectsToDesrtoy = value;
			if (LevelObjective == Objective.Destroy && totalObjectsToDesrtoy <= 0)
			{
				LevelEnd(true);
			}
		}
	}

	/// <summary>
	/// History of modes. The top entry is the value copied into Global.currentMode.
	/// </summary>
	private Stack<GameMode> gameModeStack = new Stack<GameMode>();

	#region Singleton
	public static GameManager instance;
	#endregion

	private bool _inputDisabled;
	public bool InputDisabled { get { return _inputDisabled; } set { _inputDisabled = value; } }

	/// <summary>
	/// Assigning the singleton in Awake makes instance available to other components by the time
	/// their Start runs.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		// Without GameSettings, Start stops here and none of the managers are initialized.
		if (GameSettings == null)
		{
			Debug.LogWarning("Game Settings is missing");
			return;
		}
		else
		{
			// Cash carried in through PlayerCash replaces the inspector's StartingCash.
			if (PlayerCash.GameCash)
			{
				StartingCash = PlayerCash.GameCash.CashTaken;
			}
		}

		// Runs that are not missions send the challenge settings before setup continues.
		if (!PlayerCash.GameCash.Mission)
		{
			PlayerCash.GameCash.SendChallengeSettings();
		}




		cameraFollow = CameraFollow.instance;
		pathManager = PathManager.instance;
		pathNavigation = PathNavigation.instance;
		poolManager = PoolManager.instance;
		uiManager = UIManager.instance;
		// cameraFollow is left out of this check because it is replaced from the main camera
		// further down.
		if (pathManager == null || pathNavigation == null || poolManager == null || uiManager == null)
		{
			Debug.LogWarning("One or more core component is missing");
			return;
		}

		pathManager.Initialize();

		pathNavigation.Initialize(StartingUnits);

		uiManager.Initialize(GameSettings, ObjectiveDescription);
		AudioManager.instance.Initialize(BackgroundMusic);

		// The CameraFollow on the UI's main camera overrides the singleton lookup and is pointed
		// at the first unit.
		cameraFollow = uiManager.MainCamera.GetComponent<CameraFollow>();
		cameraFollow.Initialize(pathNavigation.GetFirstUnitT());

		// The assignment inside each call seeds the field and the UI display in one step.
		uiManager.SetScore(score = StartingScore);
		uiManager.SetCash(cash = StartingCash);

		// Play becomes the bottom of the mode stack.
		PushModeStack(GameMode.Play);

		SetupShield();

		if (PlayerCash.GameCash.Mission)
		{
			uiManager.ReadDialogueBox(0, "Objective", ObjectiveDescription, 5);
		}
		else
		{
			uiManager.DialogueBoxR.alpha = 0;
		}

		// PostStart runs one frame later, after the other components' Start methods have run.
		StartCoroutine(WaitForStart());
	}

	private IEnumerator WaitForStart()
	{
		yield return null;
		PostStart();
	}

	private void PostStart()
	{
		// With no lead unit, the unit panel is opened by simulating a click on it.
		if (pathNavigation.GetFirstUnitT() == null)
		{
			uiManager.UnitR.GetComponent<UIClickEvent>().OnClick();
		}
		if (ShowTacticalOnStart)
		{
			uiManager.TacticR.GetComponent<UIClickEvent>().OnClick();
		}
	}

	void Update()
	{
		if (Global.currentMode == GameMode.Play && activeUnits != null)
		{
			activeUnits();
		}

		// A click is handled in two passes: a raycast against InteractableElements for the current
		// mode, then a UI check and a separate ground raycast for placing an ability.
		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			if (Physics.Raycast(ray, out hit, 1000, InteractableElements))
			{
				Transform hittedT = hit.transform;
				switch (Global.currentMode)
				{
					case GameMode.Play:
						// A hit object is checked for both components, so one carrying both is
						// collected twice.
						var activeAbility = hittedT.GetComponent<CollectableAbility>();
						if (activeAbility != null)
						{
							activeAbility.Collect();
							cameraFollow.ResetDoubleClick();
						}
						var collectable = hittedT.GetComponent<Collectable>();
						// Only collectables flagged PlayerCollected respond to a click.
						if (collectable != null && collectable.PlayerCollected)
						{
							collectable.Collect();
							cameraFollow.ResetDoubleClick();
						}
						break;
					case GameMode.Tactic:
						// In tactic mode, clicking a Node changes its route link unless input has
						// been disabled.
						if (!_inputDisabled)
						{
							Node node = hittedT.GetComponent<Node>();
							if (node != null)
							{
								pathManager.UpdateLink(node);
							}
						}
						break;
				}
			}

			pointerOverGameObject = EventSystem.current.IsPointerOverGameObject(0);
			if (!pointerOverGameObject)
			{
				// An ability is placed only when the click is not over UI and the selected element
				// is an ability button. The ground raycast overwrites hit.
				if (selectedUIElement != null && selectedUIElement.GetComponent<AbilityClickEvent>() != null)
				{
					if (Physics.Raycast(ray, out hit, 1000, GroundLayer))
					{
						DeployAbility(hit);

						cameraFollow.ResetDoubleClick();
					}
				}
				cameraFollow.onUI = false;
			}
			else
			{
				cameraFollow.onUI = true;
			}
		}
	}

	public void SpawnAbility(ActiveAbility activeAbility, Vector3 position)
	{
		// Gets the collectable prefab for the ability from UIManager. Nothing spawns if it returns
		// null.
		var abilityToSpawn = uiManager.GetCollectableAbility(activeAbility);
		if (abilityToSpawn != null)
		{
			var abilityT = poolManager.Spawn(abilityToSpawn.transform, position, Quaternion.identity);
			abilityT.GetComponent<CollectableAbility>().Initialize(activeAbility);
		}
	}

	public void DeployAbility(RaycastHit hit)
	{
		var abilityAttribute = selectedUIElement.GetComponent<AbilityClickEvent>().AbilityAttribute;
		// The ability is spawned AbilityElevation above the ground hit point with the prefab's
		// rotation. The selection is cleared afterwards, so the next click does not place another.
		Vector3 elevation = new Vector3(0, uiManager.AbilityElevation, 0);
		var activeAbility = poolManager.Spawn(abilityAttribute.ActiveAbilityUI.transform, hit.point + elevation, abilityAttribute.ActiveAbilityUI.transform.rotation);
		uiManager.ActivateAbility(activeAbility, abilityAttribute);
		selectedUIElement = null;
	}

	public void SellUnit()
	{
		var slotIndex = selectedUIElement.GetComponent<UISlotClickEvent>().SlotIndex;

		if (!(pathNavigation.GetUnit(slotIndex).IsSellable))
			return;

		// The sold unit is moved to the last occupied slot by adjacent swaps, then that slot is
		// sold and cleared. Example: with 4 units and slot 1 sold, swaps (1,2) and (2,3) carry it
		// to slot 3, and the units formerly in slots 2 and 3 end up in slots 1 and 2.
		var unitSlot = pathNavigation.GetTotalUnits();
        for (var i = slotIndex; i < unitSlot - 1; ++i)
        {
            pathNavigation.SwapUnitT(i, i + 1, false);
        }
		AddCash(pathNavigation.GetUnit(unitSlot - 1).SellUnit());
		pathNavigation.SetUnit(unitSlot - 1, null);

		SetupShield();
		uiManager.RefreshUnitUISlot();
	}

    private int _endStageSell;
	public int EndSell { get { return _endStageSell; } }
	/// <summary>
	/// Adds up SellUnit for every slot from last to first, caching the running total in
	/// _endStageSell for EndSell.
	/// </summary>
	int EndStageSell()
	{
		int endSell = 0;
		int unitSlot = pathNavigation.GetTotalUnits();
		for (int i = unitSlot; i > 0; i--)
		{
			endSell += pathNavigation.GetUnit(i - 1).SellUnit();
			_endStageSell = endSell;
		}

		return endSell;
	}
	public void BuyUnit()
	{
		var slotIndex = selectedUIElement.GetComponent<UISlotClickEvent>().SlotIndex;

		// A purchase is refused only when cash would go negative. With cash 100 and price 100 it
		// succeeds and leaves 0.
		if (cash - unitToPurchase.Price < 0)
			return;

		AddCash(-unitToPurchase.Price);
		pathNavigation.CreateUnit(unitToPurchase, slotIndex);
		unitToPurchase = null;

		SetupShield();
		uiManager.RefreshUnitUISlot();

		// Puts the camera back on the first unit after the purchase.
		RefocusCameraOnUnit();
	}

	public void UpgradeUnit()
	{
		var slotIndex = selectedUIElement.GetComponent<UISlotClickEvent>().SlotIndex;
		var unit = pathNavigation.GetUnit(slotIndex);

		int upgradePrice = unit.GetUpgradePrice();
		// Same affordability rule as BuyUnit. Shield coverage is recalculated only when the
		// upgraded unit is a shield unit.
		if (cash - upgradePrice < 0)
			return;

		AddCash(-upgradePrice);

		unit.UpgradeLevel++;
		if (unit.IsShieldUnit)
			SetupShield();

		uiManager.RefreshUnitUISlot();
		uiManager.ShowUpgradeUnitOption(slotIndex);
	}

	/// <summary>
	/// This method trigger unit swap event in PathNavigation
	/// </summary>
	/// <param name="firstSlot"></param>
	/// <param name="secondSlot"></param>
	public void SwapUnitSlot(Transform firstSlot, Transform secondSlot)
	{
		pathNavigation.SwapUnitT(firstSlot.GetComponent<UISlotClickEvent>().SlotIndex, secondSlot.GetComponent<UISlotClickEvent>().SlotIndex, true);
		uiManager.RefreshUnitUISlot();
	}

	/// <summary>
	/// This method passthrough the request to the PathNavigation
	/// </summary>
	public void CreateUnit(Unit unit, int slotIndex)
	{
		pathNavigation.CreateUnit(unit, slotIndex);
	}

	public void SetSelectUIElement(Transform uiElement)
	{
		selectedUIElement = uiElement;
		if (uiElement == null)
		{
			uiManager.CloseSubUI();
		}
	}

	public Transform GetSelectedUIElement()
	{
		return selectedUIElement;
	}

	public void AddScore(int amount)
	{
		score += amount;
		uiManager.SetScore(score);
	}

	public void AddCash(int amount)
	{
		cash += amount;
		uiManager.SetCash(cash);
	}

	public void AddTech(int amount)
	{
		tech += amount;
	}

	public void AddCrystal(int amount)
	{
		crystal += amount;
	}


	public int GetCash()
	{
		return cash;
	}
	public int GetTech()
	{
		return tech;
	}

	public int GetCrystal()
	{
		return crystal;
	}

	/// <summary>
	/// This method pass through the requests to the CameraFollow
	/// </summary>
	public void RefocusCameraOnUnit(bool disableDragMode = false)
	{
		if (disableDragMode)
		{
			cameraFollow.dragMode = false;
		}
		cameraFollow.Target = pathNavigation.GetFirstUnitT();
	}

	/// <summary>
	/// This method set the new game mode in the Global class for other class to access
	/// </summary>
	public void PushModeStack(GameMode newMode)
	{
		gameModeStack.Push(newMode);
		Global.currentMode = newMode;
	}

	public void PopModeStack()
	{
		if (gameModeStack.Count != 0)
		{
			gameModeStack.Pop();
			Global.currentMode = gameModeStack.Peek();
		}
	}

	public bool ToggleFastFoward()
	{
		// Returns the new state. Turning fast forward off restores a time scale of 1.
		inFastFoward = !inFastFoward;
		Time.timeScale = inFastFoward ? FastFowardSpeed : 1;
		return inFastFoward;
	}

	/// <summary>
	/// This method pass the request to PathNavigation
	/// </summary>
	public Unit GetUnitTransform(int index)
	{
		return pathNavigation.GetUnit(index);
	}

	public void CheckTotalUnits()
	{
		StartCoroutine(CheckTotalUnitsRoutine());
	}

	/// <summary>
	/// Counts units one frame after the request, and loses the level when none remain.
	/// </summary>
	IEnumerator CheckTotalUnitsRoutine()
	{
		yield return null;
		if (GetTotalUnits() <= 0)
		{
			LevelEnd(false);
		}
	}

	/// <summary>
	/// This method get the number of unit present
	/// </summary>
	/// <returns></returns>
	public int GetTotalUnits()
	{
		return pathNavigation.GetTotalUnits();
	}

	/// <summary>
	/// This method get the shield unit and expand their space protection
	/// </summary>
	public void SetupShield()
	{
		// Builds a map from slot to extra shield power. Each shield unit covers the slots within
		// its ShieldUnitRange on both sides, clamped to 0 and UnitSlot, and overlapping coverage
		// keeps the highest power. A shield unit's own slot gets 0 from itself but can be raised
		// by a neighbour. Example: a shield at slot 2 with range 1 and power 5 gives 1→5, 2→0,
		// 3→5.
		var unitIndex = pathNavigation.GetShieldUnitIndex().ToArray();
		Dictionary<int, float> shieldWithExtraPower = new Dictionary<int, float>();
		for (int i = 0; i < unitIndex.Length; i++)
		{
			var unit = pathNavigation.GetUnit(unitIndex[i]);
			float shieldPower = unit.ExtraSP;
			int shieldUnitRange = unit.ShieldUnitRange;
			for (int j = Mathf.Max(0, unitIndex[i] - shieldUnitRange); j <= Mathf.Min(unitIndex[i] + shieldUnitRange, UnitSlot); j++)
			{
				if (j == unitIndex[i])
				{
					if (!shieldWithExtraPower.ContainsKey(j))
					{
						shieldWithExtraPower.Add(j, 0);
					}
				}
				else if (!shieldWithExtraPower.ContainsKey(j))
				{
					shieldWithExtraPower.Add(j, shieldPower);
				}
				else
				{
					shieldWithExtraPower[j] = Mathf.Max(shieldWithExtraPower[j], shieldPower);
				}
			}
		}
		pathNavigation.ActivateShield(shieldWithExtraPower);
	}

	public void LevelEnd(bool win)
	{
		if (win)
		{
			// In a mission, the cleared level's index + 1 becomes CurrentUnlockedLevel, unless
			// that value is already higher.
			for (int i = 0; i < GameSettings.Levels.Length; i++)
			{
                if (GameSettings.Levels[i] == SceneManager.GetActiveScene().name)
				{
                    if (PlayerData.Data.CurrentUnlockedLevel <= i && PlayerCash.GameCash.Mission)
					{
                        PlayerData.Data.CurrentUnlockedLevel = i + 1;
					}
				}
			}
			// Credits become (Credits − CashTaken) + cash left + tier award + sell reward.
			// Example: Credits 500, CashTaken 200, cash 150, CreditReward 100, score 600/1000
			// (tier 0.5, award 50) and no sell reward gives 650.
			int creditsBalance = PlayerData.Data.Credits - PlayerCash.GameCash.CashTaken;
			int creditsAward = CreditReward;
			int creditToReward = GetCash();
            int sellReward = 0;
            // Units are sold for a reward only in missions played outside the Tutorial scene.
            if (PlayerCash.GameCash.Mission)
			{
                if (SceneManager.GetActiveScene().name!="Tutorial")
				{
                    sellReward = MissionTrue();
				}
			}
			int techsBalance = tech;
			int currentTech = PlayerData.Data.Tech;
			int crystalBalance = crystal;
			int currentCrystals = PlayerData.Data.Crystals;

			float percentageScore = ((float)Score / (float)TargetScore);
			int _scoreStatus;
			if (percentageScore >= 1)
			{
				creditsAward = CreditReward;
				techsBalance = tech;
				crystalBalance = crystal;
				_scoreStatus = 2;
			}
			else if (percentageScore >= 0.5f)
			{
				// Integer division truncates: tech 7 at the half tier adds 3.
				creditsAward = creditsAward / 2;
				techsBalance = tech / 2;
				crystalBalance = crystal / 2;
				_scoreStatus = 1;
			}
			else
			{
				creditsAward = creditsAward / 4;
				techsBalance = tech / 4;
				crystalBalance = crystal / 4;
				_scoreStatus = 0;
			}
            PlayerData.Data.Credits = creditsBalance + creditToReward + creditsAward + sellReward;
			PlayerData.Data.Tech = currentTech + techsBalance;
			PlayerData.Data.Crystals = currentCrystals + crystalBalance;

			int tempScore = 0;

            // In a mission, the visited level is marked complete. Only a new best score updates
            // ScoreAchieved and ScoreStatus and adds the improvement to OverallScore: a best of
            // 400 beaten by 650 adds 250.
            if (PlayerCash.GameCash.Mission)
			{
				for (int i = 0; i < PlayerData.Data.VisitedLevels.Count; i++)
				{
                    if (PlayerData.Data.VisitedLevels[i].Name == SceneManager.GetActiveScene().name)
					{
                        PlayerData.Data.VisitedLevels[i].Completed = true;

						// Data checking
						if (score > PlayerData.Data.VisitedLevels[i].ScoreAchieved)
						{
							int currentScore = PlayerData.Data.VisitedLevels[i].ScoreAchieved;
							PlayerData.Data.VisitedLevels[i].ScoreAchieved = score;
                            PlayerData.Data.VisitedLevels[i].ScoreStatus = _scoreStatus;
                            print(score - PlayerData.Data.VisitedLevels[i].ScoreAchieved);
							tempScore = score - currentScore;
						}
					}
				}
			}
            else
            {
                // A challenge run records its score and win, and adds the fixed challenge rewards
                // on top of the tiered ones.
                PlayerCash.GameCash.ChallengeScore = score;
                PlayerCash.GameCash.ChallengeWin = true;
                PlayerData.Data.Credits += PlayerCash.GameCash.ChallengeCashReward;
                PlayerData.Data.Crystals += PlayerCash.GameCash.ChallengeCrystalReward;
                PlayerData.Data.Tech += PlayerCash.GameCash.ChallengeTechReward;
            }

            print(tempScore);
            PlayerData.Data.OverallScore += tempScore;


            // SearchInfo is set by the first win outside the Tutorial scene.
            if (PlayerData.Data.SearchInfo == false)
			{
                if (SceneManager.GetActiveScene().name != "Tutorial")
				{
					PlayerData.Data.SearchInfo = true;
				}
			}

			// Data is saved before the cumulative OverallScore is reported to the leaderboard.
			PlayerData.Data.Save();
			ReportScore(PlayerData.Data.OverallScore);

			uiManager.ShowCompletedScreen(win);
		}
		else
		{
			// A loss only shows the completed screen and leaves player data untouched.
			uiManager.ShowCompletedScreen(win);
		}
	}
					int MissionTrue()
					{
						int endSell = EndStageSell();
						// 80% of the total sell value, truncated: 125 gives 100.
						int sellReward = (int)(endSell * 0.8f);

						return sellReward;
					}

					void ReportScore(long scoreToReport)
					{
						Social.ReportScore(scoreToReport, "LEADERBOARD_ID", (bool success) => {
							Debug.Log("Reported score to leaderboard " + success);
						});
					}
			}

			[System.Serializable]
			public struct Coordinate
			{
				public int x;
				public int y;

				public Coordinate(int x, int y)
				{
					this.x = x;
					this.y = y;
				}

				/// <summary>
				/// Casting truncates toward zero, so (2.7, -2.7) becomes (2, -2).
				/// </summary>
				public Coordinate(float x, float y)
				{
					this.x = (int)x;
					this.y = (int)y;
				}
			}
