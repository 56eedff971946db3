/*
 * Settings pop-up. Its buttons open the logout or developer window through the current state's
 * PopUpWindow, and CloseBtn closes the current pop-up.
 */
using UnityEngine;

/// <summary>
/// Settings: sign out, and the developer panel in developer mode.
/// </summary>
public class UISetting : UIWindow
{
    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("LogoutBtn", () =>
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UISocialLogout>());
        });
        AddChildComponentMouseClick("DevelopBtn", () =>
        {
            BaseApplication.BaseSingleton.mCurGameState.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIDevelopControl>());
        });
        AddChildComponentMouseClick("CloseBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }

    public override void OnShow()
    {
        base.OnShow();
        // Checked on every show, so a change to GlobalVars.DeveloperMode takes effect the next
        // time settings opens.
        GetChildComponent<Transform>("DevelopBtn").gameObject.SetActive(GlobalVars.DeveloperMode);
    }
}
