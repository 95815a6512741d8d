/*
 * A debug tab handler that sets the pseudo-localization level from an integer.
 */
using UnityEngine;

public class DebugConsoleLocalizationTab : DebugConsoleTabPanel {

	public void ChangePseudoLocLevel(int level) {
		// The integer is cast straight to the enum, and the cast does not range-check it.
		LocalizationManager.PseudolocLevel = (LocalizationManager.PseudolocLevels)level;
	}
}
