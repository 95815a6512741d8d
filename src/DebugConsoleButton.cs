/*
 * Keeps the console-opening button drawn above its UI siblings and opens the console on request.
 */
using UnityEngine;

public class DebugConsoleButton : MonoBehaviour {

    private float accumulator;

    // Update is called once per frame
    void Update () {
        // Accumulates frame time and reorders about once per second rather than every frame.
        accumulator += Time.deltaTime;
        if (accumulator > 1.0f) {
            this.transform.SetAsLastSibling();
            accumulator = 0.0f;
        }
    }

    public void OpenConsole() {
        DebugConsole.Show();
    }
}
