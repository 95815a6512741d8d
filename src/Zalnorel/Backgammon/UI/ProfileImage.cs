/*
 * Copies the Facebook profile sprite into an image at Start only when FacebookManager is already
 * Ready; otherwise the image stays unchanged until ChangeImage is called.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI
{
	public class ProfileImage : MonoBehaviour
	{
		[SerializeField] private Image imageToChange;

		private void Start()
		{
			if(FacebookManager.State == FacebookManager.ManagerState.Ready)
			{
				ChangeImage();
			}
		}

		public void ChangeImage()
		{
			imageToChange.sprite = FacebookManager.ProfileSprite;
		}
	}
}
