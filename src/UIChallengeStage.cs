/*
 * A pop-up on whichever game state is current; CloseBtn and OnBack close it. NeedPlayAnim only
 * counts when it is called before the next ShowWindow.
 */
using UnityEngine;

/// <summary>
/// Challenge stage board; NeedPlayAnim makes the next show play its opening scale.
/// </summary>
public class UIChallengeStage : UIWindow
{
    bool m_playAnim;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CloseBtn", OnBack);
    }

    public void NeedPlayAnim()
    {
        m_playAnim = true;
    }

    public override void OnShow()
    {
        base.OnShow();
        if (m_playAnim)
        {
            // Cleared before playing, so only the show right after NeedPlayAnim plays the tween
            // and later shows skip it.
            m_playAnim = false;
            var tween = GetChildComponent<TweenScale>("Board");
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    public void OnBack()
    {
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
    }
}
