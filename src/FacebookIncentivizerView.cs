/*
 * Shows the incentive screen through the ScreenManager whenever the linked FacebookIncentivizer
 * raises Incentive, and shows the double-six image only when the player owns that item.
 */
using UnityEngine;
using TMPro;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.UI;

public class FacebookIncentivizerView : MonoBehaviour {

	[SerializeField] private ScreenManager screenManager;
	[SerializeField] private FacebookIncentivizer incentivizer;
	[SerializeField] AnimatorScreen screen;
    [SerializeField] GameObject doubleSixImage;

    private void Start () {
        incentivizer.Incentive += Show;
    }

    private void Show (bool hasDoubleSix) {
		Debug.Log("Show");
        screenManager.ShowScreen(screen.name, true);
        doubleSixImage.SetActive(hasDoubleSix);
    }
}
