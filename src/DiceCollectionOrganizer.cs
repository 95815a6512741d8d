/*
 * Builds a profile list with one die-collection entry per location, each initialized with that
 * location's level ID, then one frame later shifts the container horizontally by half its width.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Zalnorel.Backgammon;

public class DiceCollectionOrganizer : MonoBehaviour {
    public GameObject dieCollectionPrefab;
    public GameObject listParent;
    
    LocationGoalManager locationManager;
    public RectTransform container;

	void Start () {
        locationManager = LocationGoalManager.Instance;
        List<Location> locations = locationManager.allLocations;

        for (int i = 0; i < locations.Count; i++) {
            var aux = Instantiate(dieCollectionPrefab, listParent.transform);
            var collection = aux.GetComponent<ProfileDieCollection>();
            collection.Initialize(locations[i].levelID);
        }

        StartCoroutine(DelayAction());
	}

    IEnumerator DelayAction() {
        yield return null;
        // Read one frame after Start; for example a sizeDelta width of 1200 puts the container at
        // x = 600, keeping its current y.
        container.anchoredPosition = new Vector2(container.sizeDelta.x / 2, container.anchoredPosition.y);
    }


}
