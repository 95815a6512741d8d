/*
 * Shows how many of one power-up the player owns on a button, uses the power-up when pressed, and
 * hides the button during the tutorial or while the power-up is locked. The player inventory comes
 * from a static property shared by every button. Counts refresh when the inventory loads, when the
 * locale changes while the button is enabled, and whenever PowerUpManager calls RefreshValues.
 */
namespace Zalnorel.Backgammon.PowerUps
{
    using Tutorial;
    using UnityEngine;
    using UnityEngine.Events;
    using TMPro;

    public class PowerUpButton : MonoBehaviour
    {
        #region Member Variable

        /// <summary>
        /// Static, so one cached reference serves every PowerUpButton; it stays null until
        /// User.Instance exists.
        /// </summary>
        private static PlayerInventory inventory;

        [Header("Configuration")]
        [SerializeField] private PowerUp powerUp;
        [SerializeField] private UnityEvent OnPowerUpUnavailable, OnPowerUpAvailable;

        [Header("Components")]
        [SerializeField] private TextMeshProUGUI nameTextField;
        [SerializeField] private TextMeshProUGUI countTextField;

        private PowerUpUnlock powerUpUnlock;
        
        #endregion

        #region Class Property

        public static PlayerInventory Inventory
        {
            get
            {
                if (inventory == null && User.Instance != null) {
                    inventory = User.Instance.Inventory;
                }

                return inventory;
            }
        }

        #endregion

        #region Unity Event Function

        private void Awake()
        {
            RefreshValues(null, null);
            
            Inventory.OnInventoryLoaded += RefreshValues;

            // Set here because Unity calls Awake before the first OnEnable, which reads it.
            powerUpUnlock = User.Instance.GetPowerUpUnlock();
        }

        #endregion

        #region Class Function

        /// <summary>
        /// The (object, EventArgs) signature matches OnInventoryLoaded; direct callers pass nulls.
        /// A positive count is shown at size 30 at the origin; otherwise a "+" is shown at size 60,
        /// 5 units higher.
        /// </summary>
        public void RefreshValues(object sender, System.EventArgs e)
        {
            if (Inventory.ConsumableItems.ContainsKey(powerUp.id) && Inventory.ConsumableItems[powerUp.id].Count > 0)
            {
                if (countTextField != null)
                {
                    countTextField.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    countTextField.fontSize = 30;
                    countTextField.text = Inventory.ConsumableItems[powerUp.id].Count.ToString();
                }
            }
            else
            {
                countTextField.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 5);
                countTextField.fontSize = 60;
                countTextField.text = "+";
            }
        }

        private void OnEnable()
        {
            // The locale subscription is added only when the button stays visible, and OnDisable
            // removes it.
            if (TutorialManager.activateTutorial || !powerUpUnlock.CheckIfPowerUpUnlocked(powerUp.id))
            {
                gameObject.SetActive(false);
            }
            else
            {
                UpdateInterface();
                LocalizationManager.OnLocaleChanged += UpdateInterface;
            }
        }

        private void OnDisable()
        {
            LocalizationManager.OnLocaleChanged -= UpdateInterface;
        }
        
        private void OnDestroy()
        {
            if(Inventory != null)
            {
                Inventory.OnInventoryLoaded -= RefreshValues;
            }
        }

        public void OnClick()
        {
            // The power-up is used only when its owned count is above zero; otherwise only the
            // unavailable event fires.
            if (Inventory.ConsumableItems.ContainsKey(powerUp.id) && Inventory.ConsumableItems[powerUp.id].Count > 0)
            {
                powerUp.Use();
                OnPowerUpAvailable.Invoke();
            }
            else
            {
                OnPowerUpUnavailable.Invoke();
            }
        }

        private void UpdateInterface()
        {
            if (nameTextField != null)
            {
                nameTextField.text = LocalizationManager.GetLocalizedString(powerUp.nameLocalizationKey);
            }
            RefreshValues(null, null);
        }

        #endregion
    }
}
