/// <summary>
/// Three game type identifiers; DRW is zero and thus the default.
/// </summary>
public enum eGameType {
	
	DRW,
	CVA,
	GB
}
