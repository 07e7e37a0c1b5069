// Stand-in for NGUI's UISprite (an atlas sprite widget); no art.
public class UISprite : UIWidget
{
}
