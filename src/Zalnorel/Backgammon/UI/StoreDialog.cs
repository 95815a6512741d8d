using System;
using System.Collections;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    /// <summary>
    /// Currency the store sells the player.
    /// </summary>
    public enum StoreType
    {
        Soft
    }

    /// <summary>
    /// What opened the store; logged as the store navigation trigger.
    /// </summary>
    public enum StoreTrigger
    {
        Debug
    }

    /// <summary>
    /// Opens the in-app store screen (InAppScreen) through the screen manager that holds it, and
    /// calls the handler once the screen has closed again.
    /// </summary>
    public static class StoreDialog
    {
        public static void Show(StoreType type, StoreTrigger trigger, Action handler)
        {
            Open(trigger.ToString(), handler);
        }

        public static void ShowInsufficientFunds(StoreType type, Action handler)
        {
            Open("InsufficientFunds", handler);
        }

        static void Open(string trigger, Action handler)
        {
            AnalyticsManager.LogNav_Store(trigger);

            foreach (ScreenManager screenManager in UnityEngine.Object.FindObjectsOfType<ScreenManager>())
            {
                InAppScreen screen = screenManager.GetComponentInChildren<InAppScreen>(true);
                if (screen != null)
                {
                    screenManager.Show(screen.name);
                    screenManager.StartCoroutine(WaitForClose(screen, handler));
                    return;
                }
            }

            Debug.LogWarning("StoreDialog: no in-app store screen in the scene");
            if (handler != null)
                handler();
        }

        static IEnumerator WaitForClose(InAppScreen screen, Action handler)
        {
            // The screen opens on this frame; wait until it is hidden or destroyed.
            yield return null;
            while (screen != null && screen.gameObject.activeSelf)
                yield return null;

            if (handler != null)
                handler();
        }
    }
}
