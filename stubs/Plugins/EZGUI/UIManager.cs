// Stand-in for EZ GUI's UIManager (the scene's input manager): the singleton, made on first use,
// keeps the focused text field.
using UnityEngine;

public class UIManager : MonoBehaviour
{
	private static UIManager s_Instance;

	public static UIManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new GameObject("UIManager").AddComponent<UIManager>();
			}
			return s_Instance;
		}
	}

	public UITextField FocusObject { get; set; }
}
