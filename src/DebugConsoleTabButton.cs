/*
 * A tab button that creates its panel from a prefab on first selection and reuses that instance
 * afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[RequireComponent(typeof(Button))]
public class DebugConsoleTabButton : MonoBehaviour {

    public DebugConsoleTabPanelController tabController;
    public DebugConsoleTabPanel tabPrefab;

    /// <summary>
    /// Not serialized, so the instance is never saved into the scene or prefab and always starts
    /// null.
    /// </summary>
    [NonSerialized] public DebugConsoleTabPanel tab; // provides for deactivated instantiation
    [HideInInspector] public Button button;

    // Use this for initialization
    void Awake () {
        button = GetComponent<Button>();
        button.onClick.AddListener(Select);
    }

    public void Select() {
        if (tab == null) {
            // Instantiated without a parent. The controller parents it under the panel container
            // on selection.
            tab = Instantiate(tabPrefab);
        } 
        tabController.SelectTabPanel(tab);
    }
}
