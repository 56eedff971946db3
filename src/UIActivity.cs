/// <summary>
/// Activity board opened from the HUD.
/// </summary>
public class UIActivity : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }
}
