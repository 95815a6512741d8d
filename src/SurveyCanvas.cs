/*
 * Asks whether to take a survey and reports the choice once through an enum callback: Show
 * instantiates the prefab from Resources and stores the handler, and each button method passes its
 * result and then closes the canvas.
 */
using UnityEngine;
using System;

public class SurveyCanvas : PresentableCanvas
{
    private Action<SurveyResult> completionHandler;
    public enum SurveyResult { Survey, DeclinedSurvey };

    public static void Show(Action<SurveyResult> handler = null)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/Dialogs/SurveyCanvas");
        var popup = UnityEngine.Object.Instantiate<GameObject>(prefab);
        var dialog = popup.GetComponent<SurveyCanvas>();
        dialog.completionHandler = handler;
    }

    public void DeclinedSurvey() {
        if (completionHandler != null) { completionHandler(SurveyResult.DeclinedSurvey); }
        Dismiss();
    }
    public void ShowSurvey() {
        if (completionHandler != null) { completionHandler(SurveyResult.Survey); }
        Dismiss();
    }
}
