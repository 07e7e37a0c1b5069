// Stand-in for 2D Toolkit's tk2dSpriteCollectionData (a sprite atlas); no art is loaded.
public class tk2dSpriteCollectionData
{
}
