/*
 * Dialog that reports the user's choice through one callback. Show loads and instantiates the
 * prefab and stores the handler. Reset reports true and Dismiss reports false, and each then
 * closes the dialog.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ConfirmDialog : PresentableCanvas {

	// Called when the dialog is dismissed
	Action<bool> completionHandler;

	/// <summary> Instantiates a new confirm dialog. </summary>
	public static void Show (Action<bool> handler = null) 
	{
        GameObject prefab = Resources.Load<GameObject> ("Prefabs/Dialogs/ConfirmDialog");
        GameObject obj = GameObject.Instantiate(prefab);
		ConfirmDialog confirm = obj.GetComponent<ConfirmDialog>() as ConfirmDialog;

		confirm.completionHandler = handler;
	}

	public void Reset ()
	{
        if (completionHandler != null) {
            completionHandler (true);
        }
        // Calls the base Dismiss directly, so the override does not also report false.
        base.Dismiss ();
	}
    public override void Dismiss()
    {
        if (completionHandler != null) {
            completionHandler (false);
        }
        base.Dismiss();
    }
}
