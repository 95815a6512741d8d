/*
 * Keeps one persistent audio object that picks background music for the current scene and plays
 * sound effects through AudioController. A later copy destroys itself in Awake, and the static
 * Instance is cleared only when the registered copy is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Zalnorel.Backgammon.Audio
{
    public class AudioManager : MonoBehaviour
    {

        private static AudioManager instance;
        public static AudioManager Instance { get { return instance; } }

        private LocationGoalManager locationGoalManager;

        void Awake()
        {
            if (instance != null)
            {
                Destroy(gameObject);
                return;
            }

            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        void Start()
        {
            // PlayTheme depends on this cached reference to read the selected location.
            locationGoalManager = LocationGoalManager.Instance;
            PlayTheme();
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        #region THEMES
        public void PlayTheme()
        {
            // No music is started in the "Launch" scene. The "Menu" scene, or having no selected
            // location, plays "ThemeMusic"; any other scene plays the selected location's audio
            // item.
            if (SceneManager.GetActiveScene().name == "Launch") return;

            if (locationGoalManager.GetSelectedLocation() == null || SceneManager.GetActiveScene().name == "Menu")
            {
                AudioController.PlayMusic("ThemeMusic", 1.0f, 0, 0);
            }
            else
            {
                AudioController.PlayMusic(locationGoalManager.GetSelectedLocation().audioItemID, 1.0f, 0, 0);
            }
        }
        public void PlayTheme(string theme) {
            AudioController.PlayMusic (theme, 1.0f, 0f, 0f);
        }

        public void StopTheme()
        {
            AudioController.StopMusic(0.3f);
        }
        #endregion

        #region SFX
        public void PlaySFX(string audioItem, float delay = 0f)
        {
            // A zero delay uses AudioController's short overload; any other delay is passed
            // through the longer overload.
            if (delay != 0f)
            {
                AudioController.Play(audioItem, 1f, delay, 0f);

            }
            else
            {
                AudioController.Play(audioItem);
            }
        }
        #endregion

    }
}
