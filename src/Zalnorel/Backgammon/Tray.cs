/*
 * Gives the board tray the selected location's materials on Awake, and raises events around the
 * board-opening animation. When the opening starts, it logs either the tutorial screen or whether
 * this is the first session, using a PlayerPrefs flag. When the animation finishes, it tells the
 * StartupManager and then raises its own event.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zalnorel.Backgammon{
	public class Tray:MonoBehaviour
	{
		public UnityEvent OnOpenBoardAnimation;
		public UnityEvent OnFinishedOpeningBoard;

		public StartupManager startupManager;

		[Header("Art Assets")]
		[SerializeField] private MeshRenderer boardLeftRenderer;
		[SerializeField] private MeshRenderer boardRightRenderer;
		[SerializeField] private MeshRenderer boardFaceRenderer;

		LocationGoalManager locationGoalManager;

		void Awake()
		{
			// LocationGoalManager.Instance must already exist when this Awake runs, because
			// ApplyArt uses it at once.
			locationGoalManager = LocationGoalManager.Instance;
			ApplyArt();
		}

		private void StartOpenAnimation()
		{
			OnOpenBoardAnimation.Invoke();

			// activateTutorial is a static variable, it is true when the tutorial is activated. 
			if(Backgammon.Tutorial.TutorialManager.activateTutorial)
			{
				AnalyticsManager.Log_FTUE_ShowGameScreen();
			}
			else
			{
				// The flag is written just after the first-session log, so every later start takes
				// the second branch.
				if(!PlayerPrefs.HasKey("FirstSessionDone"))
				{
					AnalyticsManager.Log_FTUE_StartGame2("First Session");

					// Make sure it will never be First Session again
					PlayerPrefs.SetInt("FirstSessionDone", 1);

					print("Analytics --- First Session!");
				}
				else if(PlayerPrefs.HasKey("FirstSessionDone") && (PlayerPrefs.GetInt("FirstSessionDone") == 1))
				{
					AnalyticsManager.Log_FTUE_StartGame2("Not First Session");

					print("Analytics --- NOT First Session!");
				}
			}
		}

		/// <summary>
		/// The StartupManager is notified before the inspector listeners.
		/// </summary>
		public void OnOpeningAnimationFinished()
		{
			startupManager.OnOpeningAnimationFinished();
			OnFinishedOpeningBoard.Invoke();
		}

		private void ApplyArt()
		{
			// Each renderer is optional; the left and right halves share the board material, while
			// the face gets its own.
			if(boardLeftRenderer != null)
			{
				boardLeftRenderer.material = locationGoalManager.GetSelectedLocation().boardMaterial;
			}

			if(boardRightRenderer != null)
			{
				boardRightRenderer.material = locationGoalManager.GetSelectedLocation().boardMaterial;
			}

			if(boardFaceRenderer != null)
			{
				boardFaceRenderer.material = locationGoalManager.GetSelectedLocation().boardFaceMaterial;
			}
		}
	}
}
