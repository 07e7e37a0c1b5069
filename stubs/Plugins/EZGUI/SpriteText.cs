// Stand-in for EZ GUI's SpriteText (a text label); it keeps its text so the host can print it.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public string text = "";

	public string Text
	{
		get { return text; }
		set { text = value; }
	}
}
