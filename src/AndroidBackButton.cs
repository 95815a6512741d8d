using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Delegate the Android Back key to a specific button
/// </summary>
[DisallowMultipleComponent]
[RequireComponent(typeof(Button))]
public class AndroidBackButton : MonoBehaviour
{

	/// <summary>
	/// Pressing Escape, which Android sends for the Back key, clicks this button. It is ignored
	/// while the button is not interactable.
	/// </summary>
	Button button;

	// Use this for initialization
	void Start ()
	{
		button = GetComponent<Button>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (button.IsInteractable() && Input.GetKeyDown(KeyCode.Escape))
		{
			button.onClick.Invoke();
		}
	}
}
