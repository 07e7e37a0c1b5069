/// <summary>
/// Empty popup type with no members beyond those of AbstractPopup.
/// </summary>
public class GaragePopup : AbstractPopup 
{
	
	
}
