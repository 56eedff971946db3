/// <summary>
/// End of a normal level; OK goes back to the map.
/// </summary>
public class UIGameEnd : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", () =>
        {
            GameState.Instance.ClosePopUpWindow();
            GameState.Instance.BackToMap();
        });
    }
}
