/*
 * Animator-based screen that holds references to the undo and re-roll buttons.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    public class DoUndoScreen : AnimatorScreen
    {
        public GameObject undoButton;
        public GameObject reRollButton;

        void Start()
        {
        }
    }
}
