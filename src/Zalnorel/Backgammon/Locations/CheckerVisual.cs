using UnityEngine;

namespace Zalnorel.Backgammon.Locations
{
    [RequireComponent(typeof(Checker))]
    public class CheckerVisual : MonoBehaviour
    {
		[SerializeField] private SpriteRenderer sprite;
		private LocationGoalManager locatioManager;

		/// <summary>
		/// A location must be selected before this runs; a null selection throws in ApplyArt.
		/// </summary>
		private void Start()
		{
			locatioManager = LocationGoalManager.Instance;
			ApplyArt();
		}
		void ApplyArt()
        {
			Location currentLocation = locatioManager.GetSelectedLocation();
			// Any colour other than white gets the black sprite.
			if (GetComponent<Checker>().player == Player.PlayerColor.WHITE)
			{
				sprite.sprite = currentLocation.whiteCheckerSprite;
			}
			else
			{
				sprite.sprite = currentLocation.blackCheckerSprite;
			}
			GetComponent<Checker>().ChangeHighlightColor(currentLocation.checkerHighlightColor);
		}
		/// <summary>
		/// Sets the order in layer attribute of the checker visual.
		/// </summary>
		/// <param name="order">Order to set the checker visual to</param>
        public void SetSpriteOrderInLayer(int order)
        {
			// Sprites with a higher order are drawn on top.
			sprite.sortingOrder = order;
        }
	}
}
