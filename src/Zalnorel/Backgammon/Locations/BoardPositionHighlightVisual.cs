/*
 * Sets a board position highlight to the selected location's highlight colour, and its _Intensity
 * shader value to the location's highlightIntensity, when the object starts.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.Locations
{
    public class BoardPositionHighlightVisual : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer highlight;

        void Reset()
        {
            // Reset runs in the editor and fills in the reference from the same GameObject.
            highlight = GetComponent<SpriteRenderer>();
        }

        void Start()
        {
            ApplyArt();
        }

        void ApplyArt()
        {
            Location selectedLocation = LocationGoalManager.Instance.GetSelectedLocation();
            highlight.material.color = selectedLocation.highlightColor;
            highlight.material.SetFloat("_Intensity",selectedLocation.highlightIntensity);
        }
    }
}
