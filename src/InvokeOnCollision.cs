/*
 * Fires the inspector-set UnityEvent each time a 2D collision begins on this object; the collision
 * data is not passed on.
 */
using UnityEngine;
using UnityEngine.Events;
public class InvokeOnCollision : MonoBehaviour
{
    [System.Serializable]
    public class CollisionEvent : UnityEvent
    {

    }
    [SerializeField] CollisionEvent onCollision;
    private void OnCollisionEnter2D(Collision2D coll)
    {
        if (this.onCollision != null)
        {
            onCollision.Invoke();
        }
    }
}
