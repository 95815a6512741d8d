using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Placeholder tab with no behaviour; it is not a DebugConsoleTabPanel.
/// </summary>
public class DebugConsoleChallengesTab : MonoBehaviour {

	// Use this for initialization
	void Start () {
    }

    // Update is called once per frame
    void Update () {

    }
}
