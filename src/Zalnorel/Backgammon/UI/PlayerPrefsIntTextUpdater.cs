/*
 * Puts an int stored in PlayerPrefs into the attached text once, at Start.
 */
using UnityEngine;
using TMPro;

namespace Zalnorel.Backgammon.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class PlayerPrefsIntTextUpdater : MonoBehaviour
    {
        [SerializeField] private string PlayerPrefsKey;
        private TextMeshProUGUI textField;

        private void Awake()
        {
            textField = GetComponent<TextMeshProUGUI>();
        }

        void Start()
        {
            // A missing key shows the text "key not found".
            textField.text = PlayerPrefs.HasKey(PlayerPrefsKey)? PlayerPrefs.GetInt(PlayerPrefsKey).ToString() : "key not found";
        }
    }
}
