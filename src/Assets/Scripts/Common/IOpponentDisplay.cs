/// <summary>
/// A view of an opponent that OnlineData refreshes when the opponent's data changes.
/// </summary>
public interface IOpponentDisplay
{
	void UpdateOpponentDisplayInfo();
}
