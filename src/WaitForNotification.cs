/*
 * Suspends a coroutine until the named notification is posted after construction, using a one-shot
 * observer that sets the flag.
 */
using UnityEngine;

public class WaitForNotification : CustomYieldInstruction
{
    private bool complete;

    public WaitForNotification(string name)
    {
        NotificationManager.AddObserver(name, true, (n) => { complete = true; });
    }

    public override bool keepWaiting
    {
        get { return !complete; }
    }
}
