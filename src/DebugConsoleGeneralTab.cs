/*
 * A general debug tab. It shows device aspect, the active backend title, the A/B test report and
 * the analytics setting, and offers actions for navigation, social login, ads, simulated end-game
 * leveling, overlays, title switching and account reset. Start fills most labels once. OnEnable
 * refreshes the A/B report each time the tab becomes active. Actions that switch title or reset
 * the account store settings and then quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Goals;
using Zalnorel.Backgammon.UI;
using System.Collections;

public class DebugConsoleGeneralTab : DebugConsoleTabPanel {
    [SerializeField] private Text aspectRatioLabel;
    [SerializeField] private Text abTestInfo;

    [SerializeField] private Text currentTitleLabel;

    [SerializeField] private Text XPLabel;

    [SerializeField] private Toggle forceAnalyticsToggle;

    #region Lifecycle
    private void Start() {
        aspectRatioLabel.text = SystemInfoManager.IsWidescreenDevice ? "Widescreen" : "Tablet";
        currentTitleLabel.text = LocalUserSettings.lastPlayFabTitleId;
        // Assigning isOn can raise the toggle's value-changed event, which reaches the handler
        // below with the stored value.
        forceAnalyticsToggle.isOn = LocalUserSettings.isAnalyticsLoggingEnabled;
    }

    void OnEnable() {
        // update abtest info
        abTestInfo.text = ABTestManager.TestReport;
    }
    #endregion

    #region UI/Input Events

    public void OnForceAnalyticsToggleValueChanged(bool value) {
        // The early return skips rewriting the setting when the toggle merely reflects the stored
        // value, as happens during Start.
        if (value == LocalUserSettings.isAnalyticsLoggingEnabled)
            return;

        LocalUserSettings.isAnalyticsLoggingEnabled = value;
    }

    public void GotoMainMenu() {
        AppController.ShowMainMenu(false);
    }

    public void GotoMainMenuPrototype() {
        // Shows the main menu first, then loads the prototype scene with Single mode, which
        // unloads all currently loaded scenes.
        GotoMainMenu();
        SceneOverlord.Instance.LoadScene("MainMenu-Prototype", LoadSceneMode.Single);
    }

    public void StartFTUE() {
    }

    public void LoginToFacebook() {
        // A login is only attempted when not already signed in. The callback treats a null error
        // as success and ignores the rewards argument.
        if (!FacebookManager.IsSignedIn) {
            AppController.LoginToFacebook("Debug", (rewards, error) => {
                if (error == null) {
                    ErrorDialog.Show("Login successful");
                }
                else {
                    ErrorDialog.Show("Login failed: " + error);
                }
            });
        }
        else {
            ErrorDialog.Show("Already logged in");
        }
    }

    public void ShowCVA() {
        // A rewarded video is requested only when none is cached. Show is then called at once, and
        // any error string from its callback is displayed.
        if (!AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip))
            AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.CurrencyDrip);
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.CurrencyDrip, (error, amount) => {
            if (error != null) {
                ErrorDialog.Show(error);
            }
        });
    }

    public void ShowTestCVA() {
        if (!AdManager.HasIncentivizedAd(AdManager.RewardedAdLocation.Test))
            AdManager.LoadRewardedVideo(AdManager.RewardedAdLocation.Test);
        AdManager.ShowIncentivizedAd(AdManager.RewardedAdLocation.Test, (error, amount) => {
            if (error != null) {
                ErrorDialog.Show(error);
            }
        });
    }

    public void ShowInterstitial() {
        AdManager.PrepareInterstitial(true);
        // Prepares and then shows an interstitial, passing an empty completion callback.
        AdManager.ShowInterstitialAd(true, () => { });
    }

    public void ShowFTUE() {
        SceneOverlord.Instance.LoadScene("FTUE", LoadSceneMode.Single);
    }

    public void ShowLevelUpDialog() {
        LevelingScreenDirector levelingScreenDirector = FindObjectOfType<LevelingScreenDirector>();
        User userInstance = User.Instance;
        // XP is what remains to reach the next level. For example, 500 required minus 320 current
        // gives 180.
        int XP = userInstance.GetPlayerRequiredXp() - userInstance.GetPlayerCurrentXp();

        // Without a LevelingScreenDirector in the scene, the XP is added to the user directly and
        // no end-game sequence runs.
        if (levelingScreenDirector == null) {
            Debug.LogError("Cannot Start end game Process out of Main menu Scene");
            userInstance.AddExperience(XP);
        }
        else {
            EndGameDebugHelper helper = new EndGameDebugHelper("01.United States");
            helper.XP = XP;

            levelingScreenDirector.BootstrapEndGame(helper);
        }
    }

    public void GetMasteryLocationKey(string locationId) {
        User userInstance = User.Instance;
        PlayerGoals goals = userInstance.LocationGoals;

        // The current goal key decides which single counter receives the remaining amount. All
        // other counters stay at 0.
        string key = goals.GetCurrentGoalKey(locationId);

        int goalScore = goals.CurrentGoalScore(locationId);

        int keyAmount = goals.RemainingForNextKey(locationId);

        int moveLevel = 0;
        int hitLevel = 0;
        int recoverLevel = 0;
        int blockLevel = 0;
        int winLevel = 0;
        int playLevel = 0;

        // For example, key "hit" with 4 remaining sets only hit to 4. An unrecognised key leaves
        // all six counters at 0, and "play" feeds the defeat field.
        switch (key) {
            case "move":
                moveLevel = keyAmount;
                break;
            case "hit":
                hitLevel = keyAmount;
                break;
            case "recover":
                recoverLevel = keyAmount;
                break;
            case "block":
                blockLevel = keyAmount;
                break;
            case "win":
                winLevel = keyAmount;
                break;
            case "play":
                playLevel = keyAmount;
                break;
        }

        LevelingScreenDirector levelingScreenDirector = FindObjectOfType<LevelingScreenDirector>();

        // The simulated result is only run when a director exists. Unlike ShowLevelUpDialog,
        // nothing is applied otherwise.
        if (levelingScreenDirector == null) {
            Debug.LogError("Cannot Start end game Process out of Main menu Scene");
        }
        else {
            EndGameDebugHelper helper = new EndGameDebugHelper(locationId);
            helper.XP = 0;
            helper.moved = moveLevel;
            helper.hit = hitLevel;
            helper.recovered = recoverLevel;
            helper.blocked = blockLevel;
            helper.win = winLevel;
            helper.defeat = playLevel;

            levelingScreenDirector.BootstrapEndGame(helper);
        }
    }

    public void ShowErrorDialog() {
        ErrorDialog.Show("Test error");
    }

    public void ShowActivityOverlay() {
        StartCoroutine(ShowActivityOverlayCR());
    }

    public void ShowActivityOverlayText() {
        StartCoroutine(ShowActivityOverlayCR("STRING_RECONNECT_OVERLAY_MESSAGE"));
    }

    /// <summary>
    /// Shows the overlay, with an optional message argument, for 2 seconds and then dismisses it.
    /// WaitForSeconds uses scaled time, so the wait shortens when Time.timeScale is raised.
    /// </summary>
    IEnumerator ShowActivityOverlayCR(string message = null) {
        var overlay = ActivityOverlay.Show(message);
        yield return new WaitForSeconds(2.0f);
        overlay.Dismiss();
    }

    void SwitchToTitle(string titleId) {
        // Picking the title that is already active only shows a dialog. Otherwise the new id is
        // stored and the application quits, and nothing in the running session reconnects.
        if (titleId == LocalUserSettings.lastPlayFabTitleId) {
            ErrorDialog.Show(string.Format("You are already running title {0}", LocalUserSettings.lastPlayFabTitleId));
        }
        else {
            LocalUserSettings.lastPlayFabTitleId = titleId;
            Application.Quit();
        }
    }

    public void SwitchToDevTitle() {
        SwitchToTitle("YOUR_DEV_TITLE_ID");
    }

    public void SwitchToProdTitle() {
        SwitchToTitle("YOUR_PROD_TITLE_ID");
    }

    public void ResetAccount() {
        // The title id is captured before DeleteAll and reassigned afterwards, so the reset keeps
        // the current title.
        string titleId = LocalUserSettings.lastPlayFabTitleId;
        PlayerPrefs.DeleteAll();
        LocalUserSettings.lastPlayFabTitleId = titleId;
        // Saving before Quit writes the wiped preferences and the restored title id to disk.
        PlayerPrefs.Save();
        Application.Quit();
    }

    public void GoToUserPage() {
        string urlPattern = "https://developer.playfab.com/en-us/{0}/players/{1}/virtual-currency";
        // The page address is built from the stored title id and the current player id, then
        // opened with the system URL handler.
        string url = string.Format(urlPattern, LocalUserSettings.lastPlayFabTitleId, PlayFabManager.PlayFabId);
        Application.OpenURL(url);
    }

    public void Crash() {
    }
    #endregion
}
