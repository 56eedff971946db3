/// <summary>
/// The level's background.
/// </summary>
public class UIGameBackground : UIWindow
{
    public void ShowGameBackground()
    {
        ShowWindow();
    }
}
