/*
 * Wraps a PlayFab inventory item for the currency drip. Its custom data is read once at
 * construction to give the time until collection and whether the video option is on.
 * SoftCurrencyAmount is not read from the item and stays 0 until a caller assigns it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

using PlayFab.ClientModels;

public class CurrencyDripInventoryItem {
	public ItemInstance itemInstance;
	private CustomData customData;
	public uint SoftCurrencyAmount;

	public CurrencyDripInventoryItem(ItemInstance itemInstance) {
		Debug.LogFormat("CurrencyDripInventoryItem: New Item Instance: {0}", JsonConvert.SerializeObject(itemInstance));
		this.itemInstance = itemInstance;
		this.customData = CustomData.Parse(itemInstance.CustomData);
	}
	private class CustomData {
		public bool cvaDisabled;
		public DateTime availableDate;

		public static CustomData Parse(Dictionary<string, string> dict) {
			CustomData o = new CustomData();
			if (dict != null) {
				// When custom data exists, availableDate must be present because the indexer
				// throws if the key is missing; cvaDisabled is optional and defaults to false.
				string availableDateJson = dict["availableDate"];
				o.availableDate = DateTime.Parse(availableDateJson);
				Debug.LogFormat("CurrencyDripInventoryItem: {0} => {1}", availableDateJson, o.availableDate);
				if (dict.ContainsKey("cvaDisabled")) {
					o.cvaDisabled = Convert.ToBoolean(dict["cvaDisabled"]);
				}
			} else {
				// No custom data means the drip is never available and has no video option.
				o.availableDate = DateTime.MaxValue;
				o.cvaDisabled = true;
			}
			return o;
		}
	}
	public TimeSpan TimeToAvailable {
		get {
			TimeSpan timeSpan = customData.availableDate - DateTime.Now;
			// Clamped so a past date reads as zero: an item available at 10:00 gives 30 minutes at
			// 9:30 and zero at 10:05.
			if (timeSpan.TotalMilliseconds < 0) {
				timeSpan = new TimeSpan(0);
			}
			return timeSpan;
		}
	}
	public bool CVAEnabled {
		get {
			return !customData.cvaDisabled;
		}
	}
}
