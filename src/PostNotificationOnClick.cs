/*
 * Posts the notification named by notificationId through NotificationManager when the sibling
 * Button is clicked, after the delay when it is positive.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PostNotificationOnClick : MonoBehaviour
{
    void Start()
    {
        // The listener is attached only if an id is set by Start.
        if (notificationId != null)
        {
            this.GetComponent<Button>().onClick.AddListener(HandleClick);
        }
    }

    public string notificationId;
    public float delay;
    void HandleClick()
    {
        if (this.delay > 0)
        {
            AppController.RunAfterDelay(delay, () =>
            {
                PostNotification();
            });
        }
        else
        {
            PostNotification();
        }
    }

    void PostNotification()
    {
        NotificationManager.PostNotification(notificationId);
    }
}
