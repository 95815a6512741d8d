/*
 * A key marker that plays a DOTween punch-scale on its body, using the configured scale, duration,
 * vibrato and elasticity. When the tween completes, it calls the given callback.
 */
using DG.Tweening;
using UnityEngine;

namespace Zalnorel.Backgammon.UI
{
    public class LocationKey : MonoBehaviour
    {
        [Header("Components")]
        [SerializeField]
        private RectTransform body;
        [Header("Configuration")]
        public Vector3 scale = new Vector3(1.1f, 1.1f, 1.1f);
        public float duration = 0.25f;
        public int vibrato = 10;
        public float elasticity = 1f;

        public void PunchScale(System.Action onComplete)
        {
            body.transform.DOPunchScale(scale, duration, vibrato, elasticity).OnComplete(() =>
            {
                onComplete.Invoke();
            });
        }
    }
}
