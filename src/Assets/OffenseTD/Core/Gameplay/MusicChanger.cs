/*
 * A trigger zone that reacts when a layer 12 collider enters. It switches the background music to
 * BgMusic, can show a one-time dialogue message and deactivates the ToDisable objects. After a
 * switch, Reenable keeps the collider off for 10 seconds, so entries in that window do nothing.
 * With ChangeMusic false, _willNotChange blocks every later switch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.OffenseTD.Core.Managers;
using Assets.OffenseTD.Core.UI;

namespace Assets.OffenseTD.Core.Gameplay
{    
    public class MusicChanger : MonoBehaviour
    {
        public AudioClip BgMusic;
        public BoxCollider Collider;

        [Tooltip("If false -> will not change music a 2nd time, if true -> will change music multiple times")]
        public bool ChangeMusic;
        private bool _willNotChange;

        public GameObject[] ToDisable;

        public bool ReadNewMessage;
        public int MessageNumber;

        private void OnTriggerEnter(Collider col)
        {
            if(col.gameObject.layer == 12)
            {
                // The switch is skipped when SongCheck returns true for BgMusic or when a one-time
                // switch has already happened.
                if(!AudioManager.instance.SongCheck(BgMusic) && !_willNotChange)
                {                    
                    if (!ChangeMusic) { _willNotChange = true; }
                    AudioManager.instance.ChangeMusic(BgMusic);
                    Collider.enabled = false;
                    StartCoroutine(Reenable());
                }

                // A MessageNumber of 0 or below never shows. Clearing ReadNewMessage makes the
                // message appear at most once.
                if(ReadNewMessage && MessageNumber > 0)
                {
                    UIManager.instance.ReadDialogueBox(MessageNumber, string.Empty, string.Empty, 5);
                    ReadNewMessage = false;                    
                }

                if(ToDisable != null)
                {
                    for (int i = 0; i < ToDisable.Length; i++)
                    {
                        // These objects are deactivated on every entry, even when the music did
                        // not change.
                        ToDisable[i].SetActive(false);
                    }
                }
            }
        }

        private IEnumerator Reenable()
        {
            yield return new WaitForSeconds(10);            
            // The collider comes back even after a one-time switch, so the message and disabling
            // steps can still run on later entries.
            Collider.enabled = true;
        }
    }
}
