/*
 * Wraps the required Button so callers can reach its click event and read or set its text label.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(Button))]
public class AlertButton : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI text = null;

	public UnityEngine.UI.Button.ButtonClickedEvent onclick
	{
		get{
			return GetComponent<Button> ().onClick;
		}
	}

	public string label
	{
		set{
			this.text.text = value;
		}
		get{ return this.text.text; }
	}
}
