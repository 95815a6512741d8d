using UnityEngine;
using System.Collections.Generic;
using Zalnorel.Backgammon.Tutorial;

namespace Zalnorel.Backgammon
{
    /// <summary>
    /// Inverts the board alignment. The white checkers were originally on the top of the board and black on the bottom.
    /// </summary>
	public class BoardInverter : MonoBehaviour
    {
        #region Variables
        [Header("Homes References")]
		[SerializeField] Home whiteHome;
		[SerializeField] Home blackHome;

		[Header("Prison References")]
		[SerializeField] Prison whitePrison;
		[SerializeField] Prison blackPrison;

		[Header("Invert Board Option")]
		[SerializeField] bool invert;

		[Header("Points References")]
		[SerializeField] List<Point> bottomPoints = new List<Point>();
		[SerializeField] List<Point> topPoints = new List<Point>();
		#endregion

		/// <summary>
		/// Start runs once. While the tutorial is active, the board keeps its default layout.
		/// </summary>
		private void Start()
        {
			if(!TutorialManager.activateTutorial && invert)
			{
				InvertBoard();
			}
		}

		/// <summary>
		/// Receives the values of the inspector and invert the board.
		/// </summary>
		public void InvertBoard()
        {
			// Points are swapped pairwise by index. topPoints[i] and bottomPoints[i] must be a
			// matching pair, and bottomPoints must be at least as long as topPoints. Running this
			// twice restores the layout.
			Vector3 auxPosition = Vector3.zero;
			Quaternion auxRotation = Quaternion.identity;
			// Inverts the Points
			for (int i = 0; i < topPoints.Count; i++)
			{
				// Saving the top point data
				auxPosition = topPoints[i].transform.position;
				auxRotation = topPoints[i].transform.rotation;

				// Moving the top point to the values of the bottom point
				topPoints[i].transform.position = bottomPoints[i].transform.position;
				topPoints[i].transform.rotation = bottomPoints[i].transform.rotation;

				// Moving the bottom point to the top point values
				bottomPoints[i].transform.position = auxPosition;
				bottomPoints[i].transform.rotation = auxRotation;
			}


			//Inverting Homes

			auxPosition = whiteHome.transform.position;

			// Homes swap position only and keep their own rotation. Prisons below swap both
			// position and rotation.
			whiteHome.transform.position = blackHome.transform.position;
			blackHome.transform.position = auxPosition;


			//Inverting Prisons

			auxPosition = whitePrison.transform.position;
			auxRotation = whitePrison.transform.rotation;

			whitePrison.transform.position = blackPrison.transform.position;
			whitePrison.transform.rotation = blackPrison.transform.rotation;

			blackPrison.transform.position = auxPosition;
			blackPrison.transform.rotation = auxRotation;
		}
	}
}
