/*
 * Gives the listed renderers consecutive sorting orders.
 */
using UnityEngine;

public class SortingOrderHelper : MonoBehaviour
{
    [SerializeField]
    Renderer[] objects;

    public int UpdateOrder(int startingOrder)
    {
        for (var i = 0; i < objects.Length; ++i)
        {
            Renderer r = objects[i];
            if (r != null)
            {
                r.sortingOrder = startingOrder + i;
            }
        }

        // Returns the next free order; null slots still use up a number, so start 10 with three
        // entries returns 13.
        return startingOrder + objects.Length;
    }

}
