using System.Collections.Generic;

/// <summary>
/// Lazy singleton event bus. Instance() is not locked, so the first call should come from one
/// thread.
/// </summary>
public class EventDispatcher
{
    private static EventDispatcher instance;

    public delegate void EventCallback(EventBase eb);

   
    /// <summary>
    /// Maps an event name to its callbacks in insertion order. Adding the same callback twice makes
    /// it run twice.
    /// </summary>
    private Dictionary<string, List<EventCallback>> callbacks = new Dictionary<string, List<EventCallback>>();

    public EventDispatcher()
    {

    }

    public static EventDispatcher Instance()
    {
        if (instance == null)
        {
            instance = new EventDispatcher();
        }
        return instance;
    }

	/// <summary>
    /// 添加监听
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="callback"></param>
    public void addEventListener(string eventName, EventCallback callback)
    {
        lock (this)
        {
            if (!callbacks.ContainsKey(eventName))
            {
                callbacks.Add(eventName, new List<EventCallback>());
            }

            callbacks[eventName].Add(callback);
        }
    }

    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="callback"></param>
    public void removeEventListener(string eventName, EventCallback callback)
    {
        lock (this)
        {
            if (!callbacks.ContainsKey(eventName))
            {
                return;
            }

            callbacks[eventName].Remove(callback);
        }
    }

	/// <summary>
    /// 派发事件
    /// </summary>
    /// <param name="eb">Event base.</param>
	public void DispatchEvent<T>(T eb) where T : EventBase
    {
        // Callbacks run while the lock is held, over a copy of the list, so a listener removed
        // during dispatch does not shift the ones still to be called.
        lock (this)
        {
            if (!callbacks.ContainsKey(eb.eventName))
            {
                return;
            }

            List<EventCallback> list = new List<EventCallback>(callbacks[eb.eventName]);
            for (int i = 0; i < list.Count; i++)
            {
                EventCallback callback = list[i];
                if (callback != null)
                {
                    callback(eb);
                }
            }
        }
    }


    /// <summary>
    /// 派发事件
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="eventValue"></param>
    public void DispatchEvent(string eventName, object eventValue = null)
    {
        lock (this)
        {
            if (!callbacks.ContainsKey(eventName))
            {
                return;
            }

            EventBase eb = new EventBase(eventName,eventValue);
            List<EventCallback> list = new List<EventCallback>(callbacks[eb.eventName]);
            for (int i = 0; i < list.Count; i++)
            {
                EventCallback callback = list[i];
                if (callback != null)
                {
                    callback(eb);
                }
            }
        }
    }
}
