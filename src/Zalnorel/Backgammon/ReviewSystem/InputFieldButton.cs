/*
 * Sends the typed answer of a survey input field to the scene's SurveyManager when the done button
 * is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.ReviewSystem
{
    public class InputFieldButton : MonoBehaviour
    {
        SurveyManager surveyManager;
        public GameObject inputField;

        void Start()
        {
            surveyManager = FindObjectOfType<SurveyManager>();
        }

        public void DoneClick()
        {
            // Only the direct child named "Text" is checked for length, but every Text named
            // "Text" at any depth below the field is logged.
            if (inputField.transform.Find("Text").GetComponent<Text>().text.Length > 0)
            {
                Text[] x = inputField.GetComponentsInChildren<Text>();
                foreach (Text y in x)
                {
                    if (y.name == "Text")
                    {
                        surveyManager.LogAnswer(y.text);
                    }
                }
            }
            else
            {
                // Empty input logs a message and sends nothing.
                Debug.Log("Error.."); 
            }
        }
    }
}
