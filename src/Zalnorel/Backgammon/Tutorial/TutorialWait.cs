/*
 * Each time it is enabled, waits time seconds, raises onTimeOut and then fires the animator
 * trigger unless ignoreTrigger is set.
 */
namespace Zalnorel.Backgammon.Tutorial
{    
    using System.Collections;
    using UnityEngine;
    using UnityEngine.Events;

    public class TutorialWait : MonoBehaviour
    {   
        [Header("Configuration")]
        public float time;
        
        [Header("Animator")]
        public string triggerName = "Slide";

        public Animator animator;

        [SerializeField]
        private UnityEvent onTimeOut;

        private float timer;

        [SerializeField]
        private bool ignoreTrigger;
        
        void OnEnable()
        {
            timer = this.time;
            // Disabling the object stops this coroutine, and enabling it again restarts the full
            // wait.
            StartCoroutine(this.RunTimer());
        }        

        private IEnumerator RunTimer()
        {
            yield return new WaitForSeconds(this.time);
            // Listeners of onTimeOut run before the animator trigger is set.
            this.onTimeOut.Invoke();
            if (!ignoreTrigger) animator.SetTrigger(triggerName);
        }
    }
}
