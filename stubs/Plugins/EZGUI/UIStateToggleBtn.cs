// Stand-in for EZ GUI's UIStateToggleBtn (a button cycling through states); it keeps its state.
public class UIStateToggleBtn : AutoSpriteControlBase
{
	private int state;

	public void SetState(int s)
	{
		state = s;
	}
}
