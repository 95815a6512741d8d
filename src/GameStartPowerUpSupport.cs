/*
 * On each enable, fires an event for each locked power-up and, when both are locked, a third event
 * as well as the two single ones.
 */
using UnityEngine;
using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Persistence;

public class GameStartPowerUpSupport : MonoBehaviour
{
	public UnityEngine.Events.UnityEvent OnReRollLocked;
	public UnityEngine.Events.UnityEvent OnDoubleXPLocked;
	public UnityEngine.Events.UnityEvent OnBothPowerUpsLocked;
	PowerUpUnlock powerUpUnlock;


	void Awake()
	{
		// The unlock data is read once in Awake, so every later enable checks that same object.
		powerUpUnlock = User.Instance.GetPowerUpUnlock();
	}

	void OnEnable()
	{
		if(!powerUpUnlock.CheckIfPowerUpUnlocked(powerUpUnlock.reroll.id))
		{
			OnReRollLocked.Invoke();
		}

		if(!powerUpUnlock.CheckIfPowerUpUnlocked(powerUpUnlock.doubleXP.id))
		{
			OnDoubleXPLocked.Invoke();
		}


		if(!powerUpUnlock.CheckIfPowerUpUnlocked(powerUpUnlock.reroll.id) && !powerUpUnlock.CheckIfPowerUpUnlocked(powerUpUnlock.doubleXP.id))
		{
			OnBothPowerUpsLocked.Invoke();
		}
	}
}
