/*
 * Lays out key markers along a bar for one location. It finds the location's title data entry and
 * reads its goal count. It then places one new key per goal except the last at even steps across
 * keysParent. Last, it appends the prebuilt lastKey, so the list holds one key per goal.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.Goals;

namespace Zalnorel.Backgammon.UI
{
    public class LocationKeys : MonoBehaviour
    {
        [Header("Configuration")]
        [SerializeField]        
        private LocationKey keyPrefab;
        [SerializeField]
        private Vector3 shift = new Vector3(-15f, 0, 0f);

        [Header("References")]
        [SerializeField]
        private LocationMenu locationMenu;

        [Header("Components")]
        [SerializeField]
        private RectTransform keysParent;
        [SerializeField]
        private LocationKey lastKey;

    
        private List<LocationKey> keys = new List<LocationKey>();
        private Location location;

        /// <summary>
        /// Unity calls Reset in the editor, so the parent menu is filled in when the component is
        /// added or reset.
        /// </summary>
        private void Reset()
        {
            if (locationMenu == null)
            {
                locationMenu = GetComponentInParent<LocationMenu>();
            }
        }
        
        private void Start()
        {
            location = locationMenu.GetLocation();

            Assemble();
        }

        private void Assemble()
        {
            var locationsInfo = PlayFabManager.TitleData.locationsInfo;
            var goalsinfo = PlayFabManager.TitleData.locationsGoalsInfo;

            LocationInfo locationInfo = null;
            foreach (var item in locationsInfo)
            {
                if (item.CurrentLocation == location.levelID)
                {
                    locationInfo = item;
                    break;
                }
            }

            if (locationInfo == null)
            {
                // A location with no title data entry gets no keys, and lastKey is not added to
                // the list either.
                return;
            }

            var total = goalsinfo[locationInfo.goalIndex].goals.Length;
            var parentWidth = keysParent.rect.width;

            float diff = parentWidth / total;

            for (int i = 1; i < total; i++)
            {
                var key = Instantiate(keyPrefab, keysParent);
                // Example: a parent 300 wide with 3 goals gives a step of 100, so after the shift
                // the keys sit at x 85 and 185.
                key.transform.localPosition = diff * i * Vector3.right + shift;
                keys.Add(key);
            }

            keys.Add(lastKey);
        }
    }
}
