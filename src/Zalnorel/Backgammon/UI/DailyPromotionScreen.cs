/*
 * Animator-based screen that adds only an empty Start.
 */
using TMPro;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    public class DailyPromotionScreen : AnimatorScreen
    {
        void Start()
        {
        }
    }
}
