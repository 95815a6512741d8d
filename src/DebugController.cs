/*
 * Shows the debug button, when one is assigned, only in debug mode.
 */
using UnityEngine;

public class DebugController : MonoBehaviour {
	[SerializeField] GameObject debugButton;

	void Start () {
		if (debugButton == null) {
			return;
		}

		debugButton.SetActive(DebugManager.IsDebug);
	}
}
