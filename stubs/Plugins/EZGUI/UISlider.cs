// Stand-in for EZ GUI's UISlider; it keeps its Value.
public class UISlider : AutoSpriteControlBase
{
	public float Value;

	public void Start()
	{
	}
}
