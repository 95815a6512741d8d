/*
 * Reads currency balances from PlayFab and rebroadcasts currency changes. On start it turns each
 * CurrencyUpdatedNotification into a BalanceUpdatedNotification. CurrencyUpdatedNotification
 * carries the changed currency code and has helpers that test it.
 */
using UnityEngine;
using System;

public class CurrencyManager : MonoBehaviour {
	public const string BalanceUpdatedNotification = "cmBalanceUpdated";
	public const string BalanceIncreasedNotification = "cmBalanceIncreased";
	public const string CoinsSpentNotification = "cmCoinsSpentNotification";

	void Awake () {
		DontDestroyOnLoad(gameObject);
	}

	static Action<Notification> sx;

	void Start() {
		NotificationManager.AddObserver(CurrencyUpdatedNotification.id, delegate(Notification n) {
			NotificationManager.PostNotification(BalanceUpdatedNotification);
		});
	}

	public static int GetBalance(string currency) {
		return PlayFabManager.GetCurrencyBalance(currency);
	}

	/// <summary>
	/// Checks the balance in the cost's own currency, and a balance exactly equal to the cost
	/// counts as sufficient.
	/// </summary>
	public static bool HasSufficientFunds(PlayFab.ClientModels.StoreItem item, int quantity = 1) {
		VirtualCurrencyPrice cost = item.CostForQuantity(quantity);
		var balance = CurrencyManager.GetBalance(cost.currency);
		return balance >= cost.amount;
	}
}

public class CurrencyUpdatedNotification {
	public const string id = "CurrencyUpdatedNotification";

	public string Currency;

	public static void Post(string currency) {
		Post(null, currency);
	}

	public static void Post(object sender, string currency) {
		// The payload is a new instance holding the currency code, and the sender may be null.
		NotificationManager.PostNotification(sender, id, new CurrencyUpdatedNotification {
			Currency = currency
		});
	}

	public bool IsLevel {
		get {
			// Currency codes are matched exactly and case-sensitively.
			return Currency == "LV";
		}
	}
	public bool IsXP {
		get {
			return Currency == "XP";
		}
	}
	public bool IsSC {
		get {
			return Currency == "SC";
		}
	}
	public bool IsHC {
		get {
			return Currency == "HC";
		}
	}
}
