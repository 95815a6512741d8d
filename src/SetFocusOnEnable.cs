/*
 * Each time the object is enabled, focuses its TMP_InputField, which must be present.
 */
using UnityEngine;
using TMPro;

public class SetFocusOnEnable : MonoBehaviour
{
    private void OnEnable()
    {
        TMP_InputField inputField = GetComponent<TMP_InputField>();
        inputField.ActivateInputField();
    }
}
