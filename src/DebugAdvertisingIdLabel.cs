/*
 * Shows the device advertising identifier in the attached Text when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class DebugAdvertisingIdLabel : MonoBehaviour
{
    public DebugAdvertisingIdLabel()
    {
    }

    void Start()
    {
        this.GetComponent<Text>().text = SystemInfoManager.AdvertisingIdentifier;
    }
}
