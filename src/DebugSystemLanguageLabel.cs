/*
 * Shows the device's system language in the attached Text component at Start.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugSystemLanguageLabel : MonoBehaviour {

    private Text label;

    void Start() {
        label = GetComponent<Text>();
        label.text = string.Format("System Language: {0}", Application.systemLanguage.ToString());
    }

    void Update() {

    }
}
