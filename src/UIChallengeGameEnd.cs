/// <summary>
/// End of a challenge run; leaving goes back to the map.
/// </summary>
public class UIChallengeGameEnd : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("OKBtn", OnBack);
    }

    public void OnBack()
    {
        GameState.Instance.PopUpQuitGameUI(false);
    }
}
