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
	}

	public override void Update()
	{
		base.Update();
		RefreshColorMask();
	}

	/// <summary>
	/// The back key closes the top pop-up; with none up it asks the SDK to quit the game.
	/// </summary>
	public override void OnBackKey()
	{
		base.OnBackKey();
		if (GlobalVars.IsLoading || GlobalVars.LockBackButton)
			return;
		if (!ClosePopUpWindow())
			TalvaTraBinding.Instance.Exit();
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
