/*
 * Manages the debug console's tabs. At Start it selects the first button. Selecting a panel
 * parents it if needed, activates only that panel, and greys every button except the one owning
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleTabPanelController : MonoBehaviour {
    [SerializeField] private RectTransform tabButtons;
    [SerializeField] private RectTransform tabPanels;


    // Use this for initialization
    void Start () {
        FirstTabButton.Select();
    }

    private DebugConsoleTabButton FirstTabButton {
        get {
            // Returns the component on the first child of the button container, or null when there
            // are no children.
            foreach (RectTransform child in tabButtons) {
                return child.GetComponent<DebugConsoleTabButton>();
            }
            return null;
        }
    }

	public void SelectTabPanel(DebugConsoleTabPanel tabPanel) {

        // Only an unparented, freshly instantiated panel is moved under the container. Passing
        // false keeps its local layout values.
        if (tabPanel.transform.parent == null)
            tabPanel.transform.SetParent(tabPanels, false);

        // select the panels
        foreach (RectTransform child in tabPanels) {
            // Every other panel under the container is deactivated, so exactly the chosen panel is
            // shown.
            child.gameObject.SetActive(child == tabPanel.transform);
        }

        // format the buttons
        foreach (RectTransform child in tabButtons) {
            var button = child.GetComponent<DebugConsoleTabButton>();
            var colors = button.button.colors;

            // Each child of the button container is expected to carry a DebugConsoleTabButton.
            // Only normalColor changes: white for the owner, gray for the rest.
            if (button.tab == tabPanel)
                colors.normalColor = Color.white;
            else
                colors.normalColor = Color.gray;
            
            button.button.colors = colors;
        }


    }
}
