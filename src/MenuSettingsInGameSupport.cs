/*
 * Hides the assigned settings object at startup while LocalUserSettings.isRunningFTUE is set.
 */
using UnityEngine;

public class MenuSettingsInGameSupport : MonoBehaviour
{
    public GameObject menuSettingsObject;
    void Start()
    {
        if (LocalUserSettings.isRunningFTUE)
        {
            menuSettingsObject.SetActive(false);
        }
    }
}
