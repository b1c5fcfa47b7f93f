using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.OffenseTD.Core.Gameplay
{
    public class ComponentRotator : MonoBehaviour
    {
        /// <summary>
        /// This will rotate the component in espace
        /// Set the rotation speed in inspector
        /// </summary>
        public float RotationSpeed;

        private Transform _toRotate;
        private float _smoothing;

        private void Start()
        {
            _toRotate = GetComponent<Transform>();
            StartCoroutine(RotateComponent());
        }

        private IEnumerator RotateComponent()
        {
            while(true)
            {
                _smoothing = RotationSpeed * Time.deltaTime;
                _toRotate.Rotate(Vector3.up * _smoothing);
                // Each step turns RotationSpeed times the current frame's deltaTime, ten steps a
                // second. For example, speed 90 at 60 fps turns 1.5 degrees per step, 15 degrees
                // per second.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
