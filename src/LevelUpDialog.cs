/*
 * Shows a level-up popup loaded through PresentableGameObject and gives the caller a
 * WaitForEffectCompletion. Dismissing the popup completes that waiter and then runs the optional
 * handler.
 */
using UnityEngine;
using System;
using TMPro;

public class LevelUpDialog : PresentableCanvas {

	WaitForEffectCompletion waiter;
	// Called when the dialog is dismissed
	Action completionHandler;

	[SerializeField]
	TextMeshProUGUI levelField;
	[SerializeField]
	TextMeshProUGUI currencyAmountField;

    /// <summary> Instantiates a new level up dialog with the provided level and currency amount.</summary>
    public static WaitForEffectCompletion Show (int Level, int softCurrencyAmount, Action handler = null) 
    {
        Debug.Log("LevelUpDialog.Show");
        LevelUpDialog popup = PresentableGameObject.LoadPrefab<LevelUpDialog>();
        popup.completionHandler = handler;
        popup.waiter = new WaitForEffectCompletion();
		// The displayed level is one above the argument, so passing 4 shows 5.
		popup.levelField.text = (Level+1).ToStringLoc();
		popup.currencyAmountField.text = LocalizationManager.GetLocalizedString("STRING_CURRENCY_ICON", new System.Object[]{softCurrencyAmount.ToStringC()});
		return popup.waiter;
    }

    public override void Dismiss()
    {
        // Base dismissal runs first, so the waiter and handler fire only after the base Dismiss
        // has returned.
        base.Dismiss();
        Debug.Log ("LevelUpDialog.Dismiss");
        if (waiter != null) { waiter.Complete(); }
        if (completionHandler != null) { completionHandler(); }
    }
}
