/*
 * Turns on one key object for each full share of a 0–1 progression; with 4 keys, 0.6 lights 2 and
 * 1.0 lights 3. Keys are never switched off.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocationChestImage : MonoBehaviour
{
    [SerializeField]
    private GameObject[] keys;
    public void LightUpKeys(float progression)
    {
        if (progression > 0) {
            float newProgression = 1f / keys.Length;

            for (int i = 1; newProgression * i < progression; i++) {
                keys[i - 1].SetActive(true);
            }
        }
    }
}
