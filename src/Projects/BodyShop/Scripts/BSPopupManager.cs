using System.Collections.Generic;
using UnityEngine;

namespace Com.BRATEVEL.DRW.BodyShop
{
	/// <summary>
	/// Popups of the body shop. While one shows, the body shop's own colliders (RootObject) are off, so that only the
	/// popup takes touches; a game popup (OnActivePopup) turns the body shop popups off as well.
	/// </summary>
	public class BSPopupManager
	{
		private static BSPopupManager instance = new BSPopupManager();

		private List<IPopup> popups = new List<IPopup>();
		private GameObject rootObject;

		public static BSPopupManager Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Set by a newly opened body shop, which starts without popups.
		/// </summary>
		public GameObject RootObject
		{
			set
			{
				rootObject = value;
				popups.Clear();
			}
		}

		public void RegisterPopup(IPopup popup)
		{
			popups.Add(popup);
			OnActivePopup(false);
		}

		public void UnregisterPopup(IPopup popup)
		{
			popups.Remove(popup);
			OnActivePopup(false);
		}

		/// <summary>
		/// A game popup came up (true) over the body shop or went away (false).
		/// </summary>
		public void OnActivePopup(bool isActive)
		{
			EnableRootColliders(!isActive && popups.Count == 0);
			foreach (IPopup popup in popups)
			{
				if (isActive)
				{
					popup.Deactivate();
				}
				else
				{
					popup.Activate();
				}
			}
		}

		private void EnableRootColliders(bool isEnabled)
		{
			if (rootObject == null)
			{
				return;
			}
			foreach (BoxCollider boxCollider in rootObject.GetComponentsInChildren<BoxCollider>())
			{
				boxCollider.enabled = isEnabled;
			}
		}
	}
}
