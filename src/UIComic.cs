/// <summary>
/// Story shown to a new player after login; its button leads to the map as a returning player goes.
/// </summary>
public class UIComic : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("NextBtn", () => LoginState.Instance.ClosePopUpWindow());
    }

    /// <summary>
    /// Closed by its button or the back key: the login window is gone, so the map follows.
    /// </summary>
    public override void OnCloseWindow()
    {
        if (MapController.Instance == null)
            Match3Application.Singleton.EnterLoading();
        GlobalVars.CurAppFlow = TAppFlow.Map;
        Initor.CheckMapInit();
        GlobalVars.EnterToMapStep1();
        GlobalVars.EnterToMapStep2();
        MapController.Instance.StartMapFtue();
    }
}
