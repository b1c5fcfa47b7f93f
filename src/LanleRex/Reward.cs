/*
 * Serializable reward record: a unit label, an integer amount and a display sprite.
 */
using UnityEngine;

namespace LanleRex
{
    [System.Serializable]
    public class Reward
    {
        public string unit;
        public int reward;
        public Sprite sprite;
    }
}
