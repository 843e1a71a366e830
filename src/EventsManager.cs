/*
 * Keeps a process-wide map from event names to UnityEvents so components can subscribe and fire by
 * string, as the reset handlers do from OnEnable and OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public static class EventsManager {

    private static Dictionary<string, UnityEvent> eventDictionary;

    private static void Initialize() {
        eventDictionary = new Dictionary<string, UnityEvent>();
    }

    public static void StartListening(string eventName, UnityAction listener)
    {
        // Each public method creates the map lazily, so any of them can be the first call.
        if (eventDictionary == null) Initialize();
        UnityEvent thisEvent = null;
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.AddListener(listener);
        }
        else
        {
            thisEvent = new UnityEvent();
            thisEvent.AddListener(listener);
            // The first listener for a name creates its event, and entries are never removed, even
            // after their last listener stops.
            eventDictionary.Add(eventName, thisEvent);
        }
    }

    public static void StopListening(string eventName, UnityAction listener)
    {
        if (eventDictionary == null) Initialize();
        UnityEvent thisEvent = null;
        if (eventDictionary.TryGetValue(eventName, out thisEvent)) {
            thisEvent.RemoveListener(listener);
        }
    }

    public static void TriggerEvent(string eventName)
    {
        if (eventDictionary == null) Initialize();
        UnityEvent thisEvent = null;
        // Firing or unsubscribing a name that nobody registered silently does nothing.
        if (eventDictionary.TryGetValue(eventName, out thisEvent))
        {
            thisEvent.Invoke();
        }
    }

}
