/// <summary>
/// No hearts left; a video can give one.
/// </summary>
public class UINoMoreHearts : UIWindow
{
    public static int ClickedStageNumber;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("WatchVideoBtn", () =>
        {
            // Opens the shared UIWatchVideo window, made on first use, as a sub-window of the
            // current state; this window is not hidden here.
            BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UIWatchVideo>());
        });
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }
}
