using System;
using UnityEngine;

/// <summary>
/// State shared by the whole game, and the scene changes between the login screen, the map and a
/// level.
/// </summary>
public static class GlobalVars
{
	public static AdService Ads = new AdService();
	public static TDGAAccount TDAccount;
	public static TAppFlow CurAppFlow;
	public static GameObject cameraMap;
	public static GameObject cameraGame;
	public static StageData CurStageData;
	public static int CurStageNum;
	public static int JumpStageNum;
	public static int CurBlockerIndex;
	public static PurchasedItem UsingItem;
	public static bool IsLoading;
	public static bool LockBackButton;
	public static bool LowMemMode;
	public static bool UseFTUE = true;
	public static bool VersionUp;
	public static bool ShutDownSocialConnecting;
	public static int NeedPlayArearTip;
	public static int NeedSaveUserInfo;
	public static int GiveFacebookGold;

	public static bool DeveloperMode
	{
		get { return GameEnviroment.Instance.OpenDevModeOnMobile; }
	}

	public static bool UseMusic
	{
		get { return DB.GetInt("UseMusic", 1) == 1; }
		set { DB.SetInt("UseMusic", value ? 1 : 0); }
	}

	public static bool UseSFX
	{
		get { return DB.GetInt("UseSFX", 1) == 1; }
		set { DB.SetInt("UseSFX", value ? 1 : 0); }
	}

	public static DateTime TimeNow
	{
		get { return DateTime.Now; }
	}

	public static DateTime TimeUtcNow
	{
		get { return DateTime.UtcNow; }
	}

	/// <summary>
	/// The day and hour the game's daily rewards and countdowns go by: the cloud server's clock.
	/// </summary>
	public static DateTime ServerTime
	{
		get { return StandIn.CloudServer.Now; }
	}

	/// <summary>
	/// Reports a new player's step to analytics, once per step.
	/// </summary>
	public static void InvokeStarterStep(StarterStep step)
	{
		string key = "StarterStep" + step;
		if (DB.GetInt(key, 0) == 1)
			return;
		DB.SetInt(key, 1);
		if (GameEnviroment.Instance.EnableGA)
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent("StarterStep:" + step);
	}

	/// <summary>
	/// Step 1 of entering the map: the map shows and takes taps.
	/// </summary>
	public static void EnterToMapStep1()
	{
		MapController.Instance.Show();
	}

	/// <summary>
	/// Step 2 of entering the map: the camera goes to the player's stage.
	/// </summary>
	public static void EnterToMapStep2()
	{
		MapController.Instance.TryMoveToArrivedStage();
	}

	/// <summary>
	/// Called under the loading screen once a level's state is asked for: the map hides and the
	/// game camera shows.
	/// </summary>
	public static void EnterGame()
	{
		MapController.Instance.DeActiveMap();
		MapController.Instance.HideMapObj();
		MapController.Instance.OpenFog(false, false);
		cameraGame.SetActive(true);
		if (GameState.Instance != null)
			GameState.Instance.GameArea.SetActive(true);
	}

	/// <summary>
	/// From a level back to the map.
	/// </summary>
	public static void BackToMap()
	{
		CurAppFlow = TAppFlow.Map;
		GameState.Instance.GameArea.SetActive(false);
		BaseApplication.BaseSingleton.ChangeStateNextFrame(0);
		EnterToMapStep1();
		EnterToMapStep2();
	}

	/// <summary>
	/// Step 1 of going back to the login screen: the map and its tutorial dialog hide.
	/// </summary>
	public static void BackToLoginUIStep1()
	{
		UIWindowManager.Singleton.GetUIWindow<UIFTUENew>().HideWindow();
		if (MapController.Instance != null)
		{
			MapController.Instance.DeActiveMap();
			MapController.Instance.HideMapObj();
			MapController.Instance.OpenFog(false, false);
		}
	}

	/// <summary>
	/// Step 2 of going back to the login screen: a level, if one runs, ends.
	/// </summary>
	public static void BackToLoginUIStep2()
	{
		if (BaseApplication.BaseSingleton.mCurGameState != LoginState.Instance)
		{
			GameState.Instance.GameArea.SetActive(false);
			BaseApplication.BaseSingleton.ChangeStateNextFrame(0);
		}
	}

	/// <summary>
	/// Pops a window on the map (the login state's pop-up).
	/// </summary>
	public static void SetPopWindowInMap(UIWindow window)
	{
		LoginState.Instance.PopUpWindow(window);
	}
}
