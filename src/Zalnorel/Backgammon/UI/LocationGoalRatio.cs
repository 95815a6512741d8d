/*
 * Writes a location's goal progress as "reached/total", such as "2/5". It writes once goals load
 * and again on every goal update. The subscriptions made in Start are removed in OnDestroy.
 */
using System;
using TMPro;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class LocationGoalRatio : MonoBehaviour
    {
        [SerializeField]
        private LocationMenu menu;

        private TextMeshProUGUI textField;
        private User user;
        private void Awake()
        {
            textField = GetComponent<TextMeshProUGUI>();
        }

        private void Start()
        {
            user = User.Instance;
            user.OnGoalsLoaded(Show);

            user.onGoalUpdated += UpdateGoal;
        }

        private void UpdateGoal(float progression, float oldProgression, string location)
        {
            // The update's arguments are ignored: a change for any location redraws this one from
            // the user's current counts.
            Show(null, null);
        }

        void OnDestroy()
        {
            user.RemoveGoalsLoadedEvent(Show);
            user.onGoalUpdated -= UpdateGoal;
        }

        void Show(object sender, EventArgs e)
        {
            var total = user.TotalFor(menu.LocationId);
            var progression = user.ReachedOn(menu.LocationId);
            
            textField.text = progression + "/" + total;  
        }
    }
}
