/*
 * Claims a video reward through PlayFabManager. When the reward result carries no error, it
 * reloads the user's inventory and raises OnCoinsGiven.
 */
using PlayFab;
using UnityEngine;
using UnityEngine.Events;

namespace Zalnorel.Backgammon
{
    public class CoinGiver : MonoBehaviour
    {
        public UnityEvent OnCoinsGiven;

        public void GiveCoins()
        {
            PlayFabManager.CollectVideoReward(CollectFeedbackHandler);
        }

        private void CollectFeedbackHandler(CollectCurrencyDripCVAResult result, PlayFabError error)
        {
            if (error != null)
            {
                ErrorDialog.Show(error.ErrorMessage);
            }
            // The PlayFab error only shows a dialog. The result's own error field decides whether
            // the reload and the event run.
            if (result.error != null)
            {
                ErrorDialog.Show(result.error);
                return;
            }
            else
            {
                User.Instance.Inventory.Reload();
                OnCoinsGiven.Invoke();
            }
        }
    }
}
