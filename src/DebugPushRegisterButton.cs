/*
 * Sets a button label to "Unregister" or "Register" from a registration state, refreshing only
 * when that state changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DebugPushRegisterButton : MonoBehaviour {

    public Text label;

    private bool lastRegistered;

	// Use this for initialization
	void Start () {
        StateUpdated();
	}

    private bool IsRegistered { get { return true; } }

    private void StateUpdated() {
        if (IsRegistered)
            label.text = "Unregister";
        else
            label.text = "Register";

        // Remembers the state last shown, so Update can detect a change.
        lastRegistered = IsRegistered;
    }

    void Update() {
        // The label is only rewritten when the state differs from the last one applied.
        if (lastRegistered != IsRegistered) {
            StateUpdated();
        }
    }


}
