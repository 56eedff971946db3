using UnityEngine;

/// <summary>
/// The behaviour the engine starts. Start loads the root UI, the configs, the player's data and
/// the services, then enters the login state (state 0; state 1 is a level). Update pumps every
/// manager that has no engine loop of its own.
/// </summary>
public class Match3Application : BaseApplication
{
	public static Match3Application Singleton;
	/// <summary>
	/// Set once the start has finished and the login screen shows.
	/// </summary>
	public bool LoadingFinished;

	void Awake()
	{
		Singleton = this;
		BaseSingleton = this;
	}

	void Start()
	{
		DB.InitEncryptionField(new string[] { "Coins" });
		GameObject root = UnityEngine.Object.Instantiate(Resources.Load("StartObjects/NGUIRootUI")) as GameObject;
		root.name = "NGUIRootUI";
		GlobalVars.cameraGame = root.transform.Find("GameCamera").gameObject;
		CapsConfig.Load();
		LoadLocalData();
		PaymentManager.GetInstance().Init();
		SocialLoginManager.Init();
		CloudLoginManager.Instance.AutoLogin();
		FlyEffectManager.CheckInit();
		UIWindowManager.Singleton.CreateWindow<FruitHudManager>();
		m_states = new State[] { new LoginState(), new GameStateDefaultImpl() };
		ChangeState(0);
		LoadingFinished = true;
	}

	void Update()
	{
		UpdateState();
		UIWindowManager.Singleton.Update();
		Timer.Update();
		PaymentManager.GetInstance().Update();
		SocialLoginManager.Instance.Update();
		FlyEffectManager.Singleton.Update();
		if (GlobalVars.CurAppFlow == TAppFlow.Map)
			MapController.Instance.Update();
		if (Input.GetKeyDown(KeyCode.Escape))
			mCurGameState.OnBackKey();
	}

	void FixedUpdate()
	{
		mCurGameState.FixedUpdate();
		FlyEffectManager.Singleton.FixedUpdate();
	}

	/// <summary>
	/// Loads the map (under the loading screen).
	/// </summary>
	public void EnterLoading()
	{
		new FruitMixMapController().Init();
	}

	/// <summary>
	/// Reads the player's progress, coins, hearts and pets from DB.
	/// </summary>
	public void LoadLocalData()
	{
		LocalUser.Current.Load();
	}

	/// <summary>
	/// The level's board (StartObjects/GameArea) on the game camera.
	/// </summary>
	public GameObject LoadGameArea()
	{
		GameObject area = UnityEngine.Object.Instantiate(Resources.Load("StartObjects/GameArea")) as GameObject;
		area.name = "GameArea";
		area.transform.parent = UIWindowManager.Singleton.GameAnchorObject[(int)UIWindowManager.Anchor.Center].transform;
		return area;
	}
}
