// Stand-in for NGUI's UILabel (headless): the text a label shows.
public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 20;
}
