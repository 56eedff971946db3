/// <summary>
/// Gift-bag board opened from the HUD.
/// </summary>
public class UIGiftBag : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }
}
