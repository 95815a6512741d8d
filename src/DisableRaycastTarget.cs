using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Disable the ray cast target on this object's Graphic.
/// </summary>
public class DisableRaycastTarget : MonoBehaviour {
	void Start ()
	{
		Disable();
	}

	/// <summary>
	/// Needs a Graphic on the same object. OnValidate also applies the change in the editor.
	/// </summary>
	void Disable()
	{
		GetComponent<Graphic>().raycastTarget = false;
	}

	void OnValidate()
	{
		Disable();
	}
}
