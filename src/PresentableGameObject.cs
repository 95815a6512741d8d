/*
 * Base for dialogs. It instantiates a prefab from Resources, by default at Prefabs/Dialogs/ plus
 * the type name, and returns the requested component. Dismiss unregisters from NotificationManager
 * and destroys the object.
 */
using UnityEngine;

public class PresentableGameObject : MonoBehaviour
{
    protected static T LoadPrefab<T>()
    {
        return LoadPrefab<T>("Prefabs/Dialogs/" + typeof(T).Name);
    }

    protected static T LoadPrefab<T>(string prefabPath)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabPath);
        GameObject prefabInstance = GameObject.Instantiate(prefab);

        return prefabInstance.GetComponent<T>();
    }

    public virtual void Dismiss()
    {
        NotificationManager.RemoveObserver(this);
        // Unity's overloaded equality reports a destroyed object as null, so an already destroyed
        // object is not destroyed a second time.
        if (this == null)
        {
            return;
        }
        Destroy(this.gameObject);
    }
}
