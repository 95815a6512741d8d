/*
 * Refreshes every listed PowerUpButton whenever this object is enabled and after each successful
 * store purchase.
 */
namespace Zalnorel.Backgammon.PowerUps
{
    using Tutorial;
    using UnityEngine;

    public class PowerUpManager : MonoBehaviour
    {
        #region Member Variable

        public PowerUpButton[] buttons;

        private PlayerInventory inventory;

        #endregion

        #region Unity Event Function

        private void OnEnable()
        {
            UpdateInterface();
        }

        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so purchases still refresh the buttons
            // while this object is disabled.
            StoreCheckout.PurchaseSuccedded += UpdateInterface;
        }
        
        private void OnDestroy()
        {
            StoreCheckout.PurchaseSuccedded -= UpdateInterface;
        }

        #endregion

        #region Class Function

        private void UpdateInterface()
        {
            for (int i = 0, length = buttons.Length; i < length; i++)
            {
                buttons[i].RefreshValues(null, null);
            }
        }

        #endregion
    }
}
