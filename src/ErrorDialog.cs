using System;
using UnityEngine;
using TMPro;
/// <summary>
/// Message dialog with one button, loaded from Resources; the handler runs on dismiss.
/// </summary>
public class ErrorDialog : PresentableCanvas {

	// Called when the dialog is dismissed
	Action completionHandler;

	[SerializeField]
	TMP_Text buttonTitle;
	[SerializeField]
	TMP_Text errorMessageLabel;

	/// <summary> Instantiates a new error dialog with the provided message and an "OK" button.</summary>
	public static void Show (string message, Action handler = null) 
	{
		Show (message, "OK", handler);
	}

	public static void Show (string message, string buttonTitle, Action handler = null) 
	{
        GameObject prefab = Resources.Load<GameObject> ("Prefabs/Dialogs/ErrorDialog");
        GameObject obj = GameObject.Instantiate(prefab);
		// The prefab must carry this component with both text fields set.
		ErrorDialog error = obj.GetComponent<ErrorDialog>() as ErrorDialog;

		error.completionHandler = handler;
		error.errorMessageLabel.text = message;
		error.buttonTitle.text = buttonTitle;
	}

    public override void Dismiss()
    {
        // Handler runs before the base dismiss.
        if (completionHandler != null) {
            completionHandler ();
        }
        base.Dismiss();
    }
}
