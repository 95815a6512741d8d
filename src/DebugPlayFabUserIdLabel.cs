/*
 * Shows the current player's id in the attached Text component at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugPlayFabUserIdLabel : MonoBehaviour {

	void Start () {
        var text = GetComponent<Text>();
        text.text = PlayFabManager.PlayFabId;
	}
}
