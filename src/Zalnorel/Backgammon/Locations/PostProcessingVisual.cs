/*
 * Swaps the post-process volume's profile for the selected location's profile when the object
 * starts.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace Zalnorel.Backgammon.Locations
{
    public class PostProcessingVisual : MonoBehaviour
    {
        [SerializeField] private PostProcessVolume postProcessVolume;

        void Reset()
        {
            postProcessVolume = GetComponent<PostProcessVolume>();
        }

        void Start()
        {
            ApplyArt();
        }

        void ApplyArt()
        {
            Location selectedLocation = LocationGoalManager.Instance.GetSelectedLocation();
            if (selectedLocation.postProcessEffect != null)
            {
                // The shared profile asset is assigned to this volume directly.
                postProcessVolume.profile = selectedLocation.postProcessEffect;
            }
            else
            {
                // With no profile set, the volume keeps whatever profile it already had, and the
                // location's type and asset name are logged.
                Debug.LogError(string.Format("The {0} {1} is missing a PostProcessProfile.", selectedLocation.GetType().Name, selectedLocation.name));
            }
        }
    }
}
