/*
 * Forwards only the first click to the location button of the LocationMenu found under
 * parentObject, and later clicks do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Zalnorel.Backgammon.UI;

public class TutorialFakeLocationButton : MonoBehaviour
{
    [SerializeField]
    private GameObject parentObject;

    private bool alreadyClicked = false;

    public void OnClick()
    {
        if (alreadyClicked)
        {
            return;
        }

        alreadyClicked = true;

        Button b = parentObject.GetComponentInChildren<LocationMenu>().locationButton;
        b.onClick.Invoke();
    }
}
