/*
 * Shows a single shared message dialog through static calls, creating the window on first use.
 * OnCreate records the instance in m_Inistance and finds its labels and buttons, and every static
 * method works through that instance. The MessageMode setter switches between one middle OK button
 * and a left/right pair and places the pair. Show uses the middle button with a callback that runs
 * when the box hides. ShowConfirm and ShowConfirmAsWindow use the pair with per-button callbacks,
 * either pushed on the game state's pop-up stack or shown directly.
 */
using System;
using UnityEngine;

/// <summary>
/// UI message box.
/// <para>
/// 通用具有提示信息的对话框
/// </para>
/// </summary>
public class UIMessageBox : UIWindow
{
    private UILabel m_msgLabel;
    private UILabel m_titleLabel;

    /// <summary>
    /// Set by Show through SetFunc and run once from OnHide; ShowConfirm and ShowConfirmAsWindow
    /// leave it as it is.
    /// </summary>
    private System.Action m_finishedFunc;

    private System.Action m_left;
    private System.Action m_right;
    private System.Action m_mid;

    private UILabel m_leftTxt;
    private UILabel m_rightTxt;

    /// <summary>
    /// Assigned only in OnCreate; the static methods read every control through it, so they need
    /// the window to have been created first.
    /// </summary>
    private static UIMessageBox m_Inistance = null;
    /// <summary>
    /// Receives the label's previous font size in SetFontSize; no other code here reads it.
    /// </summary>
    private int m_storeSize = 30;

    UIButton m_leftBtn;
    UIButton m_rightBtn;
    UIButton m_midBtn;
    public enum ButtonMode { LeftOk_RightCancle , LeftCancel_RightOK , JustOK };

    /// <summary>
    /// Static, so MessageMode returns the last mode set even before a window exists.
    /// </summary>
    static ButtonMode m_btmode;
    #region public

    // override  OnCreate
    public override void OnCreate()
    {
        base.OnCreate();
        // Must come first so the static API can reach this window as soon as it is created.
        m_Inistance = this;

        m_msgLabel = this.GetChildComponent<UILabel>("MessageLabel");
        m_leftBtn = this.GetChildComponent<UIButton>("LeftBtn");
        m_midBtn = this.GetChildComponent<UIButton>("MidBtn");
        m_rightBtn = this.GetChildComponent<UIButton>("RightBtn");
        m_titleLabel = this.GetChildComponent<UILabel>("Title");

        // Each side button's own label, which ShowConfirm can relabel; the middle button keeps its
        // text.
        m_leftTxt = m_leftBtn.transform.FindComponent<UILabel>();
        m_rightTxt = m_rightBtn.transform.FindComponent<UILabel>();

        AddChildComponentMouseClick("MidBtn", OnMidButton);
        AddChildComponentMouseClick("LeftBtn", OnLeftButton);
        AddChildComponentMouseClick("RightBtn", OnRightButton);
    }

    public static ButtonMode MessageMode
    {
        get
        {
            return m_btmode;
        }
        set
        {
            m_btmode = value;
            // m_Inistance is assigned only in OnCreate, so the lines after this rely on
            // CreateWindow having run OnCreate.
            if (m_Inistance == null)
            {
                UIWindowManager.Singleton.CreateWindow<UIMessageBox>();
            }
            // JustOK shows only the middle button; the two other modes hide it and show the pair.
            if (m_btmode == ButtonMode.JustOK)
            {
                m_Inistance.m_midBtn.gameObject.SetActive(true);
                m_Inistance.m_leftBtn.gameObject.SetActive(false);
                m_Inistance.m_rightBtn.gameObject.SetActive(false);
            }
            else if (m_btmode == ButtonMode.LeftCancel_RightOK)
            {
                m_Inistance.m_midBtn.gameObject.SetActive(false);
                m_Inistance.m_leftBtn.gameObject.SetActive(true);
                m_Inistance.m_rightBtn.gameObject.SetActive(true);
                // Left button at x = -100 and right button at x = 100, both at y = -180.
                m_Inistance.m_leftBtn.transform.localPosition = new Vector3(-100, -180, 0);
                m_Inistance.m_rightBtn.transform.localPosition = new Vector3(100, -180, 0);
            }
            else if (m_btmode == ButtonMode.LeftOk_RightCancle)
            {
                m_Inistance.m_midBtn.gameObject.SetActive(false);
                m_Inistance.m_leftBtn.gameObject.SetActive(true);
                m_Inistance.m_rightBtn.gameObject.SetActive(true);
                // Swapped: m_leftBtn now sits on the right at x = 100, so OnLeftButton still fires
                // for it but it appears on the right.
                m_Inistance.m_leftBtn.transform.localPosition = new Vector3(100, -180, 0);
                m_Inistance.m_rightBtn.transform.localPosition = new Vector3(-100, -180, 0);
            }
        }
    }


    /// <summary>
    /// Show the specified string with function.
    /// </summary>
    /// <param name="msg">Message.</param>
    /// <param name="issub">If set to <c>true</c> is sub.</param>
    /// <param name="func">Func.</param>
    public static void Show(string msg, bool issub = true, Action func = null, string title = "UIMessageTitle")
    {
        if (m_Inistance == null)
        {
            UIWindowManager.Singleton.CreateWindow<UIMessageBox>();
        }

        // The setter also shows the middle button and hides the side buttons.
        UIMessageBox.MessageMode = ButtonMode.JustOK;
        m_Inistance.SetString(msg);
        m_Inistance.SetFunc(func);
        // Clears any action left from an earlier box.
        m_Inistance.m_mid = null;
        // issub chooses between the game state's sub-window and full pop-up stacks.
        if (issub)
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(m_Inistance);
        }
        else
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(m_Inistance);
        }
        if (m_Inistance.m_titleLabel != null)
        {
            // title is a localization key, so the default "UIMessageTitle" is looked up rather
            // than shown literally.
            m_Inistance.m_titleLabel.text = Localization.Get(title);
        }
    }

    /// <summary>
    /// Writes straight to the instance without creating it, so call this after Show, which clears
    /// it. The action runs at most once; see OnMidButton.
    /// </summary>
    public static void SetMidButtonAction(System.Action mid)
    {
        // Needs an existing instance, because this line dereferences m_Inistance directly.
        m_Inistance.m_mid = mid;
    }
    

    /// <summary>
    /// Show the specified message and callbacks
    /// </summary>
    /// <param name="msg">Message.</param>
    /// <param name="issub">If set to <c>true</c> is sub.</param>
    /// <param name="left">callback function for Ok or Cancel button</param>
    /// <param name="right">callback function for Cancel or Ok button </param>
    public static void ShowConfirm(string msg,
                                   bool issub = true,
                                   Action left = null,
                                   Action right = null,
                                   string leftTxt = "",
                                   string rightTxt = "",
                                   string title = "UIMessageTitle")
    {
        if (m_Inistance == null)
        {
            UIWindowManager.Singleton.CreateWindow<UIMessageBox>();
        }

        UIMessageBox.MessageMode = ButtonMode.LeftCancel_RightOK;
        m_Inistance.SetString(msg);
        m_Inistance.m_left = left;
        m_Inistance.m_right = right;

        // An empty leftTxt or rightTxt leaves the label with its current text, which may come from
        // an earlier call.
        if (m_Inistance.m_leftTxt != null && !String.IsNullOrEmpty(leftTxt))
        {
            m_Inistance.m_leftTxt.text = leftTxt;
        }
        if (m_Inistance.m_rightTxt != null && !string.IsNullOrEmpty(rightTxt))
        {
            m_Inistance.m_rightTxt.text = rightTxt;
        }

        if (issub)
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(m_Inistance);
        }
        else
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(m_Inistance);
        }
        if (m_Inistance.m_titleLabel != null)
        {
            m_Inistance.m_titleLabel.text = Localization.Get(title);
        }
    }

    /// <summary>
    /// Same as ShowConfirm with issub unused, except that the box is shown with ShowWindow instead
    /// of through the game state's pop-up stack.
    /// </summary>
    public static void ShowConfirmAsWindow(string msg,
                                  Action left = null,
                                  Action right = null,
                                  string leftTxt = "",
                                  string rightTxt = "",
                                  string title = "UIMessageTitle")
    {
        if (m_Inistance == null)
        {
            UIWindowManager.Singleton.CreateWindow<UIMessageBox>();
        }
        
        UIMessageBox.MessageMode = ButtonMode.LeftCancel_RightOK;
        m_Inistance.SetString(msg);
        m_Inistance.m_left = left;
        m_Inistance.m_right = right;

        if (m_Inistance.m_leftTxt != null && !String.IsNullOrEmpty(leftTxt))
        {
            m_Inistance.m_leftTxt.text = leftTxt;
        }
        if (m_Inistance.m_rightTxt != null && !string.IsNullOrEmpty(rightTxt))
        {
            m_Inistance.m_rightTxt.text = rightTxt;
        }

        // Not pushed on the pop-up stack, so OnMidButton and OnBackKey, which close pop-ups, do
        // not target this box.
        m_Inistance.ShowWindow();
        if (m_Inistance.m_titleLabel != null)
        {
            m_Inistance.m_titleLabel.text = Localization.Get(title);
        }

    }

    public static void SetFontSize(int size)
    {
        // Needs an existing instance; the old size is saved before the new one is applied, and the
        // new size stays for later messages.
        m_Inistance.m_storeSize = m_Inistance.m_msgLabel.fontSize; 
        m_Inistance.m_msgLabel.fontSize = size;
    }


    /// <summary>
    /// Sets the func.
    /// </summary>
    /// <param name="func">Func.</param>
    public void SetFunc(Action func)
    {
        this.m_finishedFunc = func;
    }

    /// <summary>
    /// Sets the string.
    /// </summary>
    /// <param name="str">String.</param>
    public void SetString(string str)
    {
        this.m_msgLabel.text = str;
    }
    // override OnShow
    public override void OnShow()
    {
        base.OnShow();
    }

    // override OnHide
    public override void OnHide()
    {
        base.OnHide();
        // Clears and then runs the callback, so a second hide does not call it again and a box
        // shown from the callback keeps its own.
        if (this.m_finishedFunc != null)
        {
            Action func = this.m_finishedFunc;
            this.m_finishedFunc = null;
            // Runs the callback after base.OnHide, so the window is already hidden when the
            // callback runs.
            func.Invoke();
        }
        
    }

    public void OnMidButton()
    {
        if (this.m_mid != null)
        {
            Action a = m_mid;
            // Cleared before the call, so a reentrant click or a new box set up inside the action
            // does not rerun or lose it.
            m_mid = null;
            
            a.Invoke();
        }
        // Runs after the action, whether or not one was set.
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
    }

    public void OnLeftButton()
    {
        if (this.m_left != null)
        {
            // Side buttons only run their callback; they do not close the box here.
            this.m_left();
        }
    }

    public void OnRightButton()
    {
        if (this.m_right != null)
        {

            this.m_right();
        }
    }

    public void OnBackKey()
    {
        // Closes the top pop-up with the same arguments as the middle button, without running
        // m_mid.
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
        

    }

    #endregion
}
