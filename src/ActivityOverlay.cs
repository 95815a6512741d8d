/*
 * Spawns a full-screen overlay from a Resources prefab, takes its canvas sorting order from the
 * shared order tracker, and shows an optional localized message; Dismiss destroys the spawned
 * object.
 */
using UnityEngine;
using TMPro;

public class ActivityOverlay : MonoBehaviour
{
	[SerializeField]
	GameObject messageContainer = null;
	[SerializeField]
	TMP_Text messageLabel = null;

	string message;



	public static ActivityOverlay Show(string message = null)
	{



		ActivityOverlay prefab = Resources.Load<ActivityOverlay>("Prefabs/ActivityOverlay");
		var instance = Instantiate(prefab);
		// Set before Start runs, so Start can hide the message box when it stays null.
		instance.message = message;

		return instance;
	}

	void Awake()
	{
		GetComponent<Canvas>().sortingOrder = LayerOrderTracker.NextOrderInLayer;
		GetComponent<Canvas>().worldCamera = Camera.main;

		// ensure that we are always the lastSibling in our parent
		transform.SetAsLastSibling();
	}
	
	// Use this for initialization
	void Start ()
	{
		if (message == null)
		{
			messageContainer.SetActive (false);
		}
		else
		{
			messageContainer.SetActive (true);
			messageLabel.text = LocalizationManager.GetLocalizedString(message);
		}
	}

	public void Dismiss()
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a
		// second Dismiss returns here.
		if (this == null)
		{
			return;
		}

		DestroyObject(gameObject);
	}
}
