/// <summary>
/// Quit prompt in a level: quit fails the level, close plays on.
/// </summary>
public class UIQuitGame : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("QuitBtn", () => GameState.Instance.QuitGame());
        AddChildComponentMouseClick("CloseBtn", () => GameState.Instance.ClosePopUpWindow());
    }
}
