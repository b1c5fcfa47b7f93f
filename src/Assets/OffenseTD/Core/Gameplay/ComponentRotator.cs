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
                _smoothing = RotationSpeed * 0.1f;
                _toRotate.Rotate(Vector3.up * _smoothing);
                // Each step turns a tenth of RotationSpeed, ten steps a second. For example, speed
                // 90 turns 9 degrees per step, 90 degrees per second.
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
