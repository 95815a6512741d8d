/*
 * Publishes this object's world position to PositionManager under key, on its first frame and then
 * every frame, so a moving anchor stays current. A null key turns it off.
 */
using UnityEngine;

public class RegisterPosition : MonoBehaviour
{
    public string key;
    Vector3 lastPosition;

    void Start()
    {
        if(key != null)
        {
            UpdatePosition();
        }
    }

    private void Update()
    {
        if (key != null)
        {
            UpdatePosition();
        }
    }

    void UpdatePosition()
    {
        UpdatePosition(transform.position);
    }

    void UpdatePosition(Vector3 position)
    {
        lastPosition = position;
        PositionManager.RegisterPosition(key, lastPosition);
    }
}
