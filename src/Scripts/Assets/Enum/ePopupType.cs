/// <summary>
/// Popup kinds, with None first so it is the default value.
/// </summary>
public enum ePopupType {
	
	None,
	MenuPopup,
	SimplePopup
}
