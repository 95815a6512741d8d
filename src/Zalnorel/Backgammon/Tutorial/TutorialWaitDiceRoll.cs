/*
 * Fires the animator trigger each time the dice report a roll while this component is enabled. An
 * empty Dice reference is filled from the scene.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TutorialWaitDiceRoll : MonoBehaviour
    {
        [Header("Animator")]
        public string triggerName = "Slide";

        [Header("Scene References")]
        [Tooltip("If left blank, will search the scene for a Dice object.")]
        public Dice dice;

        public Animator animator;

        void Awake()
        {
            // Resolved in Awake so that OnEnable can subscribe to dice.onRolled.
            if (dice == null)
            {
                dice = FindObjectOfType<Dice>();
            }
        }

        void OnEnable()
        {
            dice.onRolled.AddListener(OnDiceRolled);
        }

        void OnDisable()
        {
            dice.onRolled.RemoveListener(OnDiceRolled);
        }

        private void OnDiceRolled()
        {
            animator.SetTrigger(triggerName);
        }
    }
}
