/*
 * Lets UI events set the text of the TextMeshProUGUI on the same object from a string, int or
 * float.
 */
namespace Zalnorel.Backgammon.UI
{
    using UnityEngine;
    using TMPro;

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class DinamicText : MonoBehaviour
    {
        #region Member Variable

        TextMeshProUGUI text;

        #endregion

        #region Unity Event Function

        private void Awake()
        {
            text = GetComponent<TextMeshProUGUI>();
        }

        #endregion

        #region Class Function

        public void ChangeText(string text)
        {
            // Fetches the component if ChangeText runs before Awake has cached it.
            if (this.text == null)
            {
                this.text = GetComponent<TextMeshProUGUI>();
            }

            this.text.text = text;
        }

        public void ChangeText(int text)
        {
            ChangeText(text.ToString());
        }

        public void ChangeText(float text)
        {
            // float.ToString() uses the current culture, so 1.5 can appear as "1,5".
            ChangeText(text.ToString());
        }

        #endregion
    }
}
