/*
 * Notice screen that hides itself 1.7 seconds after showing by calling Hide on the scene's
 * ScreenManager.
 */
using UnityEngine;
using System.Collections;

namespace Zalnorel.Backgammon.UI
{
    public class NoMovesScreen : AnimatorScreen
    {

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
