/*
 * Shows a location's dice and title sprites, fetched by ID from LocationGoalManager, and tints
 * both with finalColor only when that location is mastered; otherwise the images keep their
 * current color.
 */
using UnityEngine;

public class ProfileDieCollection : MonoBehaviour
{
	[SerializeField]private string locationID;
	[SerializeField]private UnityEngine.UI.Image diceImage;
	[SerializeField]private UnityEngine.UI.Image titleImage;
	[SerializeField]private Color finalColor;

	public void Initialize(string _locationID)
	{
		locationID = _locationID;
		Zalnorel.Backgammon.Location loc = Zalnorel.Backgammon.LocationGoalManager.Instance.GetLocation(locationID);
		diceImage.sprite = loc.diceIcon;
		titleImage.sprite = loc.textImage;

		if(loc.Mastered)
		{
			diceImage.color = finalColor;
			titleImage.color = finalColor;
		}
	}
}
