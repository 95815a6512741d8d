using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI
{
    /// <summary>
    /// Controls Profile UI.
    /// </summary>
    public class ProfileScreen : AnimatorScreen
    {
        /// <summary>
        /// Flag to indicate if profile UI was already set.
        /// </summary>
        private bool setup;

        [Header("Profile Menu")]
        /// <summary>
        /// Displays the player's total score.
        /// </summary>
        public TextMeshProUGUI totalScore;

        /// <summary>
        /// Displays the player's total wins.
        /// </summary>
        public TextMeshProUGUI winsText;

        /// <summary>
        /// Displays the player's total losses.
        /// </summary>
        public TextMeshProUGUI defeatText;

        /// <summary>
        /// Displays the player's total coins.
        /// </summary>
        public TextMeshProUGUI coinsText;

        /// <summary>
        /// Displays the total time played.
        /// </summary>
        public TextMeshProUGUI timePlayedText;

        /// <summary>
        /// Displays the player's total points forfeited.
        /// </summary>
        public TextMeshProUGUI pointsForfeitedText;

        /// <summary>
        /// Background location the player played the last time.
        /// </summary>
        public Image backgroundLastLocation;

        /// <summary>
        /// Text location the player played the last time.
        /// </summary>
        public Image textLastLocation;

        /// <summary>
        /// Preferred location image.
        /// </summary>
        public Image prefferedLocationImage;

        private User user;

        /// <summary>
        /// Called when opens profile UI.
        /// </summary>
        private void OnEnable()
        {
            user = User.Instance;
            // OnEnable writes no text itself. The fields are filled only through this callback,
            // and it is registered again each time the screen is enabled.
            user.OnLoggedIn(UpdateUI);
        }

        /// <summary>
        /// Updates the profile UI.
        /// </summary>
        private void UpdateUI(object sender, EventArgs e)
        {
            // A failure partway leaves earlier fields with new values and later ones with old
            // values. It is logged, not rethrown.
            try
            {
                // The stats are refreshed before any getter below reads them.
                user.RefreshStats();

                totalScore.text = user.GetTotalScore().ToString();
                winsText.text = user.GetPlayerTotalWins().ToString();
                defeatText.text = user.GetPlayerTotalLosses().ToString();
                coinsText.text = user.GetCoins().ToString();
                pointsForfeitedText.text = user.GetTotalPointsForfeited().ToString();
                // This placeholder lasts only until the next frame, when Update overwrites it.
                timePlayedText.text = "00:00";

                var loc = CheckLastLocation();
                if (loc != null)
                {
                    // Either image may be unassigned. Each one is checked on its own, so a missing
                    // one does not block the other.
                    if (backgroundLastLocation != null)
                    {
                        backgroundLastLocation.enabled = true;
                    }
                    if (textLastLocation != null)
                    {
                        textLastLocation.enabled = true;
                    }

                    if (backgroundLastLocation != null)
                    {
                        backgroundLastLocation.sprite = loc.backImage;
                    }
                    if (textLastLocation != null)
                    {
                        textLastLocation.sprite = loc.textImage;
                    }
                }
                else
                {
                    // Hiding both images when no location is found keeps an earlier location's
                    // sprites from staying visible.
                    if (backgroundLastLocation != null)
                    {
                        backgroundLastLocation.enabled = false;
                    }
                    if (textLastLocation != null)
                    {
                        textLastLocation.enabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception catched while trying to Update Profile UI. Details: " + ex.ToString());
            }
        }

        /// <summary>
        /// Called once per frame.
        /// </summary>
        private void Update()
        {
            // This runs every frame while the screen is enabled, even before the login callback.
            // An unassigned timePlayedText would throw here on every frame.
            timePlayedText.text = PlayTimer.GetPlayedTime();
        }

        /// <summary>
        /// Checks if the player has played before. If so, return its information. Null otherwise.
        /// </summary>
        /// <returns>Null if the player has not played yet. Last location played by the player otherwise.</returns>
        private Location CheckLastLocation()
        {
            List<Location> locations = LocationGoalManager.Instance.allLocations;
            // An unset key returns an empty string, which is treated as never having played.
            string lastLocation = PlayerPrefs.GetString("LastLocation");
            if (lastLocation == string.Empty)
            {
                return null;
            }

            // The first location with a matching levelID wins. A saved id that matches none also
            // returns null and hides the images.
            for (int i = 0; i < locations.Count; i++)
            {
                if (locations[i].levelID == lastLocation)
                {
                    return LocationGoalManager.Instance.allLocations[i];
                }
            }
            return null;
        }
    }
}
