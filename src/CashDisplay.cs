/*
 * Shows the user's coin count in a text field, rewriting it each time the user's inventory-loaded
 * event fires while this component is enabled; OnDisable removes the listener again.
 */
#region

using UnityEngine;
using Zalnorel.Backgammon;

#endregion

using TMPro;

public class CashDisplay : MonoBehaviour
{
    [SerializeField] TMP_Text coinsDisplay;
    private User user;


    void OnEnable()
    {
        user = User.Instance;
        user.AddListenerToOnInventoryLoaded(Initialize);
    }

    void OnDisable()
    {
        user.RemoveListenerToOnInventoryLoaded(Initialize);
    }

    void Initialize(object sender, System.EventArgs e)
    {
        UpdateText();
    }

    void UpdateText()
    {
        coinsDisplay.text = user.GetCoins().ToString();
    }
}
