/*
 * Base helpers for spawning VisualEffect prefabs. CreateEffect instantiates a prefab, optionally
 * under a canvas or at a position, and attaches the completion handler. ShowEffect also creates a
 * WaitForEffectCompletion, hands it to the effect and returns it, so callers can wait until the
 * effect is destroyed.
 */
using System;
using UnityEngine;

public class VfxManager : MonoBehaviour
{
    /// <summary>
    /// This overload is static and takes no position, so the new instance keeps the prefab's own
    /// position.
    /// </summary>
    protected static T CreateEffect<T>(T prefab, Action handler = null) where T : VisualEffect
    {
        var newEffect = GameObject.Instantiate<T>(prefab);
        newEffect.handler = handler;
        return newEffect;
    }

    protected T CreateEffect<T>(T prefab, Vector3 position, Action handler) where T : VisualEffect
    {
        var newEffect = GameObject.Instantiate<T>(prefab);
        newEffect.handler = handler;
        newEffect.transform.position = position;
        return newEffect;
    }

    protected T CreateEffect<T>(T prefab, Vector3 position, Canvas canvas, Action handler) where T : VisualEffect
    {
        // Parenting to the canvas transform puts the effect inside that canvas before its world
        // position is applied.
        var newEffect = GameObject.Instantiate<T>(prefab, canvas.transform);
        newEffect.handler = handler;
        newEffect.transform.position = position;

        return newEffect;
    }

    protected T CreateEffect<T>(T prefab, Canvas canvas, Action handler) where T : VisualEffect
    {
        var newEffect = GameObject.Instantiate<T>(prefab, canvas.transform);
        newEffect.handler = handler;
        return newEffect;
    }

	protected WaitForEffectCompletion ShowEffect(VisualEffect prefab, Vector3 position, Canvas canvas, Action handler)
    {
        WaitForEffectCompletion wait = new WaitForEffectCompletion();
        var effect = CreateEffect(prefab, position, canvas, handler);
        effect.wait = wait;
        return wait;
    }

    protected WaitForEffectCompletion ShowEffect(VisualEffect prefab, Vector3 position, Action handler = null)
    {
        // An unassigned prefab spawns nothing and yields an already completed wait, so callers
        // need no null check.
        if(prefab == null)
        {
            return WaitForEffectCompletion.GetCompleted();
        }

        WaitForEffectCompletion wait = new WaitForEffectCompletion();
        var effect = CreateEffect(prefab, position, handler);
        effect.wait = wait;
        return wait;
    }

    protected WaitForEffectCompletion ShowEffect(VisualEffect prefab, Action handler = null)
    {
        if (prefab == null)
        {
            return WaitForEffectCompletion.GetCompleted();
        }

        WaitForEffectCompletion wait = new WaitForEffectCompletion();
        // The explicit type argument selects the static overload that takes only a prefab and a
        // handler.
        var effect = CreateEffect<VisualEffect>(prefab, handler);
        effect.wait = wait;
        return wait;
    }
}
