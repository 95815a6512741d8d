/*
 * Runs an in-app review prompt whose progress is stored as PlayFab-backed values read and written
 * through PlayFabManager, with its configuration taken from a lazily loaded ReviewSettings asset.
 * ShouldShowReview checks the stored state against the current level. The caller then starts
 * ShowReviewPresentation, which chains into either the store request dialog or the consolation
 * prize dialog, depending on the first answer. Declining the first dialog marks the user unhappy,
 * which suppresses every later prompt. Accepting the store request records the app version, so a
 * new version can clear it and allow one more prompt.
 */
using System;
using System.Text;
using PlayFab.ClientModels;
using UnityEngine;
using PlayFab;

namespace Zalnorel.Backgammon.Review {
    public class ReviewManager {

    #region Properties & Constants

        const string LastReviewedVersionKey = "rm:lastReviewedVersion";

        /// <summary>
        /// Cached settings asset. While GetSettings returns null, each access tries the load again.
        /// </summary>
        static ReviewSettings settings;
        static ReviewSettings Settings {
            get {
                if(settings == null) {
                    settings = ReviewSettings.GetSettings();
                }
                return settings;
            }
        }

        #endregion

    #region State

		/// <summary>
		/// Null and empty both count as not reviewed, so Reset's null reopens the prompt.
		/// </summary>
		public static bool HasReviewed {
            get {
				return !string.IsNullOrEmpty(LastReviewedVersion);
            }
        }

		public static string LastReviewedVersion {
            get {
				return PlayFabManager.GetStringValue(LastReviewedVersionKey);
            }
            set {
				PlayFabManager.SetValue(LastReviewedVersionKey, value);
            }
        }

		/// <summary>
		/// Only incremented here, when the store request is declined, and only read back for
		/// GetState.
		/// </summary>
		public static int DeclinedCount {
            get {
				return PlayFabManager.GetIntValue("rm:laterCount");
            }
            set {
				PlayFabManager.SetValue("rm:laterCount", value);
            }
        }

		/// <summary>
		/// Once set by a negative first answer, ShouldShowReview returns false for good, because
		/// nothing in this class clears it.
		/// </summary>
		static bool UserIsUnhappy
		{
			get {
				return PlayFabManager.GetBoolValue("rm:userUnhappy");
			}
			set {
				PlayFabManager.SetValue("rm:userUnhappy", value);
			}
		}

        #endregion

    #region State Logic

        /// <summary>
        /// Checks run in order: runtime Android first, then the iOS build flag, then the editor.
        /// </summary>
        static string ReviewURL
        {
            get {
                if(SystemInfoManager.IsRuntimeAndroid) {
                    return Settings.androidUrl;
                } else if(SystemInfoManager.IsBuildIOS) {
                    return Settings.iOSUrl;
                } else if(Application.isEditor) {
                    return Settings.editorUrl;
                } else {
                    throw new NotImplementedException();
                }
            }
        }


        /// <summary>
        /// Order matters: the unhappy flag wins over everything. A version change outside the first
        /// session clears the review record before it is checked, so a user who reviewed an earlier
        /// version is asked again. For example, with levelsToDisplay {5, 10}, level 10 and no
        /// review recorded, this returns true, while level 7 returns false.
        /// </summary>
        public static bool ShouldShowReview(int currentLevel)
        {
			if(UserIsUnhappy)
				return false;

			if(!SessionManager.IsFirstSession && SessionManager.IsNewVersion && HasReviewed) {
				Reset();
            }

			if(HasReviewed) {
				return false;
            }

            return Settings.levelsToDisplay.Contains(currentLevel);
        }

		public static void Reset()  {
			LastReviewedVersion = null;
		}

        #endregion

    #region Debugging State
        public static string GetState() {
            var sb = new StringBuilder();
            sb.AppendFormat("GamesPlayed                 {0}\n", StatisticsManager.GamesPlayed);
            sb.AppendFormat("LastReviewedVersion         {0}\n", LastReviewedVersion);
            sb.AppendFormat("DeclinedCount               {0}\n", DeclinedCount);
            return sb.ToString();
        }
    #endregion

    #region Presentation

        /// <summary>
        /// Buttons are matched by their localized title, so the first title takes the yes path. The
        /// completion handler runs only after the second dialog closes, not after this one.
        /// </summary>
        public static void ShowReviewPresentation(Action completionHandler = null) {
            string[] buttons = new string[] { LocalizationManager.GetLocalizedString(Settings.reviewPresentationYesKey), LocalizationManager.GetLocalizedString(Settings.reviewPresentationNoKey) };

            ReviewMeCanvas.Show(
                message: LocalizationManager.GetLocalizedString(Settings.reviewPresentationMessageKey),
                buttonTitles: buttons,
                handler: (button) => {
                    if(button == buttons[0]) {
                        ShowReviewRequest(completionHandler);
                    } else {
                        AnalyticsManager.Log_ReviewResult("NegativeDismiss");
                        // Set before the prize dialog opens, so the user is excluded even if that
                        // dialog never completes.
                        UserIsUnhappy = true;
                        ShowConsolationPrize(completionHandler);
                    }
                }
            );
        }

        static void ShowReviewRequest(Action completionHandler) {

            string[] buttons = new string[] { LocalizationManager.GetLocalizedString(Settings.reviewRequestYesKey), LocalizationManager.GetLocalizedString(Settings.reviewRequestNoKey) };

            ReviewMeCanvas.Show(
                changeImage: true, 
                message: LocalizationManager.GetLocalizedString(Settings.reviewRequestMessageKey),
                buttonTitles: buttons,
                handler: (button) => {
                    if(button == buttons[0]) {
                        AnalyticsManager.Log_ReviewResult("PositiveClick");
                        // Storing the current bundle version makes HasReviewed true until a
                        // version change clears it in ShouldShowReview.
                        LastReviewedVersion = SystemInfoManager.BundleVersion;
                        Application.OpenURL(ReviewURL);
                    } else {
                        AnalyticsManager.Log_ReviewResult("PositiveDismiss");
                        DeclinedCount++;
                    }
                    if(completionHandler != null) {
                        completionHandler();
                    }
                }
            );
        }

        static void ShowConsolationPrize(Action completionHandler) {

            string[] buttons = new string[] { LocalizationManager.GetLocalizedString(Settings.reviewConsolationPrizeCollectKey) };

            ReviewMeCanvas.Show(
                message: LocalizationManager.GetLocalizedString(Settings.reviewConsolationPrizeMessageKey),
                buttonTitles: buttons,
                handler: (button) => {
                    GivePrizeToUser();
                    if(completionHandler != null) {
                        completionHandler();
                    }
                }
            );
        }

        /// <summary>
        /// Makes a zero-priced PlayFab catalog purchase of the prize item. On success it reloads
        /// the inventory and plays the coin gain at the world origin. On failure it logs the
        /// message and the first entry of each error detail.
        /// </summary>
        static void GivePrizeToUser() {
            var coins = new PurchaseItemRequest {
                ItemId = "ReviewPrize",
                Price = 0,
                VirtualCurrency = "CO",
                CatalogVersion = "Main"
            };

            PlayFabClientAPI.PurchaseItem(
                coins, 
                (PurchaseItemResult result) => {
                    User.Instance.Inventory.Reload();
                    User.Instance.CallCoinsGained(Vector3.zero, 40);
                    Debug.Log("20 coins given to player");
                }, 
                (PlayFabError error) => {
                    Debug.LogError(error.ErrorMessage);
                    error.ErrorDetails.each(keyValueP => {
                        Debug.LogError(keyValueP.Value[0]);
                    });
                }
            );
        }
    #endregion
    }

}
