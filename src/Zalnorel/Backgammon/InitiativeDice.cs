/*
 * Rolls the initiative dice one after another, drawing each random value from a pool that shrinks
 * as values are used. Each result is reported through onRolled when its animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zalnorel.Backgammon
{
    public class InitiativeDice : MonoBehaviour
    {
        [SerializeField]
        private Die[] dice;
        public UnityEngine.Events.UnityEvent onDiceTossed;
        public RolledDieEvent onRolled;

        private int intiativesRolled = 0;

        /// <summary>
        /// Each rolled value is removed, so two random draws never tie: if the first is 4, the
        /// second comes from {1, 2, 3, 5, 6}.
        /// </summary>
        private List<int> initiativeAvailableRolls = new List<int>(new int[] { 1, 2, 3, 4, 5, 6 });

        public void RollInitiative(int value = 0)
        {
            if (value == 0)
            {
                value = initiativeAvailableRolls[UnityEngine.Random.Range(0, initiativeAvailableRolls.Count)];
            }
            initiativeAvailableRolls.Remove(value);
            dice[intiativesRolled].Roll(value);
            onDiceTossed.Invoke();
        }

        public void OnDieRollAnimationEnd()
        {
            // Skipped while the app is resuming, so no roll is counted or reported.
            if (AppController.IsResuming())
                return;

            intiativesRolled++;
            if (intiativesRolled > dice.Length)
                return;

            onRolled.Invoke(dice[intiativesRolled - 1].Value);       
        }

    }

    [System.Serializable]
    public class RolledDieEvent : UnityEngine.Events.UnityEvent<int>
    { }
}
