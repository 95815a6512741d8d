/*
 * Shows "reached/total" goal counts for the location whose ID is stored under the "LastLocation"
 * PlayerPrefs key, read once at Start; for example 3 reached of 5 gives "3/5".
 */
using UnityEngine;
using TMPro;

namespace Zalnorel.Backgammon.UI {

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class DynamicLocationGoalRatio : MonoBehaviour {

        private TextMeshProUGUI textField;
        private User user;

        private void Awake () {
            textField = GetComponent<TextMeshProUGUI>();
        }

        // Start is called before the first frame update
        void Start()
        {
            user = User.Instance;
            Show();
        }

        private void Show () {
            var total = user.TotalFor(PlayerPrefs.GetString("LastLocation"));
            var goal = user.ReachedOn(PlayerPrefs.GetString("LastLocation"));
            textField.text = goal.ToString() + '/' + total.ToString();
        }


    }
}
