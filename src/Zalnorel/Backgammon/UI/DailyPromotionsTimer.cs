/*
 * Counts down to the expiry of one consumable offer in the player's inventory, shown as days,
 * hours, minutes and seconds. On each enable it takes the remaining time as the expiration date
 * minus the server time from PlayFabTimer, then ticks once a second until zero.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using TMPro;

namespace Zalnorel.Backgammon.UI {
    
    [RequireComponent(typeof(TMP_Text))]
    public class DailyPromotionsTimer : MonoBehaviour {

        [SerializeField] private string offerId = "Backgammon.Cupom.bundle_Npo";

        private TMP_Text textField;
        private WaitForSeconds timeToWait;
        private TimeSpan promotionTimeLeft;
        private TimeSpan updateRate;
        private StringBuilder textString;

        private void Awake () {
            textField = GetComponent<TMP_Text>();
            updateRate = new TimeSpan(0,0,1);
            timeToWait  = new WaitForSeconds((float)updateRate.TotalSeconds);
            textString = new StringBuilder(string.Empty, 11);
        }
        private void OnEnable () {
            StopAllCoroutines();
            ConsumableItem item = User.Instance.Inventory.GetConsumableById(offerId);
            // A missing item, one that cannot be consumed, or one without both dates shows all
            // zeros with no countdown.
            if (item == null || !item.CanConsume() || !item.ExpirationDate.HasValue || !item.PurchaseDate.HasValue) {
                promotionTimeLeft = TimeSpan.Zero;
                UpdateDisplay();
                return;
            }
            PlayFabTimer.GetServerTime((DateTime time, PlayFab.PlayFabError error)
                        => { 
                            promotionTimeLeft = (TimeSpan)(item.ExpirationDate - time);
                            StartCoroutine(UpdateTime());
                        });
        }
        IEnumerator UpdateTime () {
            while(true) {
                try {
                    // Clamps at zero instead of going negative, so an already expired offer shows
                    // zeros on the first tick; 1 day 2 hours left first shows "01d   01 : 59 :
                    // 59".
                    promotionTimeLeft = promotionTimeLeft > updateRate ? promotionTimeLeft.Subtract(updateRate) : TimeSpan.Zero;
                    UpdateDisplay();
                }catch {
                    break;
                }
                // The zero value is drawn once before the loop stops.
                if (promotionTimeLeft == TimeSpan.Zero) break;
                yield return timeToWait;
            }
        }

        void UpdateDisplay () {
            textString.Remove(0,textString.Length);
            textString.AppendFormat("{0:D2}d   ", promotionTimeLeft.Days);
            textString.AppendFormat("{0:D2} : ", promotionTimeLeft.Hours);
            textString.AppendFormat("{0:D2} : ", promotionTimeLeft.Minutes);
            textString.AppendFormat("{0:D2}", promotionTimeLeft.Seconds);
            textField.text = textString.ToString();
        }
    }
}
