/*
 * Static entry points for main-menu reward and purchase effects, routed through the one instance
 * registered in Awake. Each Show method reads screen positions from PositionManager and
 * instantiates a prefab through the VfxManager helpers. It returns a WaitForEffectCompletion that
 * the spawned VisualEffect completes when it is destroyed. When no instance is alive, the methods
 * spawn nothing and return WaitForEffectCompletion.GetCompleted().
 */
using System;
using UnityEngine;

public class MainMenuVfxManager : VfxManager
{

    [Header("Vfx")]
    [SerializeField]
    PurchaseSuccessVisualEffect cashPurchaseSuccessEffectPrefab;
    [SerializeField]
    PurchaseSuccessVisualEffect cashRewardEffectPrefab;
    [SerializeField]
    PurchaseSuccessVisualEffect coinDripRewardEffectPrefab;
    [SerializeField]
    PurchaseSuccessVisualEffect xpRewardEffectPrefab;

    [SerializeField]
    VisualEffect UnlockBuyinPrefab;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. Every static Show method checks it first, so they can
    /// be called from scenes that have no manager.
    /// </summary>
    static MainMenuVfxManager sharedManager = null;

    public static WaitForEffectCompletion ShowCashPuchase(int amount, Action handler = null)
    {
        if (sharedManager == null)
            return WaitForEffectCompletion.GetCompleted();

        // PositionManager returns Vector3.zero for a key nobody has registered, so the effect then
        // targets the world origin.
        Vector3 targetPosition = PositionManager.GetRegisteredPosition(PositionManager.SoftCurrencyPositionKey);
        return sharedManager.ShowEffect(sharedManager.cashPurchaseSuccessEffectPrefab, amount, targetPosition, handler);
    }

    public static WaitForEffectCompletion ShowCashReward(int amount, Action handler = null)
    {
        if (sharedManager == null)
            return WaitForEffectCompletion.GetCompleted();

        Vector3 targetPosition = PositionManager.GetRegisteredPosition(PositionManager.SoftCurrencyPositionKey);
        return sharedManager.ShowEffect(sharedManager.cashRewardEffectPrefab, amount, targetPosition, handler);
    }

    public static WaitForEffectCompletion ShowCoinDripReward(int amount, Action handler = null)
    {
        // Unlike the other Show methods, this one still runs the handler when there is no manager,
        // so a caller waiting on the callback gets it.
        if (sharedManager == null)
        {
            if (handler != null) handler();
            return WaitForEffectCompletion.GetCompleted();
        }
        Vector3 startPosition = PositionManager.GetRegisteredPosition(PositionManager.CoinDripPositionKey);
        Vector3 targetPosition = PositionManager.GetRegisteredPosition(PositionManager.SoftCurrencyPositionKey);
        return sharedManager.ShowEffect(sharedManager.coinDripRewardEffectPrefab, amount, startPosition, targetPosition, handler);
    }

    public static WaitForEffectCompletion ShowXPReward(int amount, Action handler = null)
    {
        if (sharedManager == null)
            return WaitForEffectCompletion.GetCompleted();

        Vector3 targetPosition = PositionManager.GetRegisteredPosition(PositionManager.ExperiencePositionKey);
        return sharedManager.ShowEffect(sharedManager.xpRewardEffectPrefab, amount, targetPosition, handler);
    }

    public static WaitForEffectCompletion ShowUnlockBuyin(Vector3 position, Action handler = null)
    {
        if (sharedManager == null)
            return WaitForEffectCompletion.GetCompleted();

        // Uses the base ShowEffect, which also returns a completed wait when UnlockBuyinPrefab is
        // unassigned.
        return sharedManager.ShowEffect(sharedManager.UnlockBuyinPrefab, position, handler);
    }

    WaitForEffectCompletion ShowEffect(PurchaseSuccessVisualEffect prefab, int amount, Vector3 startPosition, Vector3 targetPosition, Action handler)
    {
        WaitForEffectCompletion wait = new WaitForEffectCompletion();
        var effect = CreateEffect(prefab, startPosition, handler);
        // These fields are set right after instantiation. The effect's Start runs later, before
        // its first Update, so it already sees these values.
        effect.wait = wait;
        effect.amount = amount;
        effect.targetPosition = targetPosition;
        return wait;
    }

    WaitForEffectCompletion ShowEffect(PurchaseSuccessVisualEffect prefab, int amount, Vector3 targetPosition, Action handler)
    {
        return ShowEffect(prefab, amount, Vector3.zero, targetPosition, handler);
    }

    void Awake()
    {
            sharedManager = this;
    }

    void OnDestroy()
    {
        sharedManager = null;
    }
}
