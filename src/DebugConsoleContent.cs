/*
 * Mirrors the buffered debug log into a Text component, refreshing whenever a new entry is logged.
 */
using UnityEngine;
using UnityEngine.UI;


public class DebugConsoleContent : MonoBehaviour {

    private Text consoleText;

	void Start () {
        consoleText = GetComponent<Text>();

        DebugListener.onNewLogEntry += HandleNewEntry;
        // Called once directly so entries logged before this component started are shown
        // immediately.
        HandleNewEntry();
    }

    private void HandleNewEntry() {
        consoleText.text = DebugListener.Console;
    }

    void OnDestroy() {
        // Unsubscribing from the static event stops it from calling into this component after it
        // is destroyed.
        DebugListener.onNewLogEntry -= HandleNewEntry;
    }
}
