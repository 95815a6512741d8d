/*
 * Shows either a chest or a dice icon for one location. Start finds the location through the
 * parent LocationMenu, picks the chest that fits the location's goal count, and draws once with
 * progress -1, which lights no keys. Later UpdateDisplay calls read the serialized menu instead. A
 * mastered location shows the dice unless onlyShowChest is set; otherwise the chest lights keys
 * for the given progress.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.Goals;

namespace Zalnorel.Backgammon.UI {
    public class LocationChestDiceImage : MonoBehaviour {
        [SerializeField]
        private GameObject[] chestImages;
        [SerializeField]
        private GameObject diceImage;
        [SerializeField]
        private LocationMenu menu;
        [SerializeField]
        private Image imageToChange;
        private LocationMenu locationMenu;
        private Location location;
        private LocationChestImage SelectedChest;
        private float totalGoals;

        [SerializeField]
        private bool onlyShowChest;

        private void Start() {
            if (locationMenu == null) {
                locationMenu = GetComponentInParent<LocationMenu>();
            }
            location = locationMenu.GetLocation();
            Assemble();
            UpdateDisplay(-1);
        }

        private void Assemble() {
            var locationsInfo = PlayFabManager.TitleData.locationsInfo;
            var goalsinfo = PlayFabManager.TitleData.locationsGoalsInfo;

            LocationInfo locationInfo = null;
            foreach (var item in locationsInfo) {
                // Matches title data entries against the location's levelID; the first match wins.
                if (item.CurrentLocation == location.levelID) {
                    locationInfo = item;
                    break;
                }
            }
            if (locationInfo == null) {
                // A location missing from title data falls back to the last chest and leaves
                // totalGoals at 0.
                SelectedChest = chestImages[chestImages.Length - 1].GetComponent<LocationChestImage>();
                return;
            }


            this.totalGoals = goalsinfo[locationInfo.goalIndex].goals.Length;
            if (this.chestImages.Length > 0) {
                // Chests are indexed by goal count minus one, so 3 goals select chestImages[2].
                this.SelectedChest = this.chestImages[(int)totalGoals - 1].GetComponent<LocationChestImage>();
            }
        }

        public void UpdateDisplay(float progress) {
            var location = menu.GetLocation();
            if (location.Mastered && !onlyShowChest) {
                ShowDice();
            }
            else {
                ShowChest(progress);
            }
        }
        
        private void DisplayKeys(float progress) {
            float typeToComplete = 1 / totalGoals;
        }

        private void ShowChest(float progress) {
            if (this.diceImage != null) {
                this.diceImage.SetActive(false);
            }
            if (this.SelectedChest != null) {
                this.SelectedChest.gameObject.SetActive(true);
                this.SelectedChest.LightUpKeys(progress);
            }
        }

        private void ShowDice() {
            // The dice sprite comes from the serialized menu's location, not the one resolved in
            // Start.
            imageToChange.sprite = menu.GetLocation().diceIcon;
            if (this.diceImage != null) {
                diceImage.SetActive(true);
            }
            if (this.SelectedChest != null) {
                this.SelectedChest.gameObject.SetActive(false);
            }
            
        }
    }
}
