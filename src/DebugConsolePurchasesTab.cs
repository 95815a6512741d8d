/*
 * Lists purchased item ids in a label, built once at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class DebugConsolePurchasesTab : MonoBehaviour {

    public Text purchaseListLabel;

    // Use this for initialization
    void Start () {
        var sb = new StringBuilder();

        // The builder only gains text when at least one item exists, so an empty builder means
        // there were no purchases.
        if (PurchaseManager.PurchasedItems.Count > 0) {
            sb.AppendLine("Purchases:");
            for (int i = 0; i < PurchaseManager.PurchasedItems.Count; i++) {
                var itemId = PurchaseManager.PurchasedItems[i];
                // Each id is indented by four spaces under the heading, and a blank line follows
                // the list.
                sb.Append("    ");
                sb.AppendLine(itemId);
            }
            sb.AppendLine();
        }

        if(sb.Length == 0) {
            sb.Append("No purchases");
        }

        purchaseListLabel.text = sb.ToString();
    }
}
