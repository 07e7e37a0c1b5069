/// <summary>
/// Two shift styles, Easy being zero and so the default.
/// </summary>
public enum eShiftStyle {
	Easy,
	Med
}
