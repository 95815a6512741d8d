/*
 * Writes the app's bundle version into a TextMeshPro text on the same object, or into a legacy UI
 * Text if there is none.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BundleVersionLabel : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		TMP_Text tmpText = GetComponent<TMP_Text>();

		if (tmpText != null)
		{
			tmpText.text = SystemInfoManager.BundleVersion;
		}
		else
		{
			Text text = GetComponent<Text>();
			if(text != null)
			{
				text.text = SystemInfoManager.BundleVersion;
			}
		}
	}
}
