/*
 * Relays a PowerUp's OnUse to an inspector-set UnityEvent and logs the use with the power-up's id,
 * subscribing only while enabled.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Zalnorel.Backgammon.PowerUps
{
	public class PowerUpListener : MonoBehaviour
	{
		[SerializeField]
		private PowerUp powerUp;

		[SerializeField]
		private UnityEvent onPowerUpUsed;

		private void OnEnable()
		{
			powerUp.OnUse += OnUse;
		}

		private void OnDisable()
		{
			powerUp.OnUse -= OnUse;
		}

		private void OnUse()
		{
			onPowerUpUsed.Invoke();
			AnalyticsManager.Log_PowerUp_Used(powerUp.id);
		}
	}
}
