/// <summary>
/// Map gate whose star requirement is not met yet.
/// </summary>
public class UIBlocker : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", () => LoginState.Instance.ClosePopUpWindow());
    }
}
