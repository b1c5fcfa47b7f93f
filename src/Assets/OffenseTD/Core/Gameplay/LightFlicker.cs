/*
 * Makes the attached Light flicker forever. A coroutine started in Start switches it on and off,
 * and each phase lasts a random time between MinSpeed and MaxSpeed seconds.
 */
using System.Collections;

using System.Collections.Generic;
using UnityEngine;

namespace Assets.OffenseTD.Core.Gameplay
{
    public class LightFlicker : MonoBehaviour
    {
        /// <summary>
        /// Sets the speed range
        /// </summary>
        public float MinSpeed;
        public float MaxSpeed;
        private Light _light;

        private void Start()
        {
            _light = GetComponent<Light>();
            StartCoroutine(Flicker());
        }

        IEnumerator Flicker()
        {
            while(true)
            {
                _light.enabled = true;
                // Float Random.Range includes both ends; for example, 0.05 and 0.2 give phases
                // anywhere from 0.05 to 0.2 seconds.
                yield return new WaitForSeconds(Random.Range(MinSpeed, MaxSpeed));
                _light.enabled = false;
                yield return new WaitForSeconds(Random.Range(MinSpeed, MaxSpeed));
            }
        }
    }
}
