/*
 * Lets the player trade a raid's tech reward against its credit reward before launching it. Two
 * counters start at the defaults and move in opposite directions one point per button press. Each
 * move shifts a multiplier by 0.1 and recomputes the shown rewards from
 * TargetDetails.SelectedInfo. The last computed rewards are cached and passed to DoMapRaid when
 * the raid launches, after which the level select UI refreshes its resource display.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.OffenseTD.Core.UI;

namespace Assets.OffenseTD.Core.Managers
{
    public class PriorityManagement : MonoBehaviour
    {
        public Text TechPriority;
        public Text CashPriority;
        public Text TechToGive;
        public Text CashToGive;
        public Text CrystalsToGive;
        public AudioClip ErrorSound;
        public AudioClip NormalSound;
        public int DefaultTechPriority = 5;
        public int DefaultCashPriority = 5;

        /// <summary>
        /// _tPrio and _cPrio are the shown counters; _tMod and _cMod are added to the 0.5 base
        /// multiplier for tech and credits.
        /// </summary>
        private int _tPrio;
        private int _cPrio;
        private float _tMod;
        private float _cMod;
        /// <summary>
        /// Rewards from the last SetRaidRewards call, read by MapRaid.
        /// </summary>
        private int _cash;
        private int _tech;

        public Image Energy;
        public Sprite EnergyS;
        public Sprite Crystal;
        public Text CrystalCost;

        public TargetDetails TargetDetails;
        public LevelSelectUI LevelSelectUI;

        /// <summary>
        /// Resets the counters to the defaults but not the modifiers, which are 0 on a fresh
        /// component; TargetDetails.SelectedInfo must already be set when this runs.
        /// </summary>
        private void Start()
        {
            TechPriority.text = DefaultTechPriority.ToString();
            CashPriority.text = DefaultCashPriority.ToString();
            _tPrio = DefaultTechPriority;
            _cPrio = DefaultCashPriority;
            SetRaidRewards(TargetDetails.SelectedInfo.TechToGive, TargetDetails.SelectedInfo.CreditsToGive, TargetDetails.SelectedInfo.CrystalsToGive);
        }

        public void SetRaidRewards(int tech, int cash, int crystals)
        {
            // When both counters are back at 5, the modifiers are zeroed, discarding float drift
            // from repeated 0.1 steps; the check uses 5, not the Default fields.
            if (_tPrio == 5 && _cPrio == 5)
            {
                _tMod = 0;
                _cMod = 0;
            }
            // Each base reward is scaled by 0.5 plus its modifier and rounded: tech 100 and
            // credits 200 at 5/5 give 50 and 100, and one step toward tech gives 100 × 0.6 = 60
            // and 200 × 0.4 = 80.
            float modified = tech;
            modified *= (0.5f + _tMod);
            tech = Mathf.RoundToInt(modified);

            modified = cash;
            modified *= (0.5f + _cMod);
            cash = Mathf.RoundToInt(modified);

            _cash = cash;
            _tech = tech;

            TechToGive.text = tech.ToString();
            CashToGive.text = cash.ToString();
            // Crystals are shown as passed, unaffected by the priorities.
            CrystalsToGive.text = crystals.ToString();
        }

        /// <summary>
        /// 0 moves a point from tech to credits and 1 does the reverse; any other value is ignored
        /// without a sound.
        /// </summary>
        public void Priority(int priority)
        {
            switch (priority)
            {
                case 0:
                    // With the 5/5 defaults the counters always sum to 10, so tech ranges from 0
                    // to 10 and its multiplier 0.5 + _tMod runs from 0 to 1.0.
                    if (_tPrio > 0 && _cPrio < 11)
                    {
                        _tPrio--;
                        _cPrio++;
                        _tMod -= .1f;
                        _cMod += .1f;
                        TechPriority.text = _tPrio.ToString();
                        CashPriority.text = _cPrio.ToString();
                        SetRaidRewards(TargetDetails.SelectedInfo.TechToGive, TargetDetails.SelectedInfo.CreditsToGive, TargetDetails.SelectedInfo.CrystalsToGive);
                        AudioManager.instance.Play2DSoundFX(NormalSound);
                    }
                    else
                    {
                        // A blocked step rewrites the unchanged counters and plays the error sound
                        // instead.
                        TechPriority.text = _tPrio.ToString();
                        CashPriority.text = _cPrio.ToString();
                        AudioManager.instance.Play2DSoundFX(ErrorSound);
                    }
                    break;

                case 1:
                    if (_tPrio < 11 && _cPrio > 0)
                    {
                        _tPrio++;
                        _cPrio--;
                        _tMod += .1f;
                        _cMod -= .1f;
                        TechPriority.text = _tPrio.ToString();
                        CashPriority.text = _cPrio.ToString();
                        SetRaidRewards(TargetDetails.SelectedInfo.TechToGive, TargetDetails.SelectedInfo.CreditsToGive, TargetDetails.SelectedInfo.CrystalsToGive);
                        AudioManager.instance.Play2DSoundFX(NormalSound);
                    }
                    else
                    {
                        TechPriority.text = _tPrio.ToString();
                        CashPriority.text = _cPrio.ToString();
                        AudioManager.instance.Play2DSoundFX(ErrorSound);
                    }
                    break;
            }
        }

        /// <summary>
        /// Uses the rewards cached by the last SetRaidRewards call (Start or a step).
        /// </summary>
        public void MapRaid()
        {
            // DoMapRaid receives credits first, then tech.
            TargetDetails.SelectedInfo.DoMapRaid(_cash, _tech);
            LevelSelectUI.SetResourceValues();
        }
    }
}
