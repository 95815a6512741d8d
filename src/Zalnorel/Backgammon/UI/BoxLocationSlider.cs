using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI
{
    [RequireComponent(typeof(Slider))]
    public class BoxLocationSlider : MonoBehaviour
    {

        [Header("Configuration")]
        [SerializeField] private float totalTimeToComplete;
        [SerializeField] private Ease slideEase;

        [Header("Scene References")]
        [SerializeField] private LevelingScreenDirector levelingDirector;
        [SerializeField] private BoxLocationKeys keys;
        [SerializeField] private MainMenuScreen mainMenuScreen;
        [SerializeField] float delayAfterFinishingSlide = 1f;

        [Header("Components")]
        [SerializeField] private Animator animator;

        private Slider slider;

        void Awake()
        {
            slider = GetComponent<Slider>();
            slider.value = 0;
        }

        /// <summary>
        /// Each key owns an equal share of the bar. With 3 keys, key i is reached at (i + 1) / 3.
        /// </summary>
        public void UpdateSlider(float progression,float old)
        {

            //Divvies the Sliders Value into equal chunks according to the Number Of GoalPoints Awarded
            float step = 1f / keys.Count;

            SlideTo(step ,progression, 0);
        }

        /// <summary>
        /// Slides key by key and waits for each unlock animation before moving on. For example, 3
        /// keys with progression 0.8 go to 0.333, animate key 0, go to 0.667, animate key 1, and
        /// then stop at 0.8 because 0.8 is below 1.0.
        /// </summary>
        void SlideTo(float step , float progression , int nextKeyIndex)
        {
            keys.SetChestImage();

            // SetSpeedBased makes this a speed in units per second, so a full bar of 1 takes
            // totalTimeToComplete seconds. For example, a value of 2 gives a speed of 0.5, so a
            // slide of 0.25 lasts 0.5 s.
            var speedFactor = 1f / totalTimeToComplete;
            float nextIndexStep = step + step * nextKeyIndex;

            // After every key is passed, the flow ends with the dice animation and a menu update,
            // and ExecuteNextEvent is not called.
            if (nextKeyIndex >= keys.Count)
            {
                DOTween.To(() => slider.value, x => slider.value = x, progression, speedFactor).SetSpeedBased().SetEase(slideEase)
                    .OnComplete(() =>
                    {                        
                        animator.Play("Anim_GameOver_Unlock_Dice");
                        mainMenuScreen.UpdateMenu();
                    });
            }
            else if (progression >= nextIndexStep)
            {           
                //Sliders Value is still higher than the following position. So we just finish the tween
                DOTween.To(() => slider.value, x => slider.value = x, nextIndexStep, speedFactor).SetSpeedBased().SetEase(slideEase)
                    .OnComplete(()=>
                    {
                        //Plays an animation of the chest opening and waits until the animation is over
                        keys.PlayUnlockKeyAnimation(nextKeyIndex , ()=> 
                        {
                            //after the animation has played execute the function required to setup next key slide
                            SlideTo(step, progression, nextKeyIndex+1);
                        });
                        
                    });
            }
            else
            {               
                //Sliders Value is lower than the following position. So we just call a slider to the PlayerProgression
                DOTween.To(() => slider.value, x => slider.value = x, progression, speedFactor).SetSpeedBased().SetEase(slideEase)
                    .OnComplete(SliderFinishedCallback);
            }
        }

        void SliderFinishedCallback()
        {
            // Invoke finds the method by name, so renaming ExecuteNextEvent breaks this call
            // without a compile error.
            Invoke("ExecuteNextEvent", delayAfterFinishingSlide);
        }

        private void ExecuteNextEvent()
        {
            levelingDirector.ExecuteNextEventOnFlow();
        }
    }
}
