using UnityEngine;

/// <summary>
/// State 0: the login screen and the map. Entering it the first time shows UILogin.
/// </summary>
public class LoginState : State
{
	public static LoginState Instance;
	private GameObject m_colorMask;

	public override void OnCreate()
	{
		base.OnCreate();
		Instance = this;
		m_colorMask = GameObject.Find("NGUIRootUI").transform.Find("ColorMask").gameObject;
		GlobalVars.CurAppFlow = TAppFlow.LoginScreen;
		UIWindowManager.Singleton.GetUIWindow<UILogin>().ShowWindow();
		int newVersion = ServerFlag.Instance.GetIntFlag("NewVersion");
		if (newVersion > CapsConfig.Version && (DB.GetInt("ForceUpdate") > 0 || DB.GetInt("LastShowNewVersionDay") != System.DateTime.Today.DayOfYear))
		{
			UINewVersion prompt = UIWindowManager.Singleton.GetUIWindow<UINewVersion>();
			prompt.SetNewVersion(newVersion, CapsConfig.Version);
			PopUpWindow(prompt);
		}
	}

	public override void Update()
	{
		base.Update();
		RefreshColorMask();
	}

	/// <summary>
	/// The back key closes the top pop-up; with none up it asks the SDK to quit the game. The forced
	/// update prompt ends as its buttons do: the game quits.
	/// </summary>
	public override void OnBackKey()
	{
		base.OnBackKey();
		if (GlobalVars.IsLoading || GlobalVars.LockBackButton)
			return;
		if (GetPopUpWindow() is UINewVersion && DB.GetInt("ForceUpdate") > 0)
			Application.Quit();
		else if (!ClosePopUpWindow())
			TalvaTraBinding.Instance.Exit();
	}

	/// <summary>
	/// A pop-up blurs the map behind it, which then ignores taps and drags.
	/// </summary>
	public override void PopUpWindow(UIWindow pWindow)
	{
		base.PopUpWindow(pWindow);
		CameraEffectManager.Singleton.BlurGameArea(true, false, true);
	}

	/// <summary>
	/// With the last pop-up closed the blur ends, and on the map the map's HUD shows again.
	/// </summary>
	public override bool ClosePopUpWindow(bool bClose = true, bool bCloseAfterHide = true)
	{
		bool closed = base.ClosePopUpWindow(bClose, bCloseAfterHide);
		if (closed && GetPopUpWindow() == null)
		{
			CameraEffectManager.Singleton.EndBlurRapid();
			if (GlobalVars.CurAppFlow == TAppFlow.Map)
				HudManager.Instance.ShowMapItems();
		}
		return closed;
	}

	public override void PopUpStageInfo()
	{
		PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIStageInfo>());
	}

	public void PopUpStoreUI(UIStore.StoreTab tab)
	{
		UIStore store = UIWindowManager.Singleton.GetUIWindow<UIStore>();
		store.SetTab(tab);
		PopUpWindow(store);
	}

	public void PopNoMoreHeart()
	{
		PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>());
	}

	public void PopChallengeListUI()
	{
		PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIChallengeStage>());
	}

	/// <summary>
	/// The colour mask of the root UI dims the map while a pop-up is up.
	/// </summary>
	public void RefreshColorMask()
	{
		m_colorMask.SetActive(GetPopUpWindow() != null);
	}
}
