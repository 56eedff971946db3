/// <summary>
/// Stage target banner; in GameFailed mode it tells that the level is lost.
/// </summary>
public class UIStageTarget : UIWindow
{
    public enum TargetMode { GameFailed }

    public TargetMode Mode;

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<UILabel>("TargetLabel").text = Localization.Get("StageTarget" + Mode);
    }
}
