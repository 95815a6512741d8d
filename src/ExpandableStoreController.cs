/*
 * Prepares a normal and an expanded store display once at Start, then toggles their two root
 * objects so each swap activates one view and deactivates the other.
 */
using UnityEngine;

public class ExpandableStoreController : MonoBehaviour
{
	public Zalnorel.Backgammon.Store.StoreDisplay normalStore;
	public Zalnorel.Backgammon.Store.StoreDisplay expandedStore;
	public GameObject normalStoreObject;
	public GameObject expandedStoreObject;

	void Start()
	{
		normalStore.SetupStoreDisplay();
		expandedStore.SetupStoreDisplay();
	}

	public void ExpandStore()
	{
		normalStoreObject.SetActive(false);
		expandedStoreObject.SetActive(true);
	}

	public void RetractStore()
	{
		normalStoreObject.SetActive(true);
		expandedStoreObject.SetActive(false);
	}
}
