/*
 * Decides whether to prompt a player who is not signed in to Facebook, then raises Incentive with
 * whether the double-six unlockable is in the inventory; GrantPrizes asks PlayFabManager to grant
 * the offer, passing that same flag.
 */
using System;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Persistence;
using UnityEngine;

public class FacebookIncentivizer : MonoBehaviour {

	private DailyLoginBonusData data;
	private static Action<string> wh;

	public event Action<bool> Incentive;

	public void Incentivize(bool force = false, DailyLoginBonusData _data = null)
	{
		data = _data;
		Debug.Log("Incentivize " + !force);
		if (!force && !NeedsIncentive()) {
			return;
		}
		Debug.Log("Has Double");
		Incentive.Invoke(HasDoubleSix());
	}

	public void GrantPrizes(){
		Debug.LogWarning("GrantPrizes");
		PlayFabManager.GrantFacebookOffer(HasDoubleSix(), s => {
			Debug.Log(s);
		});
	}

	private bool NeedsIncentive () {
		if (FacebookManager.IsSignedIn) {
			return false;
		}
		return IsSecondDay();
	}

	/// <summary>
	/// Alternates by day parity: day 0 and odd days (1, 3, ...) return alternanceValue, even days
	/// from 2 return its negation, so day 2 with alternanceValue false gives true.
	/// </summary>
	private bool IsSecondDay(){
		if(data == null){
			return false;
		}
		if(data.GetData().currentDay == 0){
			return data.GetData().alternanceValue;
		}
		if((data.GetData().currentDay - 1) % 2 == 0){
			return data.GetData().alternanceValue;
		}
		return !data.GetData().alternanceValue;
	}

	private bool HasDoubleSix () {
		return User.Instance.Inventory.ConsumableItems.ContainsKey("double_6_unlockable");
	}
}
