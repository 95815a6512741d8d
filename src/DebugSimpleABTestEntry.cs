/*
 * A debug control for one named A/B test. Each time it is enabled, it rebuilds one button per
 * cohort, marks the currently assigned cohort, and re-applies that assignment. Selecting a cohort
 * writes its index to preferences and logs a test-start analytics event.
 */
using TMPro;
using UnityEngine;

public class DebugSimpleABTestEntry : MonoBehaviour {
    [Header("Configuration")]
    [SerializeField] private string testName = "FTUE_Style";
    [SerializeField] private string[] cohorts;
    [SerializeField] private TextMeshProUGUI log;
    [SerializeField] private CohortButton prefab;
    [SerializeField] private Transform conteiner;

    private void OnEnable() {
        foreach(Transform child in conteiner) {
            // Destroy takes effect at the end of the frame, so the old buttons briefly coexist
            // with the new ones.
            Destroy(child.gameObject);
        }
        CohortButton[] buttons = new CohortButton[cohorts.Length];
        for(int i =0; i< cohorts.Length; i++) {
            buttons[i] = CohortButton.Create(prefab, conteiner, this, i, cohorts[i]);
        }
        // The returned index is used directly on the buttons and cohorts arrays.
        int ci = SimpleABTestManager.GetInt(testName, cohorts);
        buttons[ci].Activate();
        // Re-applying the current cohort rewrites the stored index and logs the analytics start
        // again on every enable.
        Select(testName, ci, cohorts[ci]);
    }

    void Select(string testName, int cohort, string cohortName) {
        // The cohort is stored as its index in the cohorts array, not by its name.
        PlayerPrefs.SetInt(SimpleABTestManager.GetPrefsKey(testName), cohort);
        AnalyticsManager.Log_ABTestStart(testName, cohortName);
        log.text = "Test group set to " + cohortName;
    }

    public void Select(int choice) {
        Select(testName, choice, cohorts[choice]);
    }
}
