/*
 * Keeps the outcomes of the last five games (victory flag and AI id) and stores them in PlayFab
 * user data under one key. LoadData requests the user data; DataLoaded then deserializes the
 * stored JSON with Newtonsoft, or creates an empty history, and fires the stored callback. Only
 * the loaded instance writes back when a game is added.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using PlayFab.ClientModels;

namespace Zalnorel.Backgammon.Persistence
{
	[Serializable]
	public class LastGamesInfo
	{
		private const string userDataKey = "LastGamesInfo";
		private const int maxSize = 5;

		private static LastGamesInfo instance;
		private static Action loadDataCallback;

		/// <summary>
		/// JsonProperty lets Newtonsoft read and write this private list.
		/// </summary>
		[JsonProperty]
		private List<GameInfo> lastGames;

		/// <summary>
		/// Until DataLoaded has run, the getter returns a new object on each call without storing
		/// it, so games added to it are neither kept nor saved.
		/// </summary>
		public static LastGamesInfo Instance
		{
			get
			{
				if (instance == null)
				{
					return new LastGamesInfo();
				}

				return instance;
			}

			set
			{
				instance = value;
			}
		}

		public LastGamesInfo()
		{
			lastGames = new List<GameInfo>();
		}

		public static void LoadData(Action callback)
		{
			// Only the latest callback is kept; a second LoadData before the reply arrives
			// replaces the first.
			loadDataCallback = callback;
			PlayFabManager.GetUserData(DataLoaded);
		}

		private static void DataLoaded(GetUserDataResult result)
		{
			// Parse results if it contains the key
			if (result.Data.ContainsKey(userDataKey))
			{
				string jsonString = result.Data[userDataKey].Value;
				instance = JsonConvert.DeserializeObject<LastGamesInfo>(jsonString);
			}
			else
			{
				instance = new LastGamesInfo();
			}

			if (loadDataCallback != null)
			{
				loadDataCallback.Invoke();
			}
		}

		/// <summary>
		/// Appends, then trims to maxSize by dropping the oldest entry: adding a sixth game removes
		/// index 0 and leaves 5.
		/// </summary>
		public void AddGame(bool victory, int aiId)
		{
			lastGames.Add(new GameInfo(victory, aiId));
			if (lastGames.Count > maxSize)
			{
				lastGames.RemoveAt(0);
			}

			// If this is the instance saved on the device, save its new state to PlayFab
			if (this == instance)
			{
				SaveData();
			}
		}

		public GameInfo[] GetLastGameInfo()
		{
			return lastGames.ToArray();
		}

		private void SaveData()
		{
			var serializedData = new Dictionary<string, string>();
			serializedData.Add(userDataKey, this.ToJson());

			PlayFabManager.SetUserData(serializedData);
		}
	}

	[Serializable]
	public struct GameInfo
	{
		public bool victory;
		public int ai;

		public GameInfo(bool victory, int ai)
		{
			this.victory = victory;
			this.ai = ai;
		}
	}
}
