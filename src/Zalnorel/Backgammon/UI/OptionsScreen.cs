/*
 * Runs the options menu's music and sound buttons. Each keeps a volume level from 0 to 3 that
 * steps down on every press and wraps from 0 back to 3. Start restores the saved levels from
 * LocalUserSettings to pick the icons and shows the bundle version. Each press updates the icon,
 * sets the audio category volume and saves the new level.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.Audio;
using TMPro;

namespace Zalnorel.Backgammon.UI
{
    public class OptionsScreen : AnimatorScreen
    {

        private LocationGoalManager locationGoal;

        [Header("Options Menu")]
        public Button languageButton;
        public Button soundButton;
        public Button musicButton;
        public Button pushButton;
        public Button facebookConnectButton;
        public Button privacyButton;
        public Button contactUsButton;
        public TextMeshProUGUI versionText;

        public Image musicIcon;
        public Image sfxIcon;

        [Header("Icons")]
        public Sprite[] soundIcons;
        public Sprite[] musicIcons;
        public Sprite[] languageIcons;
        public Sprite[] pushIcons;

        /// <summary>
        /// Levels index the sprite arrays directly, so soundIcons and musicIcons each need at least
        /// four entries. The saved levels must lie within 0 to 3. The default of 3 is replaced in
        /// Start.
        /// </summary>
        private int sfxVolume = 3;
        private int musicVolume = 3;

        void Start()
        {
            locationGoal = LocationGoalManager.Instance;
            musicButton.onClick.AddListener(MusicButton);
            soundButton.onClick.AddListener(SFXButton);


            versionText.text = SystemInfoManager.BundleVersion;


            InitSpriteIcons();
        }

        private void InitSpriteIcons()
        {
            
            // Only the icons are set from the saved levels here. No category volume is applied at
            // startup in this class.
            LoadVolumes();
            musicIcon.sprite = musicIcons[musicVolume];
            sfxIcon.sprite = soundIcons[sfxVolume];
        }

        public void MusicButton()
        {
            // Each press goes 3 to 2 to 1 to 0. From 0 the value drops to -1, which wraps to 3, so
            // a press at level 0 sets full volume.
            musicVolume--;

            if (musicVolume == -1)
            {
                musicVolume = 3;
            }
            
            musicIcon.sprite = musicIcons[musicVolume];


            // Levels 1, 2 and 3 map to 0.25, 0.5 and 1. Music level 0 sets 0.001, while SFX level
            // 0 sets 0.
            switch (musicVolume)
            {
                case 0:
                    AudioController.SetCategoryVolume("Music", 0.001f);
                    break;
                case 1:
                    AudioController.SetCategoryVolume("Music", 0.25f);
                    break;
                case 2:
                    AudioController.SetCategoryVolume("Music", 0.50f);
                    break;
                case 3:
                    AudioController.SetCategoryVolume("Music", 1f);
                    break;
                default:
                    break;
            }

            // Saved after the change, so the next Start restores this level.
            LocalUserSettings.MusicVolumeLevel = musicVolume;





        }

        public void SFXButton()
        {

          sfxVolume--;

            if (sfxVolume == -1)
            {
                sfxVolume = 3;
            }
            
            sfxIcon.sprite = soundIcons[sfxVolume];

            switch (sfxVolume)
            {
                case 0:
                    AudioController.SetCategoryVolume("SFX", 0f);
                    break;
                case 1:
                    AudioController.SetCategoryVolume("SFX", 0.25f);
                    break;
                case 2:
                    AudioController.SetCategoryVolume("SFX", 0.50f);
                    break;
                case 3:
                    AudioController.SetCategoryVolume("SFX", 1f);
                    break;
                default:
                    break;
            }

            LocalUserSettings.SFXVolumeLevel = sfxVolume;

        }

        private void LoadVolumes()
        {
            musicVolume = LocalUserSettings.MusicVolumeLevel;
            sfxVolume = LocalUserSettings.SFXVolumeLevel;
        }
    }
}
