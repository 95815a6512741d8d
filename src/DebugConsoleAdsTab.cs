/*
 * A debug console tab whose public handlers take a string argument. They show test interstitial or
 * rewarded ads, set or clear a named server-side flag, or resume a test board by name.
 */
using UnityEngine;

public class DebugConsoleAdsTab : DebugConsoleTabPanel {

	public void ShowTestInterstitial(string adLocation) {
		// Show is only attempted when the test load call reports success, so a failed load shows
		// nothing.
		if (AdManager.Test_LoadInterstitial(adLocation))
			AdManager.Test_ShowInterstitial(adLocation);
	}

	public void ShowTestRewardedAd(string adLocation) {
		if (AdManager.Test_LoadRewardedVideo(adLocation))
			AdManager.Test_ShowRewardedVideo(adLocation);
	}

	public void SetFlag(string flag) {
		PlayFabManager.SetFlag(flag, true);
	}

	public void ClearFlag(string flag) {
		PlayFabManager.SetFlag(flag, false);
	}

	public void LoadTestBoard(string boardName) {
		AppController.ResumeTestGame(boardName);
	}
}
