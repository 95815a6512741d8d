/*
 * Shows the SC amount of the first reward. On a button press, a coroutine collects every
 * CollectableReward one after another behind an activity overlay. Once each callback has arrived,
 * it reloads the PlayFab inventory, dismisses the overlay and fires both events in order.
 * collectableRewards is not serialized, so it must be assigned before Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class RewardCollectorController : MonoBehaviour
{
    [SerializeField] Button collectButton;
    [SerializeField] TMP_Text currencyLabel;
    [System.NonSerialized]
    public CollectableReward[] collectableRewards;
    [SerializeField] GiftCollectionEvent onCollectionStart;
    [SerializeField] GiftCollectionEvent onGiftCollected;

    [System.Serializable]
    public class GiftCollectionEvent : UnityEvent
    {
    }

    protected virtual void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {
        collectButton.onClick.AddListener(Collect);
        currencyLabel.text = string.Empty;
        // Needs at least one entry; only the first reward's amount is shown.
        collectableRewards[0].GetRewards((reward) =>
        {
            currencyLabel.text = reward.SC.ToStringC();
        });
    }

    void Collect()
    {
        StartCoroutine(CollectRewards());
    }

    IEnumerator CollectRewards()
    {
        // Disabling the button component keeps repeated clicks from starting a second collection.
        collectButton.enabled = false;

        ActivityOverlay overlay = ActivityOverlay.Show();

        List<Rewards> rewards = new List<Rewards>();
        for (int i = 0; i < collectableRewards.Length; i++)
        {
            CollectableReward collectableReward = collectableRewards[i];
            bool done = false;
            collectableReward.Collect((reward) =>
            {
                if (reward != null)
                {
                    rewards.Add(reward);
                }
                done = true;
            });

            // Polls once per frame until the callback fires, so rewards are collected strictly in
            // sequence.
            while (!done)
            {
                yield return null;
            }
        }

        PlayFabManager.ReloadInventory();
        overlay.Dismiss();
        onCollectionStart.Invoke();
        onGiftCollected.Invoke();
    }
}
