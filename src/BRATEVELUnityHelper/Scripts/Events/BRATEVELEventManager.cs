using System.Collections.Generic;

/// <summary>
/// String-named events. TriggerEvent calls the listeners at once; QueueEvent delivers at
/// BRATEVELUnityHelper's next Update. Listeners are called in the order they were added.
/// </summary>
public class BRATEVELEventManager
{
	private struct QueuedEvent
	{
		public string name;
		public object sender;
	}

	private static BRATEVELEventManager instance = new BRATEVELEventManager();

	private Dictionary<string, List<NotificationDelegate>> listeners = new Dictionary<string, List<NotificationDelegate>>();
	private List<QueuedEvent> queue = new List<QueuedEvent>();

	public static BRATEVELEventManager Instance
	{
		get
		{
			return instance;
		}
	}

	public void AddListener(NotificationDelegate listener, string eventName)
	{
		List<NotificationDelegate> list;
		if (!listeners.TryGetValue(eventName, out list))
		{
			list = new List<NotificationDelegate>();
			listeners.Add(eventName, list);
		}
		if (!list.Contains(listener))
		{
			list.Add(listener);
		}
	}

	public void DetachListener(NotificationDelegate listener, string eventName)
	{
		List<NotificationDelegate> list;
		if (listeners.TryGetValue(eventName, out list))
		{
			list.Remove(listener);
		}
	}

	public void TriggerEvent(string eventName, object sender = null)
	{
		List<NotificationDelegate> list;
		if (!listeners.TryGetValue(eventName, out list))
		{
			return;
		}
		// a copy, so that listeners may attach and detach while the event is delivered
		foreach (NotificationDelegate listener in list.ToArray())
		{
			if (list.Contains(listener) && listener(sender))
			{
				break;
			}
		}
	}

	public void QueueEvent(string eventName, object sender = null)
	{
		QueuedEvent queued;
		queued.name = eventName;
		queued.sender = sender;
		queue.Add(queued);
	}

	/// <summary>
	/// Delivers the events queued so far; events queued meanwhile wait for the next call.
	/// </summary>
	public void DeliverQueuedEvents()
	{
		QueuedEvent[] due = queue.ToArray();
		queue.Clear();
		foreach (QueuedEvent queued in due)
		{
			TriggerEvent(queued.name, queued.sender);
		}
	}
}
