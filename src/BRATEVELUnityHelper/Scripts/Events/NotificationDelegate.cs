/// <summary>
/// A listener of BRATEVELEventManager events; gets the event's argument (null when the event has none).
/// Returning true consumes the event: listeners added after this one do not get it.
/// </summary>
public delegate bool NotificationDelegate(object sender);
