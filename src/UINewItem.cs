/// <summary>
/// Shows an item met for the first time in a level.
/// </summary>
public class UINewItem : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", OnBack);
    }

    public void OnBack()
    {
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
    }
}
