/*
 * On enable, counts down timeToClick seconds, reports the remaining fraction each frame through
 * OnTimerUpdated, and then clicks targetButton.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.Events;

    [System.Serializable]
    public class TimedEvent : UnityEvent<float> { }
    public class TutorialTimedButton : MonoBehaviour
    {
        public TimedEvent OnTimerUpdated;

        [SerializeField]
        private float timeToClick;

        [SerializeField]
        private Button targetButton;

        void OnEnable()
        {            
            StartCoroutine(DelayedClick(this.timeToClick));
        }

        private IEnumerator DelayedClick(float delay)
        {
            float timer = delay;

            // The fraction starts at 1 and falls toward 0. With delay 2 and a 0.5 s frame it
            // reports 1, then 0.75, and so on, and the last value can dip below 0.
            this.OnTimerUpdated.Invoke(timer / delay);


            while (timer > 0)
            {
                yield return null;
                timer -= Time.deltaTime;
                this.OnTimerUpdated.Invoke(timer / delay);
            }
            targetButton.onClick.Invoke();
        }
    }
}
