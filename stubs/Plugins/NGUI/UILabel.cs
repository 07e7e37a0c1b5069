// Stand-in for NGUI's UILabel (a text widget); it keeps its text so the host can print it.
public class UILabel : UIWidget
{
	public string text = "";
}
