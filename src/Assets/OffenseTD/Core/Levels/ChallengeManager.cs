using UnityEngine;
using UnityEngine.UI;

namespace Assets.OffenseTD.Core.Levels
{
    /// <summary>
    /// Keeps track of the challenge selected in the list, so only one entry shows as selected.
    /// </summary>
    public class ChallengeManager : MonoBehaviour
    {
        private ChallengeInfo _selected;

        /// <summary>
        /// The entry selected before gets back the unlocked look ChallengeInfo.Start gives it.
        /// </summary>
        public void GetChallenge(ChallengeInfo info)
        {
            if (_selected != null && _selected != info)
            {
                _selected.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.45f);
            }
            _selected = info;
        }
    }
}
