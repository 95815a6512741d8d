/*
 * Animator-based screen that turns on both power-up objects when it starts and also holds a
 * doubleObject reference.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    public class DiceScreen : AnimatorScreen
    {
        public GameObject powerUpA;
        public GameObject powerUpB;
        public GameObject doubleObject;

        private void Start() 
        {
            powerUpA.SetActive(true);
            powerUpB.SetActive(true);
        }
    }
}
