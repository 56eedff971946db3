using System;

/// <summary>
/// Waits over the screen until the cloud login succeeds, then runs the waiting action once.
/// </summary>
public class UIConnectWaitting : UIWindow
{
    Action m_connected;

    public override void OnCreate()
    {
        base.OnCreate();
        AddChildComponentMouseClick("CancelBtn", () => HideWindow());
    }

    public void ShowConnecting(Action connected)
    {
        m_connected = connected;
        ShowWindow();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
        {
            HideWindow();
            m_connected();
        }
    }
}
