/*
 * Tutorial dialog screen. SetupWindow fills in the title and message and then shows the dialog
 * panel. The skip button hides that panel again. Start finds the scene's ScreenManager once and
 * wires only the skip button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zalnorel.Backgammon.Audio;

namespace Zalnorel.Backgammon.UI
{
    public class TutorialScreen : AnimatorScreen
    {

        private ScreenManager scr;

        [SerializeField]
        private GameObject dialogPanel;

        [SerializeField]
        private TextMeshProUGUI windowTitleText;

        [SerializeField]
        private TextMeshProUGUI messageText;

        [SerializeField]
        private Button tapButton;

        [SerializeField]
        private Button skipButton;

        void Start()
        {
            scr = FindObjectOfType<ScreenManager>();

            skipButton.onClick.AddListener(Skip);
        }

        public void SetupWindow(string title, string message)
        {
            windowTitleText.text = title;
            messageText.text = message;
            dialogPanel.SetActive(true);
        }

        public void Lessons()
        {
        }

        /// <summary>
        /// Only the dialog panel is turned off. The screen itself is not hidden through scr.
        /// </summary>
        void Skip()
        {
            dialogPanel.SetActive(false);
        }
    }
}
