/*
 * A damaging barrier tied to a generator. Units on layer 12 that enter its trigger take 1000
 * damage. After one second, and then every 2.5 seconds, it checks whether Generator is gone; once
 * it is, the barrier turns off its collider, sound and particles, disables the linked objective
 * and stops checking.
 */
using UnityEngine;
using MirzaBeig.ParticleSystems;

namespace Assets.OffenseTD.Core.Gameplay
{
    public class DefenseGrid : MonoBehaviour
    {
        public Transform Generator;
        public ParticleSystems[] Ps;
        public MultipleObjective OtherObjective;
        public GameObject Sound;

        private void Start()
        {
            InvokeRepeating("Listener", 1, 2.5f);
        }

        private void OnTriggerEnter(Collider col)
        {
            if (col.gameObject.layer == 12)
            {
                BaseUnit unit = col.gameObject.GetComponent<BaseUnit>();
                unit.ApplyDamage(1000f);
            }
        }

        private void Listener()
        {
            // Unity's overloaded equality makes a destroyed Generator compare equal to null, so
            // destroying it in play triggers this branch.
            if(Generator == null)
            {               
                GetComponent<BoxCollider>().enabled = false;
                Sound.SetActive(false);
                for (int i = 0; i < Ps.Length; i++) { Ps[i].stop(); }
                if(OtherObjective != null) { OtherObjective.DisableObjective(); }
                CancelInvoke("Listener");
            }
        }
    }
}
