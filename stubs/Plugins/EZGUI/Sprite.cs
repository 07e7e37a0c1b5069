// Stand-in for SM2 / EZ GUI's Sprite (an animated sprite; not UnityEngine.Sprite). No art: its
// animations do nothing.
using UnityEngine;

public class Sprite : MonoBehaviour
{
	public void PlayAnim(string name)
	{
	}

	public void StopAnim()
	{
	}

	public void Hide(bool tf)
	{
	}
}
