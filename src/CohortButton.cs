/*
 * One selectable cohort in a toggle list: Create wires it to a test entry, a cohort index and a
 * label, and turning its toggle on passes that index to the entry.
 */
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class CohortButton : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI textField;

    private DebugSimpleABTestEntry testEntry;
    private int cohortIndex;
    private Toggle toggle;

    public void Select(bool isOn)
    {
        // The off event is ignored, so only the toggle being turned on reports its cohort.
        if (!isOn)
        {
            return;
        }

        testEntry.Select(cohortIndex);
    }

    public void Activate()
    {
        // The toggle is assigned only in Create, so this works only on a button made through
        // Create.
        toggle.isOn = true;
    }

    private void SetupToggle(ToggleGroup group)
    {
        this.toggle = this.GetComponent<Toggle>();
        this.toggle.group = group;
    }

    public static CohortButton Create(CohortButton prefab, Transform parent, DebugSimpleABTestEntry testEntry, int cohortIndex, string cohort)
    {
        CohortButton cohortButton = Instantiate<CohortButton>(prefab, parent);
        cohortButton.testEntry = testEntry;
        cohortButton.cohortIndex = cohortIndex;
        cohortButton.textField.text = cohort;
        cohortButton.SetupToggle(parent.GetComponent<ToggleGroup>());

        return cohortButton;
    }
}
