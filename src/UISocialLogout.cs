/*
 * Shows a logout confirmation popup. Pressing OK first uploads the user's data through
 * CloudLoginManager and shows a spinner in the meantime; it logs out of the social account only if
 * the upload succeeds. A failed upload brings back the OK button with a failure message so the
 * user can try again. OnShow resets the button and spinner each time the popup opens.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class UISocialLogout : UIWindow
{
    UILabel m_messageLabel;

    UISprite m_socialLoading;

    UIButton m_okBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        m_messageLabel = GetChildComponent<UILabel>("MessageLabel");
        m_okBtn = GetChildComponent<UIButton>("OKBtn");
        m_socialLoading = GetChildComponent<UISprite>("SocialLoading");

        UIToolkits.AddChildComponentMouseClick(m_okBtn.gameObject, () =>
        {

            Debug.Log("Logout clicked");
            m_okBtn.gameObject.SetActive(false);
            m_socialLoading.gameObject.SetActive(true);
            m_messageLabel.text = Localization.Get("WaitUploading");
            // LogOut is called only from the success callback, that is, after the upload has
            // completed.
            CloudLoginManager.Instance.UploadUserData(() =>
            {
                SocialLoginManager.Instance.LogOut();
            }, () =>
            {
                //退出失败
                m_socialLoading.gameObject.SetActive(false);
                m_okBtn.gameObject.SetActive(true);
                m_messageLabel.text = Localization.Get("UploadFailed");
            });
        });

        AddChildComponentMouseClick("CloseBtn", () =>
        {
            LoginState.Instance.ClosePopUpWindow(true, false);
        });
    }

    public override void OnShow()
    {
        base.OnShow();
        Debug.Log("Logout UI Showed");
        // Undoes any state left by an earlier click, such as the hidden button and the visible
        // spinner.
        m_okBtn.gameObject.SetActive(true);
        m_socialLoading.gameObject.SetActive(false);
    }
}
