/*
 * A yield instruction that keeps a Unity coroutine suspended until one of the Complete overloads
 * runs, then exposes the PlayFab result and error. Every overload sets both fields before marking
 * completion.
 */
using UnityEngine;
using PlayFab;
using PlayFab.SharedModels;

public class WaitForPlayFabRequest<T> : CustomYieldInstruction
where T : PlayFabResultCommon
{
    public T Result;
    public PlayFabError Error;

    /// <summary>
    /// Nothing resets it once it is true, so each instance finishes one wait only.
    /// </summary>
    private bool complete = false;

    public WaitForPlayFabRequest() : base() { }

    public override bool keepWaiting
    {
        get
        {
            return !complete;
        }
    }

    public void Complete(T r, PlayFabError e)
    {
        Result = r;
        Error = e;
        complete = true;
    }

    public void Complete(T r)
    {
        Result = r;
        Error = null;
        complete = true;
    }

    public void Complete(PlayFabError e)
    {
        Result = null;
        Error = e;
        complete = true;
    }
}
