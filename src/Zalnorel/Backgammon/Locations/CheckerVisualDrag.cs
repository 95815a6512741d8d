/*
 * Moves a UI checker image with the first touch while a drag is active, which gives drag feedback
 * on a canvas rendered by a camera. The sprite comes from the currently selected location.
 * StartDrag and EndDrag switch both the following and the visibility; during the tutorial, only
 * the following changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Zalnorel.Backgammon.Locations
{
	public class CheckerVisualDrag : MonoBehaviour
	{
		[HeaderAttribute("Events")]
		[SerializeField] private UnityEvent OnDragStart;
		[SerializeField] private UnityEvent OnDragEnd;

		[HeaderAttribute("References")]
		[SerializeField] private CanvasGroup checkerCanvasGroup;
		[SerializeField] private Image checkerImage;
		[SerializeField] private Canvas parentCanvas;
		[SerializeField] private float distanceCameraZ;

		private bool dragging;

		private RectTransform cachedTransform;
		private LocationGoalManager locationManager;


		private void Start()
		{
			cachedTransform = GetComponent<RectTransform>();
			locationManager = LocationGoalManager.Instance;
			ApplyArt();

		}

		/// <summary>
		/// Position is refreshed every frame only between StartDrag and EndDrag.
		/// </summary>
		private void Update()
		{
			if(dragging)
			{
				SetPosition();
			}	
		}

		private void SetPosition()
		{
			cachedTransform.position = GetTouchPosition();
		}

		private void ApplyArt()
		{
			var selectedLocation = locationManager.GetSelectedLocation();
			checkerImage.sprite = selectedLocation.whiteCheckerSprite;
		}

		public void StartDrag()
		{
			// Positions the image before setting the flag so that it does not show at its old spot
			// for a frame.
			SetPosition();

			dragging = true;
			
			//no "dragging feedback when FTUE"
			if (!Backgammon.Tutorial.TutorialManager.activateTutorial)
			{
				checkerCanvasGroup.alpha = 1.0f;

				OnDragStart.Invoke();
			}
		}

		public void EndDrag()
		{
			dragging = false;
			
			//no "dragging feedback when FTUE"
			if (!Backgammon.Tutorial.TutorialManager.activateTutorial)
			{
				checkerCanvasGroup.alpha = 0.0f;

				OnDragEnd.Invoke();
			}
		}

		/// <summary>
		/// Follows touch only; with no active touch, it returns Vector3.zero, which puts the image
		/// at the world origin.
		/// </summary>
		private Vector3 GetTouchPosition()
		{
			if ( Input.touchCount > 0 ) {
				return GetCanvasRelativePosition(Input.GetTouch(0).position);
			}

			return Vector3.zero;
		}

		private Vector3 GetMousePosition()
		{
			return GetCanvasRelativePosition(Input.mousePosition);
		}

		private Vector3 GetCanvasRelativePosition(Vector3 pos)
		{
			var position = pos;
			// The z value is the distance from the camera at which ScreenToWorldPoint places the
			// point.
			position.z = distanceCameraZ;
			//We need to do this twice cuz the screen space I am using has a canvas,
			//but the CameraSpace doesnt, and doing it twice seems to fix the offset problem
			parentCanvas.worldCamera.ScreenToWorldPoint(position); //Necessary
			return parentCanvas.worldCamera.ScreenToWorldPoint(position);
		}

	}
}
