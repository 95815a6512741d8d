using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using TMPro;

using Zalnorel.Backgammon;
using Zalnorel.Backgammon.Persistence;

/// <summary>
/// Shows completed daily goals one at a time, waiting timeBetweenPopups seconds between each popup.
/// </summary>
public class DailyGoalCompletedFeedback : MonoBehaviour
{
	[SerializeField] GameObject panel;
	[SerializeField] TextMeshProUGUI description;
	DailyGoalsManager manager;

	Queue<DailyGoal> goalsCompletedQueue = new Queue<DailyGoal>();
	bool showing = false;

	[SerializeField] float timeBetweenPopups = 1.5f;

	void Awake()
	{
		manager = DailyGoalsManager.Instance;
	}
	
	void OnEnable()
	{
		manager.OnGoalCompleted.AddListener(OnGoalCompleted);
		// A run that a disable stopped goes on with the goals still queued.
		if(goalsCompletedQueue.Count > 0)
			StartCoroutine(ShowQueuedGoals());
	}
	
	void OnDisable()
	{
		manager.OnGoalCompleted.RemoveListener(OnGoalCompleted);
		// Disabling stops a running pass, which then never clears the flag itself.
		showing = false;
	}

	/// <summary>
	/// Starts a new run only when none is active. Goals that arrive while popups are showing wait
	/// in the queue.
	/// </summary>
	void OnGoalCompleted(DailyGoal goal)
	{
		goalsCompletedQueue.Enqueue(goal);

		if(!showing)
			StartCoroutine(ShowQueuedGoals());
	}

	/// <summary>
	/// Each pass shows one goal and then, after the wait, starts another pass if more goals are
	/// queued. The showing flag stays true the whole time, until a disable stops the run.
	/// </summary>
	IEnumerator ShowQueuedGoals()
	{
		showing = true;

		ShowGoal(goalsCompletedQueue.Dequeue());
		
		yield return new WaitForSeconds(timeBetweenPopups);

		if(goalsCompletedQueue.Count > 0)
			StartCoroutine(ShowQueuedGoals());
		else
			showing = false;
	}

	void ShowGoal(DailyGoal goal)
	{
		SetDescription(goal);
		// Turning the panel off and on again restarts its appearance even if it was still active.
		panel.SetActive(false);
		panel.SetActive(true);
	}

	void SetDescription(DailyGoal dailyGoal)
	{
		string descriptionBasedType = manager.GetDescriptionBasedOnType(dailyGoal.typeId, true);
		// For the roll goals, the die face 1 to 6 is passed as the second format argument, after
		// the target amount.
		switch (dailyGoal.typeId)
		{
		case GoalType.roll1:
			description.text = string.Format(descriptionBasedType, dailyGoal.targetAmount, 1);
			break;
		case GoalType.roll2:
			description.text = string.Format(descriptionBasedType, dailyGoal.targetAmount, 2);
			break;
		case GoalType.roll3:
			description.text = string.Format(descriptionBasedType, dailyGoal.targetAmount, 3);
			break;
		case GoalType.roll4:
			description.text = string.Format(descriptionBasedType, dailyGoal.targetAmount, 4);
			break;
		case GoalType.roll5:
			description.text = string.Format(descriptionBasedType, dailyGoal.targetAmount, 5);
			break;
		case GoalType.roll6:
			description.text = string.Format(descriptionBasedType, dailyGoal.targetAmount, 6);
			break;
		default:
			description.text = string.Format(descriptionBasedType, dailyGoal.targetAmount);
			break;
		}

		description.text += " " + manager.GetAdditionalLocationText(dailyGoal);
	}
}
