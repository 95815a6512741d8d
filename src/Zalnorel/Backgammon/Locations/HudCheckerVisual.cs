/*
 * Puts the selected location's white or black checker sprite on a HUD image. The colour is set in
 * the inspector rather than read from a Checker.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Zalnorel.Backgammon.Locations
{
    public class HudCheckerVisual : MonoBehaviour
    {

        [SerializeField] private Player.PlayerColor player;
        [SerializeField] private Image image;

        void Reset()
        {
            // Reset runs in the editor and fills in the image from the same GameObject.
            image = GetComponent<Image>();
        }

        void Start()
        {
            ApplyArt();
        }
        void ApplyArt()
        {
            Location currentLocation = LocationGoalManager.Instance.GetSelectedLocation();
            // Any colour other than WHITE gets the black checker sprite.
            if (player == Player.PlayerColor.WHITE)
            {
                image.sprite = currentLocation.whiteCheckerSprite;
            }
            else
            {
                image.sprite = currentLocation.blackCheckerSprite;
            }
        }
    }
}
