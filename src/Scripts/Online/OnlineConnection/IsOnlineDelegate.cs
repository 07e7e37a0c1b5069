// Answer of BRATEVELOnlineConnection.IsOnline: whether the community server could be reached.
public delegate void IsOnlineDelegate(bool isOnline);
