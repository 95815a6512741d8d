/*
 * Quit confirmation screen: the yes button, wired in Start, calls AppController.ExitGame with
 * true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI
{
    public class QuitScreen : BaseScreen
    {
        public Button yesButton;
        void Start()
        {
            yesButton.onClick.AddListener(YesButton);
        }

        void YesButton()
        {
            AppController.ExitGame(true);
        }

    }
}
