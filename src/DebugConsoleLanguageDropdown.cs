/*
 * Fills a dropdown with the supported language names and keeps the active language in sync with
 * the selection.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Dropdown))]
public class DebugConsoleLanguageDropdown : MonoBehaviour {

    [SerializeField] private Dropdown dropdown;

    private void Start() {
        // setup the options
        var supportedLangs = LocalizationManager.SupportedLanguages;
        // Options are appended in the dictionary's key order, so option text doubles as the lookup
        // key used in OnValueChanged.
        dropdown.AddOptions(supportedLangs.Keys.ToList());

        // select the current one
        var currentLangName = LocalizationManager.LanguageName;
        // FindIndex returns -1 when the current language name is not among the options.
        var idx = dropdown.options.FindIndex(opt => opt.text == currentLangName);

        dropdown.value = idx;
        // The listener is added after the initial value is set, so that assignment does not
        // re-apply the language.
        dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    public void OnValueChanged(int index) {
        var str = dropdown.options[index].text;
        LocalizationManager.Language = LocalizationManager.SupportedLanguages[str];
    }

    private void OnValidate() {
        if (dropdown == null) {
            // In the editor, the reference is filled from the required Dropdown on this object
            // when left empty.
            dropdown = GetComponent<Dropdown>();
        }
    }
}
