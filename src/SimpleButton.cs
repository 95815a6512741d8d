/*
 * Abstract base that finds the sibling Button in Awake and routes its clicks to HandleClick, which
 * subclasses override. An override of Awake must call base to keep the wiring.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public abstract class SimpleButton : MonoBehaviour
{
    protected Button button;

    protected virtual void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(HandleClick);
    }

    protected virtual void HandleClick()
    {
        Debug.LogWarning("SimpleButton.HandleClick has not been overridden");
    }
}
