/*
 * Passes survey button clicks to the scene's SurveyManager: the clicked button's label becomes the
 * logged answer, and SurveyFinished ends the survey.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Zalnorel.Backgammon.ReviewSystem
{
    public class OptionButtonManager : MonoBehaviour
    {

        SurveyManager surveyManager;
        // Use this for initialization
        void Start()
        {
            surveyManager = FindObjectOfType<SurveyManager>();
        }

        public void OptionClick(GameObject button)
        {
            // Takes the first Text under the button.
            string buttonText = button.GetComponentInChildren<Text>().text;
            surveyManager.LogAnswer(buttonText);
        }

        public void SurveyFinished()
        {
            surveyManager.FinishSurvey();
        }
    }
}
