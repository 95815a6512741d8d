/*
 * Counts down to a UTC finish time, rewriting the label once per whole second and showing Ready
 * once the time has passed.
 */
using UnityEngine;
using TMPro;
using System;

public class CountdownTimer : MonoBehaviour
{
	public DateTime finishTime;
	public TMP_Text countLabel;

	int lastValue = -1;
	bool disableUpdate = false;

	public TimeSpan timeRemaining
	{
		set 
		{
			finishTime = DateTime.UtcNow + value;
			// Setting a new remaining time restarts updates that a finished countdown stopped.
			disableUpdate = false;

		}
		get
		{
			return finishTime - DateTime.UtcNow;
		}
	}

	void Update ()
	{
		if (disableUpdate)
		{
			return;
		}

		string countFeelLabel = null;
		var span = finishTime - DateTime.UtcNow;
		if (span.TotalSeconds > 0)
		{
			if ((int)span.TotalSeconds == lastValue)
			{
				// no need to update the text again
				return;
			}
			
			// Hours are the total and don't wrap at a day: 1 day 2 h 3 min 4 s shows as 26:03:04.
			countFeelLabel = string.Format("{0}:{1:D2}:{2:D2}", (int)span.TotalHours, span.Minutes, span.Seconds);
			lastValue = (int)span.TotalSeconds;
		}
		else
		{
			countFeelLabel = "Ready";
			disableUpdate = true;
		}

		if (countFeelLabel != countLabel.text)
		{
			countLabel.text = countFeelLabel;
		}
	}
}
