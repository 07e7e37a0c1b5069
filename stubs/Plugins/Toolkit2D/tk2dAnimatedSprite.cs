// Stand-in for 2D Toolkit's tk2dAnimatedSprite (a sprite playing clips). A clip ends at once:
// animationCompleteDelegate is called on the next frame after Play.
using UnityEngine;

public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);

	public AnimationCompleteDelegate animationCompleteDelegate;

	private bool clipPlaying;

	public void Play(string name)
	{
		clipPlaying = true;
	}

	void Update()
	{
		if (clipPlaying)
		{
			clipPlaying = false;
			if (animationCompleteDelegate != null)
			{
				animationCompleteDelegate(this, 0);
			}
		}
	}
}
