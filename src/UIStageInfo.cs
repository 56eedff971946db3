/// <summary>
/// Stage info before a level; Play enters GlobalVars.CurStageNum.
/// </summary>
public class UIStageInfo : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("PlayBtn", () =>
        {
            GlobalVars.CurStageData = new StageData();
            GlobalVars.CurStageData.LoadStageData(GlobalVars.CurStageNum, false);
            GlobalVars.UsingItem = PurchasedItem.None;
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(false, false);
            this.EnableColliders(false);
            AudioController.StopMusic(1f);
            HudManager.Instance.HideAllItem(false);
            UILoading.ShowLoading(() =>
            {
                BaseApplication.BaseSingleton.ChangeStateNextFrame(1);
                CameraEffectManager.Singleton.EndBlurRapid();
                GlobalVars.EnterGame();
            }, 0f, null);
            GlobalVars.CurAppFlow = TAppFlow.GameMode_Normal;
        });
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }

    /// <summary>
    /// In a level it follows a lost game, so closing it (CloseBtn or the back key) leaves for the map.
    /// </summary>
    public override void OnCloseWindow()
    {
        if (Visible && BaseApplication.BaseSingleton.mCurGameState is GameState)
            GameState.Instance.BackToMap();
    }

    public override void OnShow()
    {
        base.OnShow();
        EnableColliders(true);
        GetChildComponent<UILabel>("StageLabel").text = string.Format(Localization.Get("UIStageInfoTitle"), GlobalVars.CurStageNum);
    }
}
