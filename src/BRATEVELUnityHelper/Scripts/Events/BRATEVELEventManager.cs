using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// String-named events. TriggerEvent calls the listeners at once; QueueEvent delivers on a later frame, from
/// BRATEVELUnityHelper's Update. Listeners are called in the order they were added.
/// </summary>
public class BRATEVELEventManager
{
	private struct QueuedEvent
	{
		public string name;
		public object sender;
		public int frame;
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
		queued.frame = Time.frameCount;
		queue.Add(queued);
	}

	/// <summary>
	/// Delivers, in order, the events queued before this frame.
	/// </summary>
	public void DeliverQueuedEvents()
	{
		List<QueuedEvent> due = queue.FindAll(queued => queued.frame != Time.frameCount);
		queue.RemoveAll(queued => queued.frame != Time.frameCount);
		foreach (QueuedEvent queued in due)
		{
			TriggerEvent(queued.name, queued.sender);
		}
	}
}
