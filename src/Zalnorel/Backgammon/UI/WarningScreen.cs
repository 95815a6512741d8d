using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace Zalnorel.Backgammon.UI
{
    /// <summary>
    /// Warns the user if he wants to resume or erase last match in the current location.
    /// </summary>
    public class WarningScreen : AnimatorScreen
    {
        private ScreenManager scrn;
        /// <summary>
        /// Text to be displayed on the warning screen.
        /// </summary>
        public TextMeshProUGUI messageText;

        /// <summary>
        /// Button to positive answer.
        /// </summary>
        public Button yesButton;

        /// <summary>
        /// Button to negative answer.
        /// </summary>
        public Button noButton;

        /// <summary>
        /// Flag to indicate if screen is in Resume or Restart mode.
        /// </summary>
        public bool resume;

        /// <summary>
        /// Start is called before the first frame update.
        /// </summary>
        void Start()
        {
            // Start runs once, so the message follows the value resume has at that moment.
            // Changing resume later changes what the buttons do but not the text.
            scrn = FindObjectOfType<ScreenManager>();
            if (resume)
            {
                messageText.text = LocalizationManager.GetLocalizedString("STRING_FTUE_RESUMEMATCH");
            }
            else
            {
                messageText.text = LocalizationManager.GetLocalizedString("STRING_FTUE_OVERRIDEMATCH");
            }
            yesButton.onClick.AddListener(YesButton);
            noButton.onClick.AddListener(NoButton);
        }

        /// <summary>
        /// Called when user selects the positive answer.
        /// </summary>
        private void YesButton()
        {
            LocationGoalManager locationGoal = LocationGoalManager.Instance;
            // Resetting this first means only the resume path leaves it true.
            locationGoal.resumed = false;
            // Both handlers build this same path and must keep it identical.
            var pathStart = Application.persistentDataPath + "/lastBoardData";

            if (resume)
            {
                locationGoal.resumed = resume;
                AppController.PlayGame(true);
            }
            else
            {
                // File.Delete does nothing if the file is absent.
                File.Delete(pathStart);
                AppController.PlayGame(true);
            }
        }

        /// <summary>
        /// Called when user selects the negative answer.
        /// </summary>
        private void NoButton()
        {
            var pathStart = Application.persistentDataPath + "/lastBoardData";

            // Declining to resume discards the save and starts fresh. Declining to overwrite only
            // hides the screen and keeps the save.
            if (resume)
            {
                File.Delete(pathStart);
                AppController.PlayGame(true);
            }
            else
            {
                scrn.Hide();
            }
        }
    }
}
