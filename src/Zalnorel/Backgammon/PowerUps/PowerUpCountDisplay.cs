/*
 * Shows how many of one power-up the player owns, refreshing in Awake and after each successful
 * store purchase. Its static inventory cache is separate from PowerUpButton's and is filled from
 * User.Instance on first use.
 */
namespace Zalnorel.Backgammon.PowerUps
{
    using UnityEngine;
    using TMPro;

    public class PowerUpCountDisplay : MonoBehaviour
    {
        #region Member Variable

        private static PlayerInventory inventory;

        [Header("Configuration")]
        [SerializeField] private PowerUp powerUp;

        [SerializeField] private TextMeshProUGUI countTextField;

        #endregion

        #region Class Property

        public static PlayerInventory Inventory
        {
            get
            {
                if (inventory == null)
                {
                    inventory = User.Instance.Inventory;
                }

                return inventory;
            }
        }

        #endregion

        #region Unity Event Function

        private void Awake()
        {
            RefreshValues();
            StoreCheckout.PurchaseSuccedded += RefreshValues;
        }

        private void OnDestroy()
        {
            StoreCheckout.PurchaseSuccedded -= RefreshValues;
        }

        #endregion

        #region Class Function

        public void RefreshValues()
        {
            // A missing entry shows "0"; a present entry shows its Count, which may itself be
            // zero.
            if (Inventory.ConsumableItems.ContainsKey(powerUp.id))
            {
                if (countTextField != null)
                {
                    countTextField.text = Inventory.ConsumableItems[powerUp.id].Count.ToString();
                }
            }
            else
            {
                countTextField.text = "0";
            }
        }

        #endregion
    }
}
