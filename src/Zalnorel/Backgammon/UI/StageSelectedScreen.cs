using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI
{
    /// <summary>
    /// Controls StageSelecteScreen UI.
    /// </summary>
    public class StageSelectedScreen : AnimatorScreen
    {
        private ScreenManager screenManager;
        private bool init;

        LocationGoalManager locationManager;

        [Header("Stage Selected Settings")]
        /// <summary>
        /// Image of a closed lock.
        /// </summary>
        public Image lockImage;

        /// <summary>
        /// Image of the current location's name.
        /// </summary>
        public Image locationNameImage;

        /// <summary>
        /// Image of the current location's board.
        /// </summary>
        public Image locationBoardImage;

        /// <summary>
        /// Image of the current location's dice.
        /// </summary>
        public Image locationDiceImage;

        /// <summary>
        /// Progress bar, indicates how many locations the player needs to unlock until be able to play in the current location.
        /// </summary>
        public Slider goalProgressBar;

        /// <summary>
        /// Description of the goal to be achieved by the player.
        /// </summary>
        public TextMeshProUGUI goalDescText;

        /// <summary>
        /// Goal to be achieved by the player.
        /// </summary>
        public TextMeshProUGUI goalNumber;

        /// <summary>
        /// Play button. Plays the game in the selected location.
        /// </summary>
        public Button playButton;

        /// <summary>
        /// Lock images of the location.
        /// </summary>
        [Space]
        public Image[] lockerKeys;

        /// <summary>
        /// Called every time the screen is opened.
        /// </summary>
        public override void OnShow()
        {
            base.OnShow();
            // Setup runs on every show so the sprites follow the current selection. Init runs only
            // once.
            Setup();
            if (!init)
            {
                Init();
            }
        }

        /// <summary>
        /// Inits variables.
        /// </summary>
        private void Init()
        {
            screenManager = FindObjectOfType<ScreenManager>();

            init = true;
        }

        /// <summary>
        /// Sets up the screen with the location information.
        /// </summary>
        private void Setup()
        {
            // The manager is looked up again on every show rather than cached.
            locationManager = FindObjectOfType<LocationGoalManager>();
            // A location must already be selected. A null here would throw on the next line.
            Location loc = locationManager.GetSelectedLocation();

            locationNameImage.sprite = loc.textImage;
            locationBoardImage.sprite = loc.backImage;
            // Removing before adding keeps exactly one PlayGame listener across repeated shows.
            // Without it, one click would start play once for each time the screen had opened.
            playButton.onClick.RemoveListener(PlayGame);
            playButton.onClick.AddListener(PlayGame);
        }

        /// <summary>
        /// Called when user pushes play button.
        /// </summary>
        private void PlayGame()
        {
            AudioController.Play("sfx_menu_ui_button_play");
            AppController.PlayGame(true);
        }
    }
}
