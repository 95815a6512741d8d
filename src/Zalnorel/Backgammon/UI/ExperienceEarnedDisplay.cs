/*
 * Writes LevelingController's EarnedXP into the TextMeshProUGUI on the same object once, in Start,
 * so later changes to EarnedXP are not shown.
 */
using UnityEngine;
using TMPro;
using Zalnorel.Backgammon.LevelingSystem;

namespace Zalnorel.Backgammon.UI
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class ExperienceEarnedDisplay : MonoBehaviour
    {
        #region Member Variable

        TextMeshProUGUI textField;

        #endregion

        #region Unity Event Function

        private void Awake()
        {
            textField = GetComponent<TextMeshProUGUI>();
        }
        
        private void Start()
        {
            textField.text = LevelingController.Instance.EarnedXP.ToString();
        }

        #endregion
    }
}
