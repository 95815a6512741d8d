/*
 * Registry of named world positions that survives scene loads. RegisterPosition components write
 * to it, and effect managers look positions up by the key constants.
 */
using UnityEngine;
using System.Collections.Generic;

public class PositionManager : MonoBehaviour
{
    private static PositionManager sharedManager;

    public const string SoftCurrencyPositionKey = "Soft Currency";
    public const string HardCurrencyPositionKey = "Hard Currency";
    public const string CoinDripPositionKey = "Coin Drip";
    public const string ExperiencePositionKey = "Experience";

    private Dictionary<string, Vector3> positionReferences = new Dictionary<string, Vector3>();

    void Awake()
    {
        sharedManager = this;
        DontDestroyOnLoad(gameObject);
    }

    public static void RegisterPosition(string key, Vector3 worldPosition)
    {
        // A later registration under the same key overwrites the earlier one. Calls made before
        // any instance has run Awake throw, because sharedManager is still null.
        sharedManager.positionReferences[key] = worldPosition;
    }

    public static Vector3 GetRegisteredPosition(string key)
    {
        Vector3 position = Vector3.zero;
        // An unknown key leaves position at Vector3.zero.
        sharedManager.positionReferences.TryGetValue(key, out position);
        return position;
    }
}
