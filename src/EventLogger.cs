/*
 * Sends named events to Facebook, PlayFab or both, and the public methods send them with no
 * arguments and no value.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;

public class EventLogger : MonoBehaviour {

	void LogEvent(string eventName, Dictionary<string, object> args = null, float? value = null, bool logOnPlayFab = true, bool logOnFacebook = true) {
		// Facebook
		if (logOnFacebook) {
			FacebookManager.LogAppEvent(eventName, value, args);
		}

		// PlayFab
		if (logOnPlayFab) {
			PlayFabManager.LogEvent(eventName, args);
		}
	}

	public void LogEventOnFacebook(string eventName) {
		// The named arguments select the full private overload rather than the one-parameter
		// public LogEvent.
		LogEvent(eventName, logOnPlayFab: false, logOnFacebook: true);
	}
	public void LogEventOnPlayFab(string eventName) {
		LogEvent(eventName, logOnPlayFab: true, logOnFacebook: false);
	}
	public void LogEvent(string eventName) {
		LogEvent(eventName, logOnPlayFab: true, logOnFacebook: true);
	}
}
