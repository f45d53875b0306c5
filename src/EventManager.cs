/*
 * Keeps a scene-wide map from event names to UnityEvents so components can subscribe, unsubscribe
 * and broadcast by string without references to each other. The static Instance looks up the
 * single EventManager in the scene on first use and builds the dictionary then. Callers pair
 * StartListening in OnEnable with StopListening in OnDisable, and TriggerEvent invokes every
 * listener registered under that name.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

public class EventManager : MonoBehaviour {
	private Dictionary<string, UnityEvent> eventDictionary;
	private static EventManager eventManager;

	public static EventManager Instance
	{
		get
		{
			if (!eventManager)
			{
				// Found lazily on the first access, so a listener registering before this object's
				// own Awake still gets the same instance.
				eventManager = FindObjectOfType (typeof (EventManager)) as EventManager;

				if (!eventManager)
				{
					Debug.LogError ("There's no EventManager script in this scene!");
				}
				else
				{
					eventManager.Init ();
				}
			}

			return eventManager;
		}
	}
	void Init ()
	{
		if (eventDictionary == null)
		{
			eventDictionary = new Dictionary<string, UnityEvent>();
		}
	}

	public static void StartListening (string eventName, UnityAction listner)
	{
		UnityEvent thisEvent = null;
		if (Instance.eventDictionary.TryGetValue (eventName, out thisEvent))
		{
			thisEvent.AddListener (listner);
		} 
		else
		{
			// The first listener for a name creates its UnityEvent, so names exist only once
			// someone listens.
			thisEvent = new UnityEvent ();
			thisEvent.AddListener (listner);
			Instance.eventDictionary.Add (eventName, thisEvent);
		}
	}

	public static void StopListening (string eventName, UnityAction listner)
	{
		// Returns early if no instance has been found yet, so StopListening never triggers the
		// scene search.
		if (eventManager == null) return;
		UnityEvent thisEvent = null;
		if (Instance.eventDictionary.TryGetValue (eventName, out thisEvent))
		{
			thisEvent.RemoveListener (listner);
		}
	}

	public static void TriggerEvent (string eventName)
	{
		UnityEvent thisEvent = null;
		// A name nobody has subscribed to is ignored.
		if (Instance.eventDictionary.TryGetValue (eventName, out thisEvent))
		{
			thisEvent.Invoke ();
		}
	}
}
