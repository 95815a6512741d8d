/*
 * After each dice roll, fires the animator trigger and OnCallNext when the current player has the
 * configured color. Awake fills in missing turn manager and dice references before OnEnable
 * subscribes to dice.onRolled.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TutorialWaitNextPlayerDiceRoll : MonoBehaviour
    {
        [Header("Configuration")]
        public Player.PlayerColor player;

        [Header("Animator")]
        public string triggerName = "Slide";

        [Header("Scene References")]
        [Tooltip("If left blank, will search the scene for a Turn object.")]
        public Turn turnManager;

        [Tooltip("If left blank, will search the scene for a Dice object.")]
        public Dice dice;

        public Animator animator;

        public UnityEvent OnCallNext;

        void Reset()
        {
            // Editor-only default that picks the first Animator on this object or its parents.
            this.animator = GetComponentInParent<Animator>();
        }

        void Awake()
        {
            if (turnManager == null)
            {
                turnManager = FindObjectOfType<Turn>();
            }

            if (dice == null)
            {
                dice = FindObjectOfType<Dice>();
            }
        }

        void OnEnable()
        {
            dice.onRolled.AddListener(OnTurnStart);
        }

        void OnDisable()
        {
            dice.onRolled.RemoveListener(OnTurnStart);
        }

        private void OnTurnStart()
        {
            // Rolls by the other color are ignored. The color is read from the turn manager when
            // the roll event arrives.
            if (turnManager.CurrentPlayer().Color == player)
            {
                animator.SetTrigger(triggerName);
                OnCallNext.Invoke();
            }
        }

        
    }

}
