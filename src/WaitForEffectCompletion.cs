/*
 * Yield instruction that keeps a coroutine suspended until Complete is called, while GetCompleted
 * returns one that lets the coroutine continue on Unity's first check.
 */
using UnityEngine;

public class WaitForEffectCompletion : CustomYieldInstruction
{
    private bool complete;

    public WaitForEffectCompletion()
    {
    }

    public override bool keepWaiting
    {
        get { return !complete; }
    }

    public void Complete()
    {
        complete = true;
    }

    public static WaitForEffectCompletion GetCompleted()
    {
        return new WaitForEffectCompletion {complete = true};
    }
}
