/*
 * A popup that offers one free heart for watching an ad video. The first tap on the watch button
 * plays the video, whose completion callback arms m_bAWatchVideoHeartToCollect. After that, both
 * the watch and close buttons call Collect, which grants the heart, records the time and closes
 * the popup.
 */
using UnityEngine;
using System;

public class UIWatchVideo : UIWindow
{
    UILabel m_watchVideoText;
    UILabel m_watchVideoBtnText;
    UISprite m_watchVideoPic;
    bool m_bAWatchVideoHeartToCollect;

    override public void OnCreate()
    {
        // The flag starts false and is set once the video has played; until then close just closes.
        m_bAWatchVideoHeartToCollect = false;
        m_watchVideoText        = this.GetChildComponent<UILabel>("MessageLabel");
        m_watchVideoBtnText     = this.GetChildComponent<UILabel>("BtnText");
        m_watchVideoPic         = this.GetChildComponent<UISprite>("WatchVideoPic");


        this.AddChildComponentMouseClick("CloseBtn", delegate()
        {
            if(m_bAWatchVideoHeartToCollect)
            {
                Collect();
            }
            else
            {
                BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
            }
        });

        this.AddChildComponentMouseClick("WatchVideoBtn", delegate()
        {

            if (m_bAWatchVideoHeartToCollect)
            {
                Collect();
            }
            else
            {
                // The flag is set only inside the video's completion callback. Until it runs, taps
                // on the watch button keep starting playback.
                GlobalVars.Ads.PlayVideo(() => m_bAWatchVideoHeartToCollect = true);
            }
        });
    }

    /// <summary>
    /// Disarms first so repeated taps cannot grant a second heart. The stored "WatchVideoTime" is
    /// local DateTime.Now converted with the current culture, not server time.
    /// </summary>
    void Collect()
    {
        m_bAWatchVideoHeartToCollect = false;
        if(GameEnviroment.Instance.EnableGA)
        {
            GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("GetFreeHeart:WatchVideo");
        }
        HeartManager.AddHeart(1);
        DB.SetString("WatchVideoTime", Convert.ToString(DateTime.Now));
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
    }

    public override void OnShow()
    {
        base.OnShow();
        m_watchVideoText.text = Localization.Get("UIWatchVideoText");
        m_watchVideoBtnText.text = Localization.Get("UIWatchVideoClick");

        m_watchVideoPic.gameObject.SetActive(true);
    }
}
