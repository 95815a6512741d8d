/*
 * A debug tab that opens the special offer, the soft-currency store and the insufficient-funds
 * store, each with a null callback.
 */
using UnityEngine;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.UI;

public class DebugConsoleOffersTab : DebugConsoleTabPanel{
	//Just for debugging
	public void ShowNewUserOffer() {
		SpecialOfferManager.Show(SpecialOfferTrigger.Debug, null);
	}

	public void ShowStore() {
		StoreDialog.Show(StoreType.Soft, StoreTrigger.Debug, null);
	}
	public void ShowInsufficientFundsStore(){
		StoreDialog.ShowInsufficientFunds(StoreType.Soft, null);
	}
}
