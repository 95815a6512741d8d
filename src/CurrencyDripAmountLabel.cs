/*
 * Keeps its text showing the soft-currency drip amount, refreshing at start and whenever the drip
 * state notification posts, and unsubscribes when destroyed.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class CurrencyDripAmountLabel : MonoBehaviour
{
	TMP_Text label;

	void Awake ()
	{
		label = GetComponent<TMP_Text>();
	}

	// Use this for initialization
	void Start ()
	{
		UpdateValue();
		NotificationManager.AddObserver("CurrencyDripManager.StateUpdatedNotification", n => UpdateValue());
	}

	void UpdateValue()
	{
		// The amount is truncated to an int before it goes into the localized button text.
		int value = (int)CurrencyDripManager.SoftCurrencyAmount;
		string text = LocalizationManager.GetLocalizedString("STRING_CURRENCYDRIP_COLLECT_BUTTON", value.ToStringSIC());
		label.text = text;
	}

	void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
	}
}
