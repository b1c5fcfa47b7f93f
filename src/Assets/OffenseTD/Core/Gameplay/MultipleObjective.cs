/*
 * An optional objective that reacts to layer 12 colliders. On the first entry it places a blue
 * indicator at Location, plays dialogue number Dialogue, enables the MaterialSwap on Location and
 * turns off its own trigger. With ByDestruction set, it also polls every second until Destroyable
 * is destroyed, then plays the same dialogue once. DefenseGrid calls DisableObjective to hide the
 * indicator once its generator is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.OffenseTD.Core.Managers;
using Assets.OffenseTD.Core.UI;

namespace Assets.OffenseTD.Core.Gameplay
{
    public class MultipleObjective : MonoBehaviour
    {
        public bool ByDestruction;
        public Transform Destroyable;
        public Transform Location;
        public int Dialogue;

        private StandardUI _indicator;

        private void Start()
        {
            if (ByDestruction)
            {
                InvokeRepeating("MessageDisplay", 1, 1);
            }            
        }

        private void OnTriggerEnter(Collider col)
        {
            if(col.gameObject.layer == 12)
            {
                DisplayOptionalObjective(Dialogue);
                // Turning the collider off makes the objective fire only once.
                GetComponent<BoxCollider>().enabled = false;
            }
        }

        private void DisplayOptionalObjective(int dialogue)
        {
            _indicator = UIManager.instance.CreateIndicator(Location, Color.blue, true);
            UIManager.instance.ReadDialogueBox(dialogue, string.Empty, string.Empty, 5);
            Location.GetComponent<MaterialSwap>().enabled = true;
        }

        public void DisableObjective()
        {
            // If the trigger was never entered there is no indicator, and the call does nothing.
            if(_indicator != null)
            {
                _indicator.GetComponentInChildren<Image>().enabled = false;
                _indicator.gameObject.SetActive(false);
            }
        }

        private void MessageDisplay()
        {
            if (Destroyable == null)
            {
                UIManager.instance.ReadDialogueBox(Dialogue, string.Empty, string.Empty, 5);
                // Polling stops after the first detection, so the message is played once.
                CancelInvoke("MessageDisplay");
            }
        }
    }
}
