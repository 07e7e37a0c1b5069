// Stand-in for Prime31's FacebookManager: the static event raised when FacebookAndroid.login signs in.
using System;

namespace Prime31
{
	public class FacebookManager
	{
		public static event Action sessionOpenedEvent;

		internal static void RaiseSessionOpened()
		{
			if (sessionOpenedEvent != null) sessionOpenedEvent();
		}
	}
}
