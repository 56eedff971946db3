/// <summary>
/// The running level: its stage data, pause state and how it ends. The board itself (match-3
/// play) is not part of this build, so Update and FixedUpdate have nothing to advance.
/// </summary>
public class GameLogic
{
    public static GameLogic Singleton;

    public StageData PlayingStageData;
    public bool IsPaused;

    TGameFailReason m_failReason;

    public GameLogic()
    {
        Singleton = this;
    }

    public void Init()
    {
        PlayingStageData = GlobalVars.CurStageData;
        m_failReason = TGameFailReason.None;
        IsPaused = false;
    }

    public void Update()
    {
    }

    public void FixedUpdate()
    {
    }

    /// <summary>
    /// The level starts: its bottom bar and the HUD main button show.
    /// </summary>
    public void PlayStartEffect()
    {
        UIWindowManager.Singleton.GetUIWindow<UIGameBottom>().ShowWindow();
        HudManager.Instance.JustShowMainMenu();
    }

    public void HideUI()
    {
        UIWindowManager.Singleton.GetUIWindow<UIGameBottom>().HideWindow(false);
    }

    public void ClearGame()
    {
        m_failReason = TGameFailReason.None;
        IsPaused = false;
    }

    public void PauseGame()
    {
        IsPaused = true;
    }

    public void ResumeGame(bool playOn)
    {
        IsPaused = false;
    }

    public void SetGameFailReason(TGameFailReason reason)
    {
        m_failReason = reason;
    }

    public TGameFailReason GetFailReason()
    {
        return m_failReason;
    }

    /// <summary>
    /// After the end animation: a lost level costs a heart and offers a retry; a won hard stage
    /// gives its rewards, any other win shows the result.
    /// </summary>
    public void PlayEndGameAnim(bool win)
    {
        if (!win)
        {
            HeartManager.UseHeart();
        }
        Timer.AddDelayFunc(1.5f, () =>
        {
            if (!win)
            {
                GameState.Instance.PopUpRetryUI(true);
            }
            else if (CapsConfig.GetHardStage(GlobalVars.CurStageNum) != null)
            {
                GameState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIDevilRewards>());
            }
            else
            {
                GameState.Instance.PopUpGameEndUI();
            }
        });
    }
}
