/// <summary>
/// Achievement board; the HUD also borrows its camera for screen positions.
/// </summary>
public class UIArchivement : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }
}
