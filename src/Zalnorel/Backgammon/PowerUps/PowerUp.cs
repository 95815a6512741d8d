/*
 * Power-up asset whose Use spends one matching consumable from the user's inventory and raises
 * OnUse once the consume call reports success. The consuming flag blocks repeat Use calls while a
 * consume is pending; it is cleared when that call finishes, when no item is available, or after
 * deserialization.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.PowerUps
{
	[CreateAssetMenu(menuName = "Power Up", fileName = "New Power Up")]
	public class PowerUp : ScriptableObject, ISerializationCallbackReceiver
	{
		public delegate void PowerUpUse();

		public string id;
		public string unlockID;
		public string nameLocalizationKey;
		public string description;
		public int levelRequiredToUnlock = 0;
		public Sprite image;

		private bool consuming;

		public event PowerUpUse OnUse;

		public void OnAfterDeserialize()
		{
			consuming = false;
		}

		public void OnBeforeSerialize()
		{
		}

		public virtual void Use()
		{
			if (consuming)
			{
				return;
			}

			// Set before the inventory lookup, so any Use call made while this one is pending
			// returns early.
			consuming = true;
			ConsumableItem currentItem = User.Instance.Inventory.GetConsumableById(id);
			if (currentItem != null && currentItem.Count > 0)
			{
				currentItem.Consume(ConsumeCallback);
			}
			else
			{
				consuming = false;
			}
		}

		public virtual void Add(int quantity)
		{
			Debug.Log("Sorry, this feature is not yet implemented. :(");
		}

		private void ConsumeCallback(bool success)
		{
			consuming = false;
			if (success && OnUse != null)
			{
				OnUse();
			}
		}
	}
}
