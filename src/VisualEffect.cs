/*
 * Base for self-destroying effects. Finished destroys the object, and OnDestroy, which Unity runs
 * later in that frame, first completes the attached wait and then runs the handler.
 */
using System;
using UnityEngine;

public class VisualEffect : MonoBehaviour
{
    public WaitForEffectCompletion wait;
    public Action handler;

    public void Finished()
    {
        DestroyObject(this.gameObject);
    }

    void OnDestroy()
    {
        if (wait == null)
        {
            Debug.LogErrorFormat("Missing wait member on visual effect {0}", gameObject.name);
        }
        else
        {
            wait.Complete();
        }

        if(handler != null)
        {
            handler();
        }
    }
}
