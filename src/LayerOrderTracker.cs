/*
 * Hands out increasing sorting orders from a shared static counter; the first call returns 101.
 */
using UnityEngine;

public class LayerOrderTracker
{
    static int lastOrderInLayer = 100;

    public static int NextOrderInLayer
    {
        get
        {
            return ++lastOrderInLayer;
        }
    }
}
