/*
 * A button that signs out of the social account and removes itself once signed out.
 */
using UnityEngine;

public class DebugFacebookLogout : MonoBehaviour {

    // Use this for initialization
    void Start () {
		GetComponent<UnityEngine.UI.Button>().onClick.AddListener(Logout);
	}

    void Logout() {
        FacebookManager.Signout();

        if (!FacebookManager.IsSignedIn) {
            // The button is only destroyed when sign-out actually took effect.
            DestroyObject(gameObject);
        }
    }
}
