/*
 * Drives one location button on the location menu. SetupDisplayInfo or SetLocation must supply the
 * Location before Lock, Unlock or the highlight methods are called, because they use it directly.
 * Unlocking wires the button to store the selection and then start the game. Starting the game
 * fades the menu out and launches play after fadeOutTime. Highlight events fire only on changes of
 * state and never for locked locations.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using Zalnorel.Backgammon.Tutorial;

namespace Zalnorel.Backgammon.UI
{
    public class LocationMenu : MonoBehaviour
    {
        public Button locationButton;
        public Image locationImage;
        public Image locationTextImage;
        public GameObject lockerObject;
        public TextMeshProUGUI unlockText;
        public TextMeshProUGUI goalText;
        public TextMeshProUGUI goalNumber;
        [Space]
        public Image[] lockerKeys;

        private ScreenManager screenManager;
        private int locationIndex;
        private Location location;
        private LocationGoalManager locationManager; 
        private Animation animation;
        public UnityEvent OnHighlightOn;
        public UnityEvent OnHighlightOff;
        public float fadeOutTime;
        public string LocationId
        {
            get { return location.levelID; }                
        }
        bool highlighted;
        /// <summary>
        /// Locked art is tinted dark grey (60/255 on each channel) with alpha 200/255.
        /// </summary>
        private static Color lockedColor = new Color(60f / 255f, 60f / 255f, 60f / 255f, 200f / 255f);
        private static Color unlockedColor = Color.white;
        private LevelingScreenDirector levelingScreenDirector;

        [SerializeField]
        private GameObject locationMasteredVFX;
        [SerializeField]
        private GameObject locationMasteryBar;

        private void Awake()
        {
            animation = GetComponent<Animation>();
            highlighted = false;
        }
        void Start()
        {
            // These come from parent objects or a singleton during Start, so clicks or animation
            // callbacks before Start would find them unset.
            screenManager = GetComponentInParent<ScreenManager>();
            levelingScreenDirector = GetComponentInParent<LevelingScreenDirector>();
            locationManager = LocationGoalManager.Instance;     
        }
        /// <summary>
        /// The lock state is changed without animation or sound.
        /// </summary>
        public void ChangeLockState(bool available)
        {         
            if (available)
                Unlock(false);
            else
                Lock(false);        
        }
        public void Lock(bool playAnim = true)
        {
            locationImage.color = lockedColor;
            locationTextImage.color = lockedColor;
            lockerObject.SetActive(true);
            // The Location object itself is also locked, so other code reading Locked sees the
            // same state.
            location.Lock();
            locationButton.interactable = false;
            if (playAnim)
                animation.Play("Anim_Locked");          
        }
        public void Unlock(bool playAnim = true)
        {
            locationImage.color = unlockedColor;
            locationTextImage.color = unlockedColor;
            location.Unlock();
            lockerObject.SetActive(false);
            locationButton.interactable = true;
            // The pair added by an earlier Unlock is removed first, so the button holds one pair
            // of handlers. LocationSet is added before OnClick so the selection is stored before
            // the game-start flow begins.
            locationButton.onClick.RemoveListener(LocationSet);
            locationButton.onClick.RemoveListener(OnClick);
            locationButton.onClick.AddListener(LocationSet);
            locationButton.onClick.AddListener(OnClick);
            if (playAnim)
            {
                animation.Play("Anim_Unlocking");
                AudioController.Play("sfx_menu_ui_button_unlock_level");
            }
        }
        public void SetLocation(Location location) => this.location = location;

        public void SetupDisplayInfo(int index, Location location)
        {
            locationIndex = index;
            this.location = location;
            locationImage.sprite = location.backImage;
            locationTextImage.sprite = location.textImage;            
            unlockText.text = location.UnlockLevel.ToString();

            // A mastered location shows the mastered effect whether or not it is locked. Otherwise
            // the mastery bar is shown only for unlocked locations.
            if (location.Mastered)
            {
                //Se a location estiver dominada
                // - Habilita o efeito de dominada
                // - Esconde a Barra de dominada
                locationMasteredVFX.SetActive(true);
                locationMasteryBar.SetActive(false);
            }
            else if (!location.Locked)
            {
                //Se a location não estiver lockada e não estiver dominada
                // - Habilita a barra de dominada
                locationMasteryBar.SetActive(true);
            }
            else if (location.Locked)
            {
                //Se a location estiver bloqueada e não estiver dominada
                // - Desativa a barra de dominada
                locationMasteryBar.SetActive(false);
            }
        }

        public void SetAnchorToCenter()
        {           
            RectTransform rectTransform = GetComponent<RectTransform>();
            rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        }

        public void HighlightLocation()
        {
            if (location.Locked)
                return;
            // The flag makes OnHighlightOn fire once per change, so repeated calls do not fire it
            // again until HideLocation clears it.
            if (!highlighted)
            {
                highlighted = true;               
                OnHighlightOn.Invoke();
            }
        }
        public void HideLocation()
        {
            if (location.Locked)
                return;
            if (highlighted)
            {
                highlighted = false;
                OnHighlightOff.Invoke();
            }
        }

        public Location GetLocation()
        {
            if (location == null)
                Debug.LogError("Location not assigned to LocationManager yet");         
            return location;
        }

        public void UnlockAnimationOver()
        {
            // This advances the leveling screen's event flow; it needs a LevelingScreenDirector
            // among the parents.
            levelingScreenDirector.ExecuteNextEventOnFlow();
        }

        private void OnClick()
        {
            AudioController.Play("sfx_menu_ui_button_select-location");

            // Analytics records the chosen level id together with the AI used for the black
            // player.
            AnalyticsManager.Log_Game_GameCreated(location.levelID, Zalnorel.Backgammon.AI.PlayerAIManager.GetPlayerAI(Player.PlayerColor.BLACK).id);

            // fade-Out animation of main menu 
            screenManager.Show("Panel FadeOut");

            // play game after the fade-Out
            Invoke("PlayGame", fadeOutTime);      
        }
        private void LocationSet()
        {
            // The selected location is stored on the shared goal manager before OnClick, which
            // relies on it.
            locationManager.SetSelectedLocation(location);

            // Desativar o tutorial inicial, caso o player 
            // tenha executado o tutorial, e mude de local antes de jogar.
            TutorialManager.activateTutorial = false;
        }
        private void PlayGame()
        {
            AudioController.Play("sfx_menu_ui_button_play");
            AppController.PlayGame(true);
        }
    }
}
