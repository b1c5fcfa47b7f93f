/*
 * At Start, changes the Damage of every listed Tower once: with Increase set each gains Amount,
 * otherwise each loses Amount, for example Damage 20 with Amount 5 becomes 25 or 15.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets.OffenseTD.Core.Managers;

namespace Assets.OffenseTD.Core.Gameplay
{
    public class DamageControll : MonoBehaviour
    {
        public bool Increase;
        public float Amount;
        public Transform TowerHolder;
        public List<Transform> Turrets = new List<Transform>();
        
        private void Start()
        {
            // Outside a mission a reduction is cancelled by zeroing Amount, so the subtraction
            // below leaves damage unchanged; an increase applies either way.
            if (!PlayerCash.GameCash.Mission && !Increase) { Amount = 0f; }

            if (TowerHolder != null)
            {
                for (int i = 0; i < TowerHolder.childCount; i++)
                {
                    // Children are appended after any turrets already assigned in the inspector,
                    // and both sets receive the change.
                    Turrets.Add(TowerHolder.GetChild(i)); 
                }
            }

            if (Increase && Turrets != null)
            {
                for (int i = 0; i < Turrets.Count; i++)
                {
                    Tower turret = Turrets[i].GetComponent<Tower>();
                    // Nothing in this component reverses the change afterwards.
                    turret.Damage += Amount;                   
                }
            }
            else if (!Increase && Turrets != null)
            {
                for (int i = 0; i < Turrets.Count; i++)
                {
                    Tower turret = Turrets[i].GetComponent<Tower>();
                    turret.Damage -= Amount;
                }
            }
        }
    }
}
