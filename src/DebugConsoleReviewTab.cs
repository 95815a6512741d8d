/*
 * Shows review-prompt diagnostics every frame: the declined count and a status line. The buttons
 * reset the declined count or the whole review state.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.Review;
using Zalnorel.Backgammon;

public class DebugConsoleReviewTab : MonoBehaviour {
    public Text laterCountLabel;
    public Text timeSinceLastReviewLabel;
    public Text statusLabel;

    private void Update() {
        bool hasRated = ReviewManager.HasReviewed;
        laterCountLabel.text = "Later count: " + ReviewManager.DeclinedCount;

        int? nextReviewLevel = GetMinimumGreater(User.Instance.GetPlayerLevel(), ReviewSettings.GetSettings().levelsToDisplay);

        // Status precedence: an existing review wins, then the case with no configured level above
        // the player's, then the next level that will prompt.
        if(hasRated) {
            statusLabel.text = "Status: Reviewed";
        }
        else if(!nextReviewLevel.HasValue) {
            statusLabel.text = "Status: player level is greater than any level where reviews are asked";
        }
        else {
            statusLabel.text = "Status: ready to ask for review on level " + nextReviewLevel;
        }
    }

    public void ResetLaterCount() {
        ReviewManager.DeclinedCount = 0;
    }

    public void ResetReviews() {
        ReviewManager.Reset();
    }

    /// <summary>
    /// Returns the smallest element strictly greater than value, or null when none is. For [3, 6,
    /// 10], value 5 gives 6, while value 10 gives null because equality does not count.
    /// </summary>
    int? GetMinimumGreater(int value, int[] list) {
        int? min = null;
        for(int i = 0, count = list.Length; i < count; i++) {
            if(value < list[i]) {
                if (!min.HasValue) {
                    min = list[i];
                }
                else {
                    min = Mathf.Min(min.Value, list[i]);
                }
            }
        }

        return min;
    }
}
