/// <summary>
/// Rename: OK saves a non-empty name locally and in the cloud user, then uploads; the profile
/// under it shows the new name.
/// </summary>
public class UIChangeName : UIWindow
{
    UIInput m_nameInput;

    public override void OnCreate()
    {
        base.OnCreate();
        m_nameInput = GetChildComponent<UIInput>("NameInput");
        AddChildComponentMouseClick("OKBtn", () =>
        {
            if (string.IsNullOrEmpty(m_nameInput.value))
                return;
            LocalUser.Current.DisplayName = m_nameInput.value;
            CloudLoginManager.Instance.CurrentUser.DisplayName = m_nameInput.value;
            CloudLoginManager.Instance.UploadUserData();
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow();
            UIWindowManager.Singleton.GetUIWindow<UIUserInfo>().ShowDetailsByUserId();
        });
        AddChildComponentMouseClick("CancelBtn", () => BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow());
    }

    public void ShowChangeNameUI(string name)
    {
        BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(this);
        m_nameInput.value = name;
    }
}
