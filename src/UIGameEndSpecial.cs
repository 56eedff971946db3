/// <summary>
/// Special end of a level; OK goes back to the map.
/// </summary>
public class UIGameEndSpecial : UIWindow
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
