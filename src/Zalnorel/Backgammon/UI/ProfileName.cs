/*
 * Shows the current Facebook user's first name in the attached TextMeshPro text. The component is
 * cached in Awake, so ChangeName works from Start onward, and Start fills the name only when
 * FacebookManager is already Ready.
 */
using UnityEngine;
using TMPro;

namespace Zalnorel.Backgammon.UI
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class ProfileName : MonoBehaviour
	{
		private TextMeshProUGUI nameField;

		private void Awake()
		{
			nameField = GetComponent<TextMeshProUGUI>();
		}

		private void Start()
		{
			if(FacebookManager.State == FacebookManager.ManagerState.Ready)
			{
				ChangeName();
			}
		}

		public void ChangeName()
		{
			nameField.text = FacebookManager.CurrentUser.first_name;
		}
	}
}
