/*
 * Runs a waiting screen for asynchronous work, with an optional Cancel button and a timeout. A
 * Start method records the start time, timeout and callback, and shows the window either on the
 * pop-up stack or directly, which m_notPop records. The matching EndWait overload runs the
 * callback and closes the window. OnUpdate shows Cancel after m_cancelTime seconds and, once the
 * timeout passes, drops all finish callbacks and runs the timeout callback instead. OnHide resets
 * the timers.
 */
using System;
using UnityEngine;

///<summary>
///UIWait  
///</summary>
public class UIWait:UIWindow
{
	private UILabel m_msgLabel;
    private float m_waitStartTime;
    private float m_timeOut;
    private UIButton m_CancelBtn;
    /// <summary>
    /// Cleared after it runs once; without one, a timeout shows a localized message and the Cancel
    /// button instead.
    /// </summary>
    private Action m_timeOutFunc;

    private Transform m_timeout;
    private Transform m_loading;
    
    
    /// <summary>
    /// True when the window is shown with ShowWindow instead of the pop-up stack. In that case,
    /// Cancel, EndWait and the timeout hide the window rather than closing a pop-up. OnHide clears it.
    /// </summary>
    private bool m_notPop;

    private Action<KiiLoginState> m_finishFuncWithParam = null;
    private Action<RewardState,CloudReward> m_finishFuncRewardCode = null;
    private Action  m_finishFunc = null;
    /// <summary>
    /// Seconds after the start before Cancel appears; zero or less keeps it hidden.
    /// </summary>
    private float m_cancelTime;


    // override  OnCreate
    public override void OnCreate()
    {
        base.OnCreate();
        this.m_msgLabel = GetChildComponent<UILabel>("IntroduceLabel");
        m_CancelBtn = GetChildComponent<UIButton>("CancelBtn");
        m_loading = GetChildComponent<UnityEngine.Transform>("Loading");
        m_timeout = GetChildComponent<UnityEngine.Transform>("TimeOut");
        

        // Closes the window in the same way it was opened, hiding it or closing the pop-up.
        AddChildComponentMouseClick("CancelBtn", () => {   if (!m_notPop)
                BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
            else
                HideWindow();
        });
    }

    public void OnCancel()
    {
        HideWindow();
    }

	public void SetString(string str)
    {
        this.m_msgLabel.text = str;
    }

    public void SetCancelDisplayTime(float second)
    {
        m_cancelTime = second;
    }
    /// <summary>
    /// 查询某异步进程
    /// </summary>
    /// <param name="sec">Float ,查询异步进程是否超时.</param>
    /// <param name="textStr">Text string.</param>
    /// <param name="finishCallBack">Finish call back.</param>
    /// <param name="timeOutCallBack">Time out call back.</param>
    public void StartWait(float sec, string textStr, Action finishCallBack  = null, Action timeOutCallBack =null)
    {
        // Pushed on the sub-window stack; StartWaitWithParam uses the full pop-up stack.
        BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(this);
        SetString(textStr);
        m_waitStartTime = Timer.GetSysTimeSinceStartUp();
        m_timeOut = sec;
        m_timeOutFunc = timeOutCallBack;
        m_finishFunc = finishCallBack;

        // The Cancel button appears 5 seconds into a popped wait; StartWaitWithoutPop passes -1,
        // so it never appears there.
        SetCancelDisplayTime(5);
    }

    /// <summary>
    /// 无弹出效果查询异步进行
    /// </summary>
    /// <param name="sec">Sec.</param>
    /// <param name="textStr">Text string.</param>
    /// <param name="finishCallBack">Finish call back.</param>
    /// <param name="timeOutCallBack">Time out call back.</param>
    public void StartWaitWithoutPop(float sec, string textStr, Action finishCallBack  = null, Action timeOutCallBack =null)
    {
        m_notPop = true ;
        ShowWindow();
        SetString(textStr);
        m_waitStartTime = Timer.GetSysTimeSinceStartUp();
        m_timeOut = sec;
        m_timeOutFunc = timeOutCallBack;
        m_finishFunc = finishCallBack;
        SetCancelDisplayTime(-1);
    }

    public void EndWaitWithoutPop()
    {
        // Reset before hiding, and OnHide resets it too.
        m_notPop = false;

        if (m_finishFunc != null)
        {
            m_finishFunc();
            m_finishFunc = null;
        }
        HideWindow();
    }
	
	/// <summary>
	/// 查询某异步进程
	/// </summary>
	/// <param name="sec">Float ,查询异步进程是否超时.</param>
	/// <param name="textStr">Text string.</param>
	/// <param name="finishCallBack">Finish call back.</param>
	/// <param name="timeOutCallBack">Time out call back.</param>
    public void StartWaitWithParam(float sec, string textStr, Action<KiiLoginState> finishCallBack  = null, Action timeOutCallBack =null)
    {
        // Leaves m_cancelTime as it is, which is zero after a hide, so Cancel stays hidden unless
        // a timeout reveals it.
        BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(this);
        SetString(textStr);
        m_waitStartTime = Timer.GetSysTimeSinceStartUp();
        m_timeOut = sec;
        m_timeOutFunc = timeOutCallBack;
        m_finishFuncWithParam = finishCallBack;
    }

    public void StartWaitRewardCode(float sec, string textStr, Action<RewardState,CloudReward> finishCallBack  = null, Action timeOutCallBack =null)
    {
        m_notPop = true;
        ShowWindow();
        SetString(textStr);
        m_waitStartTime = Timer.GetSysTimeSinceStartUp();
        m_timeOut = sec;
        m_timeOutFunc = timeOutCallBack;
        m_finishFuncRewardCode = finishCallBack;
    }


    public void EndWait(RewardState state,CloudReward reward)
    {
        m_notPop = false;

        // Hides before running the callback, unlike the other EndWait overloads.
        HideWindow();
        if (m_finishFuncRewardCode != null)
        {
            m_finishFuncRewardCode(state,reward);
            m_finishFuncRewardCode = null; 
        }
    }

    public void EndWait(KiiLoginState state)
    {
        
        // Has no visibility check, so it also closes the current pop-up after a timeout has
        // already closed this one.
        if (m_finishFuncWithParam != null)
        {
            m_finishFuncWithParam(state);
            m_finishFuncWithParam = null;
        }
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();

    }

    public void EndWait()
    {
        // After a timeout has hidden the window, a late EndWait returns here and does not run a
        // callback that was already dropped.
        if (!Visible) {
            return;
        }
        
        if (m_finishFunc != null)
        {
            m_finishFunc();
            m_finishFunc = null;
        }
        
        if (m_notPop)
        {
            HideWindow();
        }
        else
        {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
        }
        
    }


    // override OnUpdate
    public override void OnUpdate()
    {
        base.OnUpdate();

        // Example: cancel time 5 and a start at 12.0 show Cancel once the clock passes 17.0.
        if (Timer.GetSysTimeSinceStartUp() - m_waitStartTime > m_cancelTime&&m_cancelTime>0)
        {
            m_CancelBtn.gameObject.SetActive(true);
        }

        // Same as elapsed time > m_timeOut: a start at 10.0 with an 8-second timeout fires once
        // the clock passes 18.0; a start time of zero means no wait is active.
        if (Timer.GetSysTimeSinceStartUp() - m_timeOut > m_waitStartTime && m_waitStartTime > 0)
        {
            if (m_notPop)
                HideWindow();
            else
                BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
            // Dropped so a late EndWait cannot report success after the timeout.
            m_finishFunc = null;
            m_finishFuncRewardCode = null;
            m_finishFuncWithParam = null;

            if (m_timeOutFunc != null)
            {
                m_timeOutFunc();
                m_timeOutFunc = null;
            }else
            {
                m_msgLabel.text = Localization.Get("ServerTimeOut");
                m_CancelBtn.gameObject.SetActive(true);
               
            }
            // Stops the timeout from firing again on the next frame.
            m_waitStartTime = 0;
        }
    }

    /// <summary>
    /// Zeroing both times stops the cancel and timeout checks while the window is hidden; the next
    /// wait starts as a pop-up unless it sets m_notPop again.
    /// </summary>
    public override void OnHide()
    {
        base.OnHide();
        m_cancelTime = 0;
        m_waitStartTime = 0;
        m_notPop = false;
    }

    public override void OnShow()
    {
        base.OnShow();
        
        // Each show starts with Cancel and the timeout marker hidden and the loading indicator
        // visible.
        m_CancelBtn.gameObject.SetActive(false);
        m_timeout.gameObject.SetActive(false);
        m_loading.gameObject.SetActive(true);
    }
}
