/*
 * Reward or purchase effect that destroys itself through Finished after duration seconds.
 * MainMenuVfxManager fills in amount and targetPosition right after instantiating it.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class PurchaseSuccessVisualEffect : VisualEffect
{

    [SerializeField]
    float duration=0.5f;

    [System.NonSerialized]
    public int amount;

    [System.NonSerialized]
    public Vector3 targetPosition;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(duration);
        Finished();
    }
}
