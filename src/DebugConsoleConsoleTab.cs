using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Log console tab; the text itself is filled by DebugConsoleContent.
/// </summary>
public class DebugConsoleConsoleTab : DebugConsoleTabPanel {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
}
