// Stand-in for NGUI's UISprite (headless): the sprite name a sprite shows.
public class UISprite : UIWidget
{
    public string spriteName = "";
}
