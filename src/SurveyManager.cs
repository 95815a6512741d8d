using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.ReviewSystem;

/// <summary>
/// Runs the in-game survey: the SurveyCanvas prompt, then the survey dialog, whose buttons report
/// each answer here. The state lives in PlayFabManager values under "sm:" keys.
/// </summary>
public class SurveyManager : MonoBehaviour
{
    #region Properties & Constants

    const string StateKey = "sm:surveyState";
    const string DeclinedState = "Declined";
    const string CompletedState = "Completed";

    [SerializeField] TextAsset surveyJson;
    [SerializeField] Text questionText;
    [SerializeField] Text[] answerTexts;

    private Survey survey;
    private SurveyResult result;
    private int currentQuestion;
    private Action<bool> completionHandler;

    /// <summary>
    /// Empty until the player declines or completes the survey. Reset clears it.
    /// </summary>
    static string State
    {
        get { return PlayFabManager.GetStringValue(StateKey); }
        set { PlayFabManager.SetValue(StateKey, value); }
    }

    #endregion

    #region State

    public static string GetState()
    {
        var sb = new StringBuilder();
        sb.AppendFormat("SurveyState                 {0}\n", string.IsNullOrEmpty(State) ? "NotShown" : State);
        return sb.ToString();
    }

    public static void Reset()
    {
        State = null;
    }

    #endregion

    #region Presentation

    /// <summary>
    /// A survey already declined or completed is not offered again, unless the "forceSurvey" pref
    /// is set. The handler receives true only when the survey was completed.
    /// </summary>
    public static void ShowSurvey(Action<bool> handler = null)
    {
        if (!string.IsNullOrEmpty(State) && PlayerPrefs.GetInt("forceSurvey", 0) == 0)
        {
            if (handler != null) handler(false);
            return;
        }

        SurveyCanvas.Show((answer) => {
            if (answer == SurveyCanvas.SurveyResult.Survey)
            {
                var prefab = Resources.Load<GameObject>("Prefabs/Dialogs/Survey");
                var dialog = Instantiate(prefab).GetComponent<SurveyManager>();
                dialog.completionHandler = handler;
            }
            else
            {
                AnalyticsManager.Log_SurveyResult(DeclinedState);
                State = DeclinedState;
                if (handler != null) handler(false);
            }
        });
    }

    void Start()
    {
        survey = new Survey();
        survey.LoadJson(surveyJson);
        result = new SurveyResult { Title = survey.Title };
        currentQuestion = 0;
        ShowQuestion();
    }

    /// <summary>
    /// Shows the current question and its answers; answer labels past the question's options are
    /// hidden with their buttons.
    /// </summary>
    void ShowQuestion()
    {
        if (currentQuestion >= survey.questions.Count)
            return;

        QuestionOption question = survey.questions[currentQuestion];
        if (questionText != null)
            questionText.text = question.Question;

        if (answerTexts == null)
            return;
        for (int i = 0; i < answerTexts.Length; i++)
        {
            bool used = i < question.Options.Count;
            answerTexts[i].text = used ? question.Options[i] : string.Empty;
            answerTexts[i].transform.parent.gameObject.SetActive(used);
        }
    }

    #endregion

    #region Answers

    /// <summary>
    /// Records the answer to the current question and moves on to the next one. Answers after the
    /// last question are ignored.
    /// </summary>
    public void LogAnswer(string answer)
    {
        if (currentQuestion >= survey.questions.Count)
            return;

        QuestionOption question = survey.questions[currentQuestion];
        result.QuestionResults.Add(new QuestionResult { ID = question.ID, Question = question.Question, Answer = answer });
        currentQuestion++;
        ShowQuestion();
    }

    /// <summary>
    /// Sends the answers, marks the survey completed and closes the dialog.
    /// </summary>
    public void FinishSurvey()
    {
        var answers = new Dictionary<string, object>();
        answers["Title"] = result.Title;
        foreach (QuestionResult answer in result.QuestionResults)
        {
            answers["Q" + answer.ID] = answer.Answer;
        }
        PlayFabManager.LogEvent("SurveyAnswers", answers);
        AnalyticsManager.Log_SurveyResult(CompletedState);
        State = CompletedState;

        if (completionHandler != null)
        {
            completionHandler(true);
            completionHandler = null;
        }
        Destroy(gameObject);
    }

    #endregion
}
