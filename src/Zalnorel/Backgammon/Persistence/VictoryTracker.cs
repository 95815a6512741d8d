/*
 * Records each won or lost game in LastGamesInfo, tagged with the brain id of the Player on the
 * same GameObject, which RequireComponent makes sure exists.
 */
using UnityEngine;
using Zalnorel.Backgammon.PowerUps;

namespace Zalnorel.Backgammon.Persistence
{
    [RequireComponent(typeof(Player))]
    public class VictoryTracker : MonoBehaviour
    {
        #region Members

        private Player aiPlayer;

        #endregion

        private void Awake()
        {
            aiPlayer = GetComponent<Player>();
        }

        public void OnVictory()
        {
            LastGamesInfo.Instance.AddGame(true, aiPlayer.GetBrainId());
        }

        public void OnDefeat()
        {
            LastGamesInfo.Instance.AddGame(false, aiPlayer.GetBrainId());
        }
    }
}
