using UnityEngine;

public static class BRATEVELShowWebPage
{
	/// <summary>
	/// Shows a web page; showCloseButton asks for the in-game web view's close bar. The stand-in build has no web
	/// view, so the page goes to the device's browser.
	/// </summary>
	public static void ShowWebPage(string url, bool showCloseButton)
	{
		Application.OpenURL(url);
	}
}
