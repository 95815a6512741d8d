/*
 * Hides its own game object as soon as it starts.
 */
using UnityEngine;

public class FacebookButtonSupport : MonoBehaviour
{
	void Start ()
	{
        gameObject.SetActive(false);
	}
}
