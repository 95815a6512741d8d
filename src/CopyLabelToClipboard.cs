/*
 * Copies a label's current text to the clipboard each time the button on the same object is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CopyLabelToClipboard : MonoBehaviour
{
    [SerializeField]
    private Text labelToCopy;

    void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(this.HandleClick);
    }

    private void HandleClick()
    {
        Debug.Log("Setting clipboard");
        SystemInfoManager.ClipboardContents = this.labelToCopy.text;
    }
}
