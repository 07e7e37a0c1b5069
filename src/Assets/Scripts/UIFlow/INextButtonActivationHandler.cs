/// <summary>
/// A race wall list item that can show the "Next" button of the guided flow and act on it.
/// </summary>
public interface INextButtonActivationHandler
{
	void ActivateNextButton();
	void NextButtonPressed();
}
