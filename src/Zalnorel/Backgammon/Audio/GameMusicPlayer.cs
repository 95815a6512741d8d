/*
 * On scene start, switches the music to the selected location's audio item, leaving the current
 * music playing when that location has none.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.Audio
{
    public class GameMusicPlayer : MonoBehaviour
    {

        // Use this for initialization
        void Start()
        {
            Location currentLocation = LocationGoalManager.Instance.GetSelectedLocation();
            if (!string.IsNullOrEmpty(currentLocation.audioItemID))
            {
                AudioManager.Instance.PlayTheme(currentLocation.audioItemID);
            }
        }
    }
}
