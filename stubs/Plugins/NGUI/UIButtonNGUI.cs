// Stand-in for NGUI's UIButton (renamed UIButtonNGUI in this project beside EZ GUI's UIButton):
// the tint colours of its states. Presses reach the object's own OnClick/OnPress handlers.
using UnityEngine;

public class UIButtonNGUI : MonoBehaviour
{
	public Color hover;
	public Color pressed;
}
