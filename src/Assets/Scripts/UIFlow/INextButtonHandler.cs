/// <summary>
/// A screen or item that acts on the guided flow's "Next" button.
/// </summary>
public interface INextButtonHandler
{
	void NextButtonPressed();
}
