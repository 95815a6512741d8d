/*
 * Hides the assigned ScreenManager half a second after CloseWindow, because Invoke looks up Close
 * by its name string, so renaming Close breaks the delay.
 */
using UnityEngine;
using Zalnorel.Backgammon.UI;

public class ScreenManagerHelper : MonoBehaviour
{
    [SerializeField] private ScreenManager manager;

	public void CloseWindow()
	{
		Debug.Log("CloseWindow");
		Invoke("Close", 0.5f);
	}
    private void Close()
    {
		Debug.Log("Close");
        manager.Hide();
    }

}
