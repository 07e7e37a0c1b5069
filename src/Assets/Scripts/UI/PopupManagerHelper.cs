using UnityEngine;

namespace Com.BRATEVEL.Utility
{
	/// <summary>
	/// Shows and clears the one "loading" popup of a screen through PopupManager.
	/// </summary>
	public class PopupManagerHelper
	{
		private static PopupManagerHelper instance = new PopupManagerHelper();

		private GameObject loadingPopup;

		public static PopupManagerHelper Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// isOnline: the popup that says the game is talking to the server.
		/// </summary>
		public void ShowLoadingPopup(bool isOnline)
		{
			ClearLoadingPopup();
			loadingPopup = (GameObject)Object.Instantiate(Resources.Load(isOnline ? "UI/Loading online Popup" : "UI/LoadingPopup"));
			ManagerFactory.Instance.PopupManager.AddPopup(loadingPopup, false);
		}

		public void ClearLoadingPopup()
		{
			if (loadingPopup != null)
			{
				ManagerFactory.Instance.PopupManager.RemovePopupFromList(loadingPopup);
				loadingPopup.SetActiveRecursively(false);
				Object.Destroy(loadingPopup);
				loadingPopup = null;
			}
		}
	}
}
