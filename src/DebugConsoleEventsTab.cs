/*
 * A debug tab that shows the current state of the review and survey flows and lets you reset them
 * or show them on demand. Both status labels are filled at Start and again after each reset or
 * presentation callback, so they stay current without polling.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.Review;

public class DebugConsoleEventsTab : DebugConsoleTabPanel {

    [SerializeField] private Text reviewStatusLabel;
    [SerializeField] private Text surveyStatusLabel;

    private void Start() {
        UpdateReviewInfo();
        UpdateSurveyInfo();
    }

    public void SendFtueGameOverEvent(int rank) {
    }

    public void SendGameOverEvent(int rank) {
    }

    private void UpdateReviewInfo() {
        // Labels are optional; a missing reference skips the refresh instead of throwing.
        if(reviewStatusLabel != null) {
            reviewStatusLabel.text = ReviewManager.GetState();
        }
    }

    public void TriggerReviewManager() {
        // Records a last-game rank of 1 before presenting, unlike ShowReview, which presents with
        // the stored settings unchanged.
        LocalUserSettings.lastCompletedGameRank = 1;
        ReviewManager.ShowReviewPresentation(() => {
            UpdateReviewInfo();
        });
    }

    public void ResetReview() {
        ReviewManager.Reset();
        UpdateReviewInfo();
    }

    public void ShowReview() {
        ReviewManager.ShowReviewPresentation(() => {
            UpdateReviewInfo();
        });
    }

    private void UpdateSurveyInfo() {
        if(surveyStatusLabel != null) {
            surveyStatusLabel.text = SurveyManager.GetState();
        }
    }

    public void ResetSurvey() {
        SurveyManager.Reset();
        UpdateSurveyInfo();
    }

    public void ShowSurvey() {
        // The forceSurvey key exists only while the survey is running; the callback deletes it
        // whether or not the survey succeeded.
        PlayerPrefs.SetInt("forceSurvey", 1);
        SurveyManager.ShowSurvey((success) => {
            PlayerPrefs.DeleteKey("forceSurvey");
            UpdateSurveyInfo();
        });
    }

}
