using UnityEngine;

/// <summary>
/// After a failed level: retry through the stage info (hearts allowing) or go back to the map.
/// </summary>
public class UIRetry : UIWindow
{
    bool m_showReduceHeart;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("RetryBtn", () =>
        {
            if (HeartManager.CanUseHeart())
                GameState.Instance.PopUpStageInfo();
            else
                GameState.Instance.PopNoMoreHeart();
        });
        AddChildComponentMouseClick("BackBtn", () => GameState.Instance.ClosePopUpWindow());
    }

    /// <summary>
    /// Closed while shown (BackBtn or the back key) it leads back to the map; when the stage info
    /// replaces it, it is hidden first and leads nowhere.
    /// </summary>
    public override void OnCloseWindow()
    {
        if (Visible)
            GameState.Instance.BackToMap();
    }

    /// <summary>
    /// The lost heart is shown on the next show only.
    /// </summary>
    public void SetShowReduceHeart()
    {
        m_showReduceHeart = true;
    }

    public override void OnShow()
    {
        base.OnShow();
        GetChildComponent<Transform>("ReduceHeart").gameObject.SetActive(m_showReduceHeart);
        m_showReduceHeart = false;
    }
}
