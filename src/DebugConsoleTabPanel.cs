using UnityEngine;

/// <summary>
/// Base type of console tab panels, which lets the tab controller handle them all the same way.
/// </summary>
public class DebugConsoleTabPanel : MonoBehaviour {

	// does nothing for now, but could provide 'enable' / 'disable' interaction hooks for tab panels

}
