/*
 * A component that only carries a public Enable flag, with no behaviour of its own.
 */
using UnityEngine.Events;
using UnityEngine;

namespace Assets.OffenseTD.Core.Gameplay
{    
    public class Enabler : MonoBehaviour
    {
        public bool Enable;
    }
}
