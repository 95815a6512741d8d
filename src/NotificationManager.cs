/*
 * Provides a process-wide publish/subscribe hub keyed by notification name. Observers register
 * callbacks through static AddObserver and are removed by matching their delegate's target object.
 * PostNotification wraps sender, name and data in a Notification and calls every callback
 * registered under that name. All static calls go through one lazily created instance, whose
 * dictionary maps each name to its subscriber list, and lists emptied by removal are dropped.
 * One-shot subscribers are removed after their first call that does not throw.
 */
using System.Collections.Generic; 
using System; 
using UnityEngine;
public class NotificationManager {
	
	static NotificationManager __sharedManager = null;
	
	internal class NotificationSubscriber {
		public string name; 
		public bool isOneShot; 
		public Action<Notification> action; 
	}; 
	
	Dictionary<string, List<NotificationSubscriber>> notifications = new Dictionary<string, List<NotificationSubscriber>>(); 
	
	bool debugEnabled = false;
	
	/// <summary>
	/// Created on first access and then kept, so every static method resolves to this one instance.
	/// </summary>
	static NotificationManager SharedManager {
		get {
			if (__sharedManager == null) 
				__sharedManager = new NotificationManager(); 
			return __sharedManager; 
		}
	}

    public static void AddObserver(string name, Action<Notification> callback)
    {
        AddObserver(name, false, callback); 
    }
    public static void AddObserver(string name, bool isOneShot, Action<Notification> callback) {
		SharedManager._AddObserver(new NotificationSubscriber() { name = name, isOneShot = isOneShot, action = callback }); 
	}

	void _AddObserver(NotificationSubscriber subscriber) {
		
		// A null or empty name is logged and ignored, so no subscriber list exists under an empty
		// key.
		if(subscriber.name == null || subscriber.name == string.Empty) {
			Debug.Log("Null name specified for notification in AddObserver."); 
			return;
		}

		if(debugEnabled) {
			Debug.Log("AddObserver: " + subscriber.action.Target.GetType().Name + ":" + subscriber.name); 
		}
		
		// Duplicates are allowed, so adding the same callback twice under one name makes it run
		// twice per post.
		if (!notifications.ContainsKey(subscriber.name))
			notifications[subscriber.name] = new List<NotificationSubscriber>(); 
		notifications[subscriber.name].Add(subscriber); 
	}

	public static void RemoveObserver(object observer) {
		RemoveObserver (observer, null); 
	}
	public static void RemoveObserver(object observer, string name) {
		SharedManager._RemoveObserver (observer, name); 
	}
	public void _RemoveObserver(object observer, string name) {
		List<NotificationSubscriber> subscribersRemoved = new List<NotificationSubscriber> ();

		if (name != null && name != string.Empty) {
			if (debugEnabled) {
				Debug.Log("removing observer: " + observer.GetType().Name + " for " + name); 
			}
			
			List<NotificationSubscriber> subscribers =null; 
			if (notifications.TryGetValue(name, out subscribers)) {
				for(int i=0; i<subscribers.Count; i++) {
					var subscriber = subscribers[i]; 
					// Matching is by the delegate's Target, so two methods of the same component
					// registered under this name are both removed.
					if (subscriber.action.Target == observer)
						subscribersRemoved.Add(subscriber); 
				}
				
				// Removal happens after the scan so that the list is not changed while it is being
				// indexed.
				for(int i=0; i<subscribersRemoved.Count; i++) {
					subscribers.Remove(subscribersRemoved[i]); 
				}
				subscribersRemoved.Clear(); 
				
				if (subscribers.Count == 0)
					notifications.Remove(name); 
			}
		}
		else {
			// Keys are collected and removed after the foreach, because removing dictionary
			// entries during enumeration would throw.
			List<string> keysToRemove = new List<string>(); 
			foreach (KeyValuePair<string, List<NotificationSubscriber>> kvp in notifications) {
				var key = kvp.Key; 
				var subscribers = kvp.Value; 
				
				for(int i=0; i<subscribers.Count; i++) {
					var subscriber = subscribers[i]; 
					if (subscriber.action.Target == observer)
						subscribersRemoved.Add(subscriber); 
				}
				
				for(int i=0; i<subscribersRemoved.Count; i++) {
					var subscriber = subscribersRemoved[i]; 
					if(debugEnabled) {
						Debug.Log("removing observer: " + observer.GetType().Name + " for " + kvp.Key); 
					}
					subscribers.Remove(subscriber); 
				}
				subscribersRemoved.Clear(); 
				
				// if removing all observers for this subscriber, add to list to remove from notifications dict after iteration
				if (subscribers.Count == 0)
					keysToRemove.Add(key); 
			}
			
			for(int i=0; i<keysToRemove.Count; i++) {
				notifications.Remove(keysToRemove[i]); 
			}
			keysToRemove.Clear(); 
		}
	}

	public static void PostNotification(string aName) {
		PostNotification(null, aName);
	}

	public static void PostNotification(object aSender, string aName) {
		PostNotification(aSender, aName, null); 
	}

	public static void PostNotification(object sender, string id, object data) {
		SharedManager.PostNotification(new Notification(sender, id, data)); 
	}

	void PostNotification(Notification aNotification) {
		if(aNotification.name == null || aNotification.name == string.Empty) {
			Debug.LogError("Null name sent to PostNotification."); 
			return;
		}
		
		if (notifications.ContainsKey(aNotification.name)) {
			var subscribers = notifications[aNotification.name]; 
			// The copy lets callbacks add or remove observers for this name during dispatch
			// without disturbing the loop, and observers added during a post are first called on
			// the next post.
			var subscribersCopy = subscribers.ToArray(); 
			
			foreach(NotificationSubscriber subscriber in subscribersCopy) {
				try{ 
					subscriber.action(aNotification);
					// A one-shot callback that throws skips this removal and stays registered for
					// the next post.
					if(subscriber.isOneShot)
						subscribers.Remove(subscriber); 
				}
				catch(Exception e) {
					// Each failure is logged and the loop continues, so one throwing callback does
					// not stop the rest.
					Debug.LogErrorFormat(
						"Exception when posting notification {0}: {1}\n{2}",
						aNotification.name,
						e.Message,
						e.StackTrace); 
					Debug.LogException(e); 
				}
			}
		}
		else if (debugEnabled) {
		   Debug.LogWarning("No event found: " + aNotification.name);
		}
	}
} 
public class Notification
{
    public object sender;
    public string name;
    public object data;

    public Notification(object aSender, string aName) {
        sender = aSender;
        name = aName;
        data = null;
    }

    public Notification(object aSender, string aName, object aData)
    {
        sender = aSender;
        name = aName;
        data = aData;
    }
}
