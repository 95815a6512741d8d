/*
 * Drives a location's goal slider. It starts at 0 and jumps to the stored progression once goals
 * load. From then on it animates upward on goal updates for this location, raising onFinishTween
 * with the target value at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI
{

    /// <summary>
    /// Marked serializable so that an event carrying a float can be wired in the inspector.
    /// </summary>
    [Serializable]
    public class FloatUnityEvent : UnityEvent<float> {};

    [RequireComponent(typeof(Slider))]
    public class LocationSlider : MonoBehaviour
    {
        [SerializeField]
        private LocationMenu menu;

        [SerializeField]
        private float totalTimeToComplete;

        [SerializeField]
        private FloatUnityEvent onFinishTween;
        private Slider slider;
        private User user;
        private string typeOfGoal;

        private WaitForEndOfFrame endOfFrame;

        private void Awake()
        {
            slider = GetComponent<Slider>();
            slider.value = 0f;
        }

        private void Start()
        {
            user = User.Instance;
            
            user.OnGoalsLoaded(Initialize);
        }

        void OnDestroy()
        {
            if (user != null)
            {
                user.RemoveGoalsLoadedEvent(Initialize);
                user.onGoalUpdated -= UpdateSlider;
            }
            
        }

        void Initialize(object sender, EventArgs e)
        {
            float progress = user.ProgressionFor(menu.LocationId);

            slider.value = progress;

            // Subscribing only here means goal updates that arrive before goals load are not
            // animated.
            user.onGoalUpdated += UpdateSlider;
            
        }
       
        private void UpdateSlider(float progression, float old, string location)
        {
            if (menu.LocationId == location)
            {
                StartCoroutine(FillSlide(progression));
            }
        }

        IEnumerator FillSlide(float progression)
        {
            float initialValue = slider.value;
            // The fill lasts totalTimeToComplete times the part still unfilled at its start. With
            // 2 seconds and a start of 0.25, reaching any target takes 1.5 seconds.
            float remainingTime = totalTimeToComplete * (1f - slider.value);
            float end = progression;

            float timePassed = 0;

            // A target at or below the current value skips the animation, but the event still
            // fires.
            while (slider.value < end)
            {
                timePassed += Time.deltaTime;
                slider.value = Mathf.Lerp(initialValue, end, timePassed / remainingTime);
                yield return endOfFrame; 
            }

            onFinishTween.Invoke(end);
        }
    }
}
