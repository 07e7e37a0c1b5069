// Stand-in for 2D Toolkit's tk2dSprite (a sprite from a sprite collection). Headless: only the
// colour and sprite id are kept; there is no atlas, so GetSpriteIdByName answers 0.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
	public int spriteId;

	public tk2dSpriteCollectionData collection { get; private set; }

	public int GetSpriteIdByName(string name)
	{
		return 0;
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
	}
}
