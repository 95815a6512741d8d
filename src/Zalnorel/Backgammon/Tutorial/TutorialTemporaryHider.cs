/*
 * Each time this component is enabled, it hides target, waits timeToShow seconds and then shows it
 * again with a scale-up tween.
 */
namespace Zalnorel.Backgammon.Tutorial
{
    using System.Collections;
    using UnityEngine;
    using DG.Tweening;
    public class TutorialTemporaryHider : MonoBehaviour
    {
        [SerializeField]
        private GameObject target;

        [Header("Configuration")]
        [SerializeField]
        private float timeToShow = 1f;

        [Header("Animation")]
        public float animationTime;

        public Ease animationEase;

        void OnEnable()
        {
            target.SetActive(false);
            StartCoroutine(Show(timeToShow));
        }

        private IEnumerator Show(float delay)
        {
            yield return new WaitForSeconds(delay);
            target.SetActive(true);
            
            // From() makes the tween start at zero scale and grow to the target's current scale
            // over animationTime.
            target.transform.DOScale(Vector3.zero, animationTime).From().SetEase(animationEase);
        }
    }
}
