namespace DRWOnlineLeaderboard
{
	/// <summary>The profile list's radio buttons (RootProfileSelectScript): the chosen profile's button shows down, the others up</summary>
	public class RadioButtonProfileSelect : tk2dRadioButtonsScript
	{
		// Shows every button up: no profile chosen yet.
		public void Init()
		{
			PressButton(null);
		}
	}
}
