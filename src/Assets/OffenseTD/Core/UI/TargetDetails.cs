using UnityEngine;
using Assets.OffenseTD.Core.Levels;

namespace Assets.OffenseTD.Core.UI
{
    /// <summary>
    /// Details of the map target the player has selected.
    /// </summary>
    public class TargetDetails : MonoBehaviour
    {
        public LevelInfo SelectedInfo;
    }
}
