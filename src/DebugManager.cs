/*
 * Debug mode is on exactly when PlayFab reports a development title.
 */
using Newtonsoft.Json;
using UnityEngine;

public class DebugManager : MonoBehaviour {
    
    public static bool IsDebug { get { return PlayFabManager.IsDevTitleId(); } }
}
