/*
 * A button that toggles Time.timeScale between 1 and 2, with a label that tracks the current scale
 * even when another script changes it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimescaleButton : MonoBehaviour {
    [SerializeField] private Text buttonLabel;
    private float lastTimeScaleValue;

    void Awake() {
        GetComponent<Button>().onClick.AddListener(HandleClick);
        UpdateTimeScale();
    }

    private void Update() {
        // Polls each frame so changes made elsewhere still update the label.
        if(lastTimeScaleValue != Time.timeScale) {
            UpdateTimeScale();
        }
    }

    void UpdateTimeScale() {
        // Any scale of 2 or more reads "Fast". Everything below, including 0, reads "Normal".
        if(Time.timeScale >= 2.0f) {
            buttonLabel.text = "Fast";
        }
        else {
            buttonLabel.text = "Normal";
        }

        lastTimeScaleValue = Time.timeScale;
    }

    private void HandleClick() {
        // Only an exact 1 goes to 2. Any other value, such as 0.5 or 2, returns to 1.
        if (Time.timeScale == 1.0f) {
            Time.timeScale = 2.0f;
        }
        else {
            Time.timeScale = 1.0f;
        }

        UpdateTimeScale();
    }
}
