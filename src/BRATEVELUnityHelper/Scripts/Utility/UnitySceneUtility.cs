using UnityEngine;

namespace Com.BRATEVEL.Utility
{
	public static class UnitySceneUtility
	{
		public static void DestroyChildren(Transform parent)
		{
			foreach (Transform child in parent)
			{
				Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Instantiates the prefab as a child of parent, at its position and rotation.
		/// </summary>
		public static void InstantiatePrefabAtTransfrom(Object prefab, Transform parent)
		{
			GameObject instance = (GameObject)Object.Instantiate(prefab, parent.position, parent.rotation);
			instance.transform.parent = parent;
		}
	}
}
