using UnityEngine;
using Assets.OffenseTD.Core.Levels;

namespace Assets.OffenseTD.Core.Managers
{
    /// <summary>
    /// Singleton kept across scenes that carries the run's money into a level, and whether the
    /// run is a mission or a challenge together with the challenge's settings and rewards.
    /// </summary>
    public class PlayerCash : MonoBehaviour
    {
        public static PlayerCash GameCash;

        public int CashTaken;
        public bool Mission = true;

        [Header("Challenge")]
        public ChallengeInfo ChallengeInfo;
        public int ChallengeScore;
        public bool ChallengeWin;
        public int ChallengeCashReward;
        public int ChallengeCrystalReward;
        public int ChallengeTechReward;

        private int _command;
        private UnitSetup[] _units;
        private int _objectiveNumber;
        private string _objective;

        /// <summary>
        /// As PlayerData: the first instance becomes GameCash and survives scene loads, any later
        /// copy destroys its own GameObject.
        /// </summary>
        private void Awake()
        {
            if (GameCash == null)
            {
                DontDestroyOnLoad(gameObject);
                GameCash = this;
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Keeps the settings of the challenge about to be played. objectiveNumber: 0 travel,
        /// 1 escort, 2 destroy.
        /// </summary>
        public void SetChallengeSettings(int command, UnitSetup[] units, ChallengeInfo info, int objectiveNumber, string objective)
        {
            _command = command;
            _units = units;
            ChallengeInfo = info;
            _objectiveNumber = objectiveNumber;
            _objective = objective;
        }

        /// <summary>
        /// Replaces the level's own squad, slot count and objective with the challenge's. Called
        /// by GameManager.Start before the path and the interface are set up.
        /// </summary>
        public void SendChallengeSettings()
        {
            GameManager gameManager = GameManager.instance;
            gameManager.StartingUnits = _units;
            gameManager.UnitSlot = _command;
            switch (_objectiveNumber)
            {
                case 0:
                    gameManager.LevelObjective = Objective.Elimination;
                    break;
                case 1:
                    gameManager.LevelObjective = Objective.Escort;
                    break;
                case 2:
                    gameManager.LevelObjective = Objective.Destroy;
                    break;
            }
            gameManager.ObjectiveDescription = _objective;
        }

        /// <summary>
        /// The level starts with the ability amounts stored in the player data, matched by name
        /// with the game settings' abilities; an ability with no stored entry starts at 0.
        /// </summary>
        public void CheckAbilityStatus()
        {
            Ability[] abilities = GameManager.instance.GameSettings.Abilities;
            int[] amounts = new int[abilities.Length];
            for (int i = 0; i < abilities.Length; i++)
            {
                foreach (var stored in PlayerData.Data.Abilities)
                {
                    if (stored.Name == abilities[i].AbilityName)
                    {
                        amounts[i] = stored.Amount;
                    }
                }
            }
            GameManager.instance.StartingAbilityAmount = amounts;
        }

        /// <summary>
        /// Called in every scene. In a level nothing changes; back in a menu after a challenge,
        /// a win is recorded in the player data and play returns to missions.
        /// </summary>
        public void CheckMission()
        {
            if (Mission || GameManager.instance != null)
            {
                return;
            }
            if (ChallengeWin)
            {
                PlayerData.Data.Challenges[ChallengeInfo.DataIndex].SetValues(ChallengeScore, true);
                PlayerData.Data.Save();
            }
            Mission = true;
            CashTaken = 0;
            ChallengeInfo = null;
            ChallengeScore = 0;
            ChallengeWin = false;
            ChallengeCashReward = 0;
            ChallengeCrystalReward = 0;
            ChallengeTechReward = 0;
            _units = null;
        }
    }
}
