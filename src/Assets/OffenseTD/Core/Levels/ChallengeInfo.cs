/*
 * Drives one entry in a challenge list. On Start it reads the saved score and finished flag for
 * DataIndex from PlayerData, unlocks itself when the player's unlocked level reaches
 * ChallengeNumber, styles its title, score panel, lock and tint to match, and clears the shared
 * mission and reward text fields. BecomeSelected fills those shared fields, registers the entry
 * with ChallengeManager and PlayerCash, and wires the shared start button to LevelLoader. Starting
 * hands the setup and rewards to PlayerCash.GameCash and then loads the Level scene. Once a
 * challenge has been finished, its rewards are reduced.
 */
using Assets.OffenseTD.Core.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.OffenseTD.Core.Levels
{
    public class ChallengeInfo : MonoBehaviour
    {
        public ChallengeManager ChallengeManager;

        // OBJECT HOLDERS
        [Header("Object Holders")]
        public GameObject Challenges;
        public GameObject CashObj;
        public GameObject CrystalObj;
        public GameObject TechObj;
        public GameObject ScoreInfo;
        public GameObject Title;
        public GameObject Lock;

        // INITIALIZERS
        [Header("Initializers")]
        public int DataIndex;
        public int ChallengeNumber;
        /// <summary>
        /// Can be ticked in the inspector; Start only ever sets it to true, so a preset true stays
        /// unlocked whatever the saved level.
        /// </summary>
        public bool Unlocked;
        public string Level;
        public Button ChallegeStarter;
        public Text Score;
        /// <summary>
        /// Replaced in Start by the saved score, so any inspector value is not shown.
        /// </summary>
        public int CurrentScore;

        // CHALLENGE DESCRIPTION
        [Header("Challenge Descriptors")]
        public string Name;
        public string ChallengeType;
        [TextArea] public string Description;
        public Text MissionTitle;
        public Text MissionDescription;

        // REWARDS
        [Header("Rewards")]
        public int CashReward;
        public int CrystalReward;
        public int TechReward;

        // CHALLENGE SETUP
        [Header("Challenge Setters")]
        public int Command;
        public UnitSetup[] Units;
        [Tooltip("0 - travel, 1 - escort, 2 - destroy")]
        [Range(0, 2)] public int ObjectiveNumber;
        [TextArea] public string Objective;

        private Text _cashText;
        private Text _crystalText;
        private Text _techText;
        private Button _myButton;

        /// <summary>
        /// Set once in Start; it picks full or reduced rewards both for the display in
        /// BecomeSelected and for the payout in SetRewards.
        /// </summary>
        private bool _finished;

        private void Start()
        {
            _myButton = GetComponent<Button>();
            // Runs before the score text is written at the end of Start, which reads CurrentScore.
            GetValues(PlayerData.Data.Challenges[DataIndex].Score, PlayerData.Data.Challenges[DataIndex].FinishedOnce);
            

            // For example, a saved CurrentUnlockedLevel of 3 unlocks the challenges numbered 1 to
            // 3.
            if (PlayerData.Data.CurrentUnlockedLevel >= ChallengeNumber)
            {
                Unlocked = true;
            }

            if (Unlocked)
            {
                _myButton.interactable = true;
                var text = Title.GetComponentInChildren<Text>();
                text.text = Name;
                ScoreInfo.SetActive(true);
                Lock.SetActive(false);
                var myColor = GetComponent<Image>();
                myColor.color = new Color(1f, 1f, 1f, 0.45f);
            }

            else
            {
                var text = Title.GetComponentInChildren<Text>();
                text.text = ChallengeNumber + " - Locked";
                ScoreInfo.SetActive(false);
                _myButton.interactable = false;
                Lock.SetActive(true);
                var myColor = GetComponent<Image>();
                myColor.color = new Color(0f, 0f, 0f, 1f);
            }

            // The start button stays hidden until an entry is selected and SetMission shows it
            // again.
            ChallegeStarter.gameObject.SetActive(false);
            // BecomeSelected writes to these cached texts, so it depends on Start having run
            // first.
            _cashText = CashObj.GetComponentInChildren<Text>();
            _crystalText = CrystalObj.GetComponentInChildren<Text>();
            _techText = TechObj.GetComponentInChildren<Text>();
            MissionTitle.text = "Select a mission to begin";
            MissionDescription.text = string.Empty;

            _cashText.text = string.Empty;
            _crystalText.text = string.Empty;
            _techText.text = string.Empty;
            Score.text = CurrentScore.ToString();
        }

        private void GetValues(int score, bool finished)
        {
            CurrentScore = score;
            _finished = finished;
        }

        /// <summary>
        /// Shows the rewards that SetRewards will pay, sets the mission text, tints this entry
        /// yellow and arms the start button through SetMission.
        /// </summary>
        public void BecomeSelected()
        {
            if (!_finished)
            {
                _cashText.text = CashReward.ToString();
                _crystalText.text = CrystalReward.ToString();
                _techText.text = TechReward.ToString();
            }
            else
            {
                // Integer division rounds down: a repeat run with rewards of 25 cash, 12 crystal
                // and 9 tech shows 12, 2 and 1.
                int halfCash = CashReward / 2;
                int fifthCrystal = CrystalReward / 5;
                int fifthTech = TechReward / 5;
                _cashText.text = halfCash.ToString();
                _crystalText.text = fifthCrystal.ToString();
                _techText.text = fifthTech.ToString();
            }
            MissionTitle.text = ChallengeType;
            MissionDescription.text = Description;
            ChallengeManager.GetChallenge(this);
            var myColor = GetComponent<Image>();
            myColor.color = new Color(1f, 0.92f, 0.016f, 0.45f);
            SetMission();
        }

        private void SetMission()
        {
            ChallegeStarter.gameObject.SetActive(true);
            ChallegeStarter.GetComponent<Image>().color = new Color(1f, 0.92f, 0.016f, 1f);
            // LevelLoader passes this entry to SetChallengeSettings, and this line also stores it
            // directly on GameCash.
            PlayerCash.GameCash.ChallengeInfo = this;
            // The shared start button keeps only the handler of the entry selected last.
            ChallegeStarter.onClick.RemoveAllListeners();
            ChallegeStarter.onClick.AddListener(LevelLoader);
        }

        private void LevelLoader()
        {
            // When Level is empty, a click does nothing: no settings, credits or rewards are set
            // and no scene loads.
            if (!string.IsNullOrEmpty(Level))
            {
                PlayerCash.GameCash.Mission = false;
                PlayerCash.GameCash.SetChallengeSettings(Command, Units, this, ObjectiveNumber, Objective);
                // CashTaken is only set when it is still 0, so a repeat start keeps the credits
                // already moved into play. Above 500 credits exactly 500 move; at 500 or fewer
                // every credit moves. Credits keep them: GameManager.LevelEnd takes CashTaken back.
                if (PlayerCash.GameCash.CashTaken == 0 && PlayerData.Data.Credits > 500)
                {
                    PlayerCash.GameCash.CashTaken = 500;
                }
                else if (PlayerCash.GameCash.CashTaken == 0 && PlayerData.Data.Credits <= 500)
                {
                    PlayerCash.GameCash.CashTaken = PlayerData.Data.Credits;
                }

                SetRewards();
                LoadingScreenManager.LoadScene(Level);
            }
        }

        /// <summary>
        /// Uses the same split as BecomeSelected, so the payout stored on GameCash matches the
        /// figures shown: full rewards before the first finish, and afterwards half the cash and a
        /// fifth of the crystal and tech, rounded down.
        /// </summary>
        private void SetRewards()
        {
            if (!_finished)
            {
                PlayerCash.GameCash.ChallengeCashReward = CashReward;
                PlayerCash.GameCash.ChallengeCrystalReward = CrystalReward;
                PlayerCash.GameCash.ChallengeTechReward = TechReward;
            }
            else
            {
                PlayerCash.GameCash.ChallengeCashReward = CashReward / 2;
                PlayerCash.GameCash.ChallengeCrystalReward = CrystalReward / 5;
                PlayerCash.GameCash.ChallengeTechReward = TechReward / 5;
            }
        }
    }
}
