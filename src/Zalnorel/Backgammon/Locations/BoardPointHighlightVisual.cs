/*
 * Sets a board point's highlight sprite material to the selected location's point highlight colour
 * when the object starts.
 */
using UnityEngine;
using Zalnorel.Backgammon;

namespace Zalnorel.Backgammon.Locations
{
    public class BoardPointHighlightVisual : MonoBehaviour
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
            highlight.material.color = selectedLocation.highlightPointColor;
        }
    }
}
