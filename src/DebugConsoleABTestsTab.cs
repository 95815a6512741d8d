/*
 * A debug tab listing A/B tests. Each time the tab is enabled, it clears the container and creates
 * one entry per test in ABTestManager.tests.
 */
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleABTestsTab : DebugConsoleTabPanel
{
    [SerializeField]
    private Transform TestsContainer;

    [SerializeField]
    private DebugABTestEntry TestEntryPrefab;

    private void OnEnable()
    {
        this.UpdateTests();
    }

    private void UpdateTests()
    {
        foreach (Transform t in this.TestsContainer.transform)
        {
            // Destroy takes effect at the end of the frame, so the children can be destroyed while
            // they are being iterated.
            Destroy(t.gameObject);
        }
        var tests = ABTestManager.tests;
        for (int i = 0; i < tests.Length; i++)
        {
            var test = tests[i];
            var entry = Instantiate(this.TestEntryPrefab, this.TestsContainer);
            entry.Init(test);
        }
    }
}
