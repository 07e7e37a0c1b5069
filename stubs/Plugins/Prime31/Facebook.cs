// Stand-in for Prime31's Facebook Graph client (Prime31.Facebook.instance): no Facebook here. "me" answers
// the local user that FacebookAndroid signs in (DRW_FACEBOOK_ID / DRW_FACEBOOK_NAME); every other Graph
// path answers an empty result ({"data": []}: no likes, no friends). Results are Hashtables as Prime31 gives.
using System;
using System.Collections;
using UnityEngine;

namespace Prime31
{
	public class Facebook
	{
		public static readonly Facebook instance = new Facebook();

		public void get(string graphPath, Action<string, object> completionHandler)
		{
			Debug.Log("Facebook.get " + graphPath + " (stand-in)");
			Hashtable result = new Hashtable();
			if (graphPath == "me")
			{
				result["id"] = FacebookAndroid.UserId;
				result["name"] = FacebookAndroid.UserName;
			}
			else
			{
				result["data"] = new ArrayList();
			}
			if (completionHandler != null) completionHandler(null, result);
		}
	}
}
