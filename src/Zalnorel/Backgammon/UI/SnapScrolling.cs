using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.UI {

    /// <summary>
    /// Glides the menu's location list to one panel. Panels are the content's children, evenly
    /// spread over the horizontal scroll range.
    /// </summary>
    public class SnapScrolling : MonoBehaviour {

        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private float snapSpeed = 10f;

        private bool snapping;
        private float target;

        /// <summary>
        /// Index 0 is the first panel; an index past the end goes to the last panel.
        /// </summary>
        public void GoToLocationPanel(int index) {
            int panels = scrollRect.content.childCount;
            target = panels > 1 ? Mathf.Clamp01((float)index / (panels - 1)) : 0f;
            snapping = true;
        }

        void Update() {
            if (!snapping) {
                return;
            }

            float position = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, target, snapSpeed * Time.deltaTime);
            // Stops once within a thousandth of the range and lands exactly on the panel.
            if (Mathf.Abs(position - target) < 0.001f) {
                position = target;
                snapping = false;
            }
            scrollRect.horizontalNormalizedPosition = position;
        }
    }
}
