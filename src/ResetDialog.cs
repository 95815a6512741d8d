/*
 * Presents a reset-or-retry dialog and reports the outcome through a bool callback. Show loads and
 * instantiates the prefab from Resources and stores the handler. Reset passes true after a
 * confirmation dialog, and a successful Facebook login retry through TryAgain passes false.
 */
using UnityEngine;
using System;

public class ResetDialog : PresentableCanvas
{
    private Action<bool> completionHandler;

    public static void Show(Action<bool> handler = null)
    {
        var prefab = Resources.Load<GameObject>("Prefabs/Dialogs/ResetDialog");
        var popup = UnityEngine.Object.Instantiate<GameObject>(prefab);
        var dialog = popup.GetComponent<ResetDialog>();
        dialog.completionHandler = handler;
    }

    public void Reset() {
        ConfirmDialog.Show((bool confirmed) => {
            if (confirmed) {
                // The handler runs once here with true; the plain Dismiss only closes the dialog.
                if (completionHandler != null) { completionHandler(true); }
                Dismiss();
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog("Reset");
            }
        });
    }

    public void TryAgain() {
		AnalyticsManager.Health_FB_Login_InvalidTokenDialog("TryAgain");
        FacebookManager.ShowLoginUI(delegate(FacebookSigninResult result) {
            // A cancelled login is only logged; the dialog stays open and the handler is not
            // called.
            if (result.IsCancelled) {
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry("Cancelled");
            } else if (result.IsError) {
                // An error also leaves this dialog open; its message appears in a separate error
                // dialog.
                var error = result.error;
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry(error.code.ToString());

                // Show an error dialog with `result.ErrorMessage`
                ErrorDialog.Show(result.ErrorMessage);
            } else {
                AnalyticsManager.Health_FB_Login_InvalidTokenDialog_Retry("Success");

                Dismiss(false);
            }
        });
    }

    public void Dismiss(bool success) {
        // The handler runs before the dialog closes.
        if (completionHandler != null) { completionHandler(success); }
        Dismiss();
    }
}
