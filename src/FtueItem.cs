/// <summary>
/// One tutorial step of Ftue.txt. window is the window it shows over ("-" on arriving at the
/// stage); when is 0 for showing after the window opens, 1 after it closes.
/// </summary>
public class FtueItem
{
    public FtueType type;
    public int stage;
    public string window;
    public int when;
    public bool camMoveBackOpenStage;
    public string text;
}
