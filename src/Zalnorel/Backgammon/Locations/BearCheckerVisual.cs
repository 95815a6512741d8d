/*
 * Colours a bear-off tray by its owner, using the selected location's white or black bear-off
 * colour on the shader's _ColorTex property.
 */
using UnityEngine;

namespace Zalnorel.Backgammon.Locations
{
    public class BearCheckerVisual : MonoBehaviour
    {
		
		
		[SerializeField] private MeshRenderer body;

		Home home;
		
        void Reset()
        {
			
            // Reset runs in the editor and fills in the renderer from the same GameObject.
            body = GetComponent<MeshRenderer>();
        }

        void Start()
		{
			home = GetComponentInParent<Home>();
            ApplyArt();
        }
        void ApplyArt()
        {
            // If no parent has a Home, the material is left unchanged. Any colour other than WHITE
            // gets the black colour.
            if(home!=null)
            {
                Location selectedLocation = LocationGoalManager.Instance.GetSelectedLocation();
                if (home.OccupyingPlayer == Player.PlayerColor.WHITE)
                {
                    body.material.SetColor("_ColorTex", selectedLocation.whiteBearOffColor);
                }
                else
                {
                    body.material.SetColor("_ColorTex", selectedLocation.blackBearOffColor);
                }
            }
        }
    }
}
