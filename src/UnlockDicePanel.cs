/*
 * On Start, reads the location key stored in PlayerPrefs under LastLocation, fetches that location
 * from LocationGoalManager and copies its UI dice and text sprites into the two images.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnlockDicePanel : MonoBehaviour
{
	[SerializeField] private Image imageDice;
	[SerializeField] private Image textDice;

    // Start is called before the first frame update
    void Start()
    {
		string locationKey = PlayerPrefs.GetString("LastLocation");
		Zalnorel.Backgammon.Location lastLocation = Zalnorel.Backgammon.LocationGoalManager.Instance.GetLocation(locationKey);
		imageDice.sprite = lastLocation.UISprite;
		textDice.sprite = lastLocation.UITextSprite;
    }
}
