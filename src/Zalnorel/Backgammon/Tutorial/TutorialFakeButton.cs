/*
 * Forwards only the first click to targetButton's onClick listeners. Every later click is ignored,
 * since alreadyClicked is never reset.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using UnityEngine;
    using UnityEngine.UI;

    public class TutorialFakeButton : MonoBehaviour
    {
        public Button targetButton;

        private bool alreadyClicked = false;

        public void OnClick()
        {
            if (alreadyClicked)
            {
                return;
            }

            alreadyClicked = true;

            targetButton.onClick.Invoke();
        }
    }
}
