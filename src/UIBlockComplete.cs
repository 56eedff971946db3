/// <summary>
/// Map gate whose star requirement is met.
/// </summary>
public class UIBlockComplete : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
        AddChildComponentMouseClick("OKBtn", () =>
        {
            MapController.Instance.OpenBlock();
            MapController.Instance.UnlockBlocker();
        });
    }
}
