/*
 * Re-fires a button's click through its own serialized event after a delay in seconds, using the
 * app's delayed-run helper.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Serialization;
using UnityEngine.Events;

[RequireComponent(typeof(Button))]
public class DelayedOnClicked : MonoBehaviour
{
	public float delay = 1f;

	void Start()
	{
		Button button = GetComponent<Button>();
		button.onClick.AddListener(HandleClick);
	}

	void HandleClick()
	{
		AppController.RunAfterDelay(delay, () => {
			m_OnClick.Invoke ();
		});
	}

	/// <summary>
	/// Serializable subclass so the inspector can store listeners for the delayed event.
	/// </summary>
	[Serializable]
	public class ButtonClickedEvent : UnityEvent {}
	
	// Event delegates triggered on click.
	[FormerlySerializedAs("onClick")]
	[SerializeField]
	private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
}
