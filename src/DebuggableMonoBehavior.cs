/*
 * Info messages print only when the inspector flag debugMode is set, while warnings and errors
 * always print.
 */
using UnityEngine;

/// A MonoBehavior that can log to the Unity console for debug information.
public class DebuggableMonoBehavior : MonoBehaviour {

	[SerializeField] bool debugMode;

	protected void Info(string message, params object[] objects) {
		if (debugMode) {
			// Formatting is applied only when arguments are passed, so a message containing braces
			// but no arguments is logged as written.
			if (objects == null || objects.Length == 0) {
				Debug.Log(message);
			}
			else {
				Debug.Log(string.Format(message, objects));
			}
		}
	}
	protected void Warning(string message, params object[] objects) {
		if (objects == null || objects.Length == 0) {
			Debug.LogWarning(message);
		}
		else {
			Debug.LogWarning(string.Format(message, objects));
		}
	}
	protected void Error(string message, params object[] objects) {
		if (objects == null || objects.Length == 0) {
			Debug.LogError(message);
		}
		else {
			Debug.LogError(string.Format(message, objects));
		}
	}
}
