/*
 * Turn notice screen with a turnText label. It hides itself 1.7 seconds after showing by calling
 * Hide on the scene's ScreenManager.
 */
using TMPro;
using UnityEngine;
using System.Collections;

namespace Zalnorel.Backgammon.UI
{
    public class TurnScreen : AnimatorScreen
    {
        public TextMeshProUGUI turnText;

        public override void OnShow()
        {
            base.OnShow();
            StartCoroutine(DismissWindow());
        }

        IEnumerator DismissWindow()
        {
            yield return new WaitForSeconds(1.7f);
            ScreenManager scr = FindObjectOfType<ScreenManager>();
            scr.Hide();
        }
    }
}
