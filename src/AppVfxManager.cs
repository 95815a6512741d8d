using System;
using UnityEngine;

/// <summary>
/// Static entry points for app-wide screen transitions; the most recently awakened instance serves
/// every call.
/// </summary>
public class AppVfxManager : VfxManager
{

    [Header("Vfx")]
    [SerializeField]
    TransitionFader transitionPrefab;
    [SerializeField]
    TransitionFader insufficientFundsTransitionPrefab;

    static AppVfxManager sharedManager = null;

    public static WaitForEffectCompletion ShowTransition(Action handler = null)
    {
        return ShowFader(sharedManager == null ? null : sharedManager.transitionPrefab, handler);
    }

    public static WaitForEffectCompletion ShowTransitionInsufficientFunds(Action handler = null)
    {
        return ShowFader(sharedManager == null ? null : sharedManager.insufficientFundsTransitionPrefab, handler);
    }

    /// <summary>
    /// The handler runs once the fader finishes. With no manager or no fader it runs at once, so
    /// what waits behind the transition is never lost.
    /// </summary>
    static WaitForEffectCompletion ShowFader(TransitionFader prefab, Action handler)
    {
        if (prefab == null)
        {
            if (handler != null) handler();
            return WaitForEffectCompletion.GetCompleted();
        }
        return sharedManager.ShowEffect(prefab, handler);
    }

    void Awake()
    {
        sharedManager = this;
    }

    void OnDestroy()
    {
        if (sharedManager == this)
            sharedManager = null;
    }
}
