/*
 * Shows a location's goal sentence. It picks a localization key from the goal type and from
 * whether the total is 1, then formats the text field with the reached count and total. The
 * location comes from the "LastLocation" player preference when gameOverFeedback is set, and from
 * the menu otherwise. Initialize runs once goals load and again on every goal update for any
 * location.
 */
using System;
using TMPro;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocationTypeText : MonoBehaviour
    {
        [SerializeField]
        private bool gameOverFeedback;
        [SerializeField]
        private LocationMenu menu;

        /// <summary>
        /// Each pair holds the plural key at index 0 and the singular key at index 1, matching what
        /// CheckIfSingular returns.
        /// </summary>
        private static string[] localizedKeyGoal_Play = new string[2] { 
            "STRING_GOAL_PLAY",
            "STRING_GOAL_PLAY_SINGULAR" };

        private static string[] localizedKeyGoal_Win = new string[2] {
            "STRING_GOAL_WIN",
            "STRING_GOAL_WIN_SINGULAR" };

        private static string[] localizedKeyGoal_Hit = new string[2] {
            "STRING_GOAL_HIT",
            "STRING_GOAL_HIT_SINGULAR" };

        private static string[] localizedKeyGoal_Move = new string[2] {
            "STRING_GOAL_MOVE",
            "STRING_GOAL_MOVE_SINGULAR" };

        private TextMeshProUGUI textField;
        private LocalizedText localizedText;
        private User user;
        private string locationID;
        private void Awake()
        {
            textField = GetComponent<TextMeshProUGUI>();
            localizedText = GetComponent<LocalizedText>();
        }

        private void Start()
        {
            user = User.Instance;
            user.OnGoalsLoaded(Initialize);

            user.onGoalUpdated += UpdateGoal;
        }

        void OnDestroy()
        {
            if (user != null)
            {
                user.RemoveGoalsLoadedEvent(Initialize);

                user.onGoalUpdated -= UpdateGoal;
            }
            
        }

        void UpdateGoal(float progression, float oldProgression, string location)
        {
            // An update for any location reruns the whole setup for this field's own location.
            Initialize(null, null);
        }

        void SetValues(object sender, EventArgs e)
        {
            var total = user.TotalFor(locationID);
            var progression = user.ReachedOn(locationID);

            // The current text is used as the format string, with {0} as the reached count and {1}
            // as the total.
            textField.text = String.Format(textField.text, progression, total);
        }

        void Initialize(object sender, EventArgs e)
        {
            if (gameOverFeedback)
                locationID = PlayerPrefs.GetString("LastLocation");
            else
                locationID = menu.LocationId;
            
            SetLocalizedGoalText(user.GetGoalKey(locationID));
            SetValues(this, null);
        }

        //FOR LOCALIZATION, VERY SPECIFIC KEY/VALUE TYPE IMPLEMENTATION FOR THIS UI ELEMENT, THAT IS LIMITED IN ITS FUNCTIONALITY
        //BE AWARE
        private void SetLocalizedGoalText(string goalKey)
        {
            switch (goalKey)
            {
                case "play":
                    localizedText.ChangeKey(localizedKeyGoal_Play[CheckIfSingular()]);
                    break;
                case "win":
                    localizedText.ChangeKey(localizedKeyGoal_Win[CheckIfSingular()]);
                    break;
                case "hit":
                    localizedText.ChangeKey(localizedKeyGoal_Hit[CheckIfSingular()]);
                    break;
                case "move":
                    localizedText.ChangeKey(localizedKeyGoal_Move[CheckIfSingular()]);
                    break;
                // A goal type outside these four leaves the current key in place.
                default:
                    break;
            }
        }

        private int CheckIfSingular()
        {
            // Only a total of exactly 1 picks the singular key; 0 and any larger total use the
            // plural key.
            if (user.TotalFor(locationID) == 1)
                return 1;
            else
                return 0;
        }
    }
}
