/*
 * Shows the player's id in a dialog after repeated clicks on the attached button.
 */
using UnityEngine;

public class PlayFabIDTrigger : MonoBehaviour {

    private int count;

	// Use this for initialization
	void Start () {
		GetComponent<UnityEngine.UI.Button>().onClick.AddListener(HandleClick);
	}

    private void HandleClick() {
        count++;
        // The dialog appears on the 11th click, and the counter then resets to zero.
        if (count > 10) {
            ErrorDialog.Show("Your playfab Id is: " + PlayFabManager.PlayFabId);
            count = 0;
        }
    }
}
