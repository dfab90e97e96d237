// Stand-in for NGUI's UISprite: holds the name of the sprite it would draw.
public class UISprite : UIWidget
{
	public string spriteName = string.Empty;
}
